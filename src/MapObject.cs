using UnityEngine;

/// <summary>
/// Représentation 3D d'un noeud sur le terrain (point, tracé ou zone).
/// </summary>
public abstract class MapObject : MonoBehaviour
{
    public DataNode Data { get; set; }
}
