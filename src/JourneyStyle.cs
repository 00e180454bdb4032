using UnityEngine;

/// <summary>
/// Clés du style des parcours : l'icône de chaque type de parcours (boucle, aller-retour, itinérance).
/// </summary>
public class JourneyStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Journey";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    public JourneyStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.All, null)
    {
    }

    public static JourneyStyle loopIcon = new JourneyStyle("Journey_loopIcon", InfosType.Image, "Icône d'un parcours en boucle");
    public static JourneyStyle returnIcon = new JourneyStyle("Journey_returnIcon", InfosType.Image, "Icône d'un parcours aller-retour");
    public static JourneyStyle oneWayIcon = new JourneyStyle("Journey_oneWayIcon", InfosType.Image, "Icône d'un parcours en itinérance (aller simple)");

    /// <summary>
    /// L'icône du type de parcours du contenu : "Boucle", "Aller-retour" (ou "Aller/retour"), sinon l'itinérance.
    /// </summary>
    public static Sprite GetTripTypeSprite(string pTripType, Style pStyle)
    {
        string lType = pTripType.ToLowerInvariant();
        if (lType.Contains("boucle") || lType.Contains("loop"))
        {
            return pStyle.GetSprite(loopIcon);
        }
        if (lType.Contains("retour") || lType.Contains("return"))
        {
            return pStyle.GetSprite(returnIcon);
        }
        return pStyle.GetSprite(oneWayIcon);
    }
}
