using System.Collections;
using UnityEngine;

/// <summary>
/// Menu qui s'adapte à la largeur du panneau.
/// </summary>
public interface IResizable
{
    IEnumerator Resize(Vector2 pTargetSize, float pAnimDuration);
}
