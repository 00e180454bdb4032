using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bloc d'une information de fiche : une icône ("Image") et son texte ("Text").
/// </summary>
public class ImageAndTextBloc : MonoBehaviour
{
    public void SetInfos(Sprite pIcon, string pText, Color pIconColor, string pTextStyle)
    {
        Image lIcon = transform.Find("Image").GetComponent<Image>();
        lIcon.sprite = pIcon;
        lIcon.color = pIconColor;
        Text lText = transform.Find("Text").GetComponent<Text>();
        lText.text = pText;
        Style.ApplyOnText(pTextStyle, lText);
    }
}
