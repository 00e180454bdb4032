using UnityEngine;

/// <summary>
/// Posé sur un objet de la carte qui a un collider : le toucher sélectionne mapObj (MenuManager.OnTouchClick).
/// </summary>
public class PritetroSelectable : MonoBehaviour
{
    public MapObject mapObj;
    public bool isClickable = true;
}
