using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bloc de difficulté d'une fiche : un intitulé ("Title") et, dans "Notation", une icône par niveau jusqu'au plus haut,
/// pleine jusqu'au niveau atteint, vide au-delà.
/// </summary>
public class DifficultyBloc : MonoBehaviour
{
    public void SetInfos(string pTitle, Sprite pOn, Sprite pOff, int pValue, Color pColor, string pTextStyle, int pMaxValue)
    {
        GetComponent<Image>().color = pColor;
        Text lTitle = transform.Find("Title").GetComponent<Text>();
        lTitle.text = pTitle;
        Style.ApplyOnText(pTextStyle, lTitle);

        Transform lNotation = transform.Find("Notation");
        for (int i = 0; i < pMaxValue; i++)
        {
            GameObject lIcon = new GameObject(i < pValue ? "On" : "Off");
            lIcon.AddComponent<RectTransform>().SetParent(lNotation, false);
            lIcon.AddComponent<Image>().sprite = i < pValue ? pOn : pOff;
        }
    }
}
