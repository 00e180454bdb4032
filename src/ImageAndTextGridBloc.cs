using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Grille d'icônes avec leur texte (les labels d'une fiche), dans son objet Grid.
/// </summary>
public class ImageAndTextGridBloc : MonoBehaviour
{
    /// <summary>
    /// Un élément par entrée de pItems (texte, icône) : l'icône teintée de pColor, le texte au style pTextStyle.
    /// </summary>
    public void SetInfos(Dictionary<string, Sprite> pItems, Color pColor, string pTextStyle)
    {
        Transform lGrid = transform.Find("Grid");
        foreach (KeyValuePair<string, Sprite> lItem in pItems)
        {
            GameObject lObject = new GameObject(lItem.Key);
            lObject.AddComponent<RectTransform>().SetParent(lGrid, false);
            Image lIcon = lObject.AddComponent<Image>();
            lIcon.sprite = lItem.Value;
            lIcon.color = pColor;
            GameObject lTextObject = new GameObject("Text");
            lTextObject.AddComponent<RectTransform>().SetParent(lObject.transform, false);
            Text lText = lTextObject.AddComponent<Text>();
            lText.text = lItem.Key;
            Style.ApplyOnText(pTextStyle, lText);
        }
    }
}
