using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Bloc du texte de description d'une fiche (son objet Text).
/// </summary>
public class DescriptionBloc : MonoBehaviour
{
    public void SetDescription(string pText, Style pStyle, string pTextStyle)
    {
        Text lText = GetComponentInChildren<Text>();
        lText.text = pText;
        Style.ApplyOnText(pTextStyle, lText);
    }
}
