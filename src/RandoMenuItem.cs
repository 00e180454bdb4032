/*
 * Declares the style and data keys for RandoMenuItem, a SimpleMenuItem subclass that adds an info
 * text and a secondary background image. The info text comes from a content key, followed by a
 * style suffix. If there is no such value, it falls back to the track distance in kilometres, and
 * otherwise it is hidden.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.EventSystems;

public class RandoMenuItemStyle : SimpleMenuItemStyle
{
    public override string GetRefClassName() { return "RandoMenuItem";}

    public RandoMenuItemStyle(string name,InfosType type,string desc) : base(name,type,desc){}
    public static RandoMenuItemStyle altBackground = new RandoMenuItemStyle("RandoMenuItem_altBackground",InfosType.Image,"(70x59) Image de fond de la durée");
    public static RandoMenuItemStyle altColor = new RandoMenuItemStyle("RandoMenuItem_altColor",InfosType.Color,"Couleur de fond de l'image");
    public static RandoMenuItemStyle overridekey = new RandoMenuItemStyle("RandoMenuItem_overrideKey",InfosType.String,"Par défaut on récupère la clé 'duration' du flux, si ce champ est spécifié on recherche cette clé dans content."); 
    public static RandoMenuItemStyle suffixe = new RandoMenuItemStyle("RandoMenuItem_suffixe",InfosType.String,"Texte rajouté à la suite de la valeur de la clé, permet de rajouter le 'km' pour la distance par exemple"); 
    public static RandoMenuItemStyle useDistance =new RandoMenuItemStyle("RandoMenuItem_useDistanceAsDefault",InfosType.Boolean,"Si vrai on utilise la distance calculée pour l'affichage");
}
public class RandoMenuItemData : SimpleMenuItemData
{
    public override string GetRefClassName() { return "RandoMenuItem";}
    public RandoMenuItemData(string name,InfosType type,string desc) : base(name,type,desc){}
    public static RandoMenuItemData Color = new RandoMenuItemData("color",InfosType.String,"Référence au style dans lequel on récupére la couleur");
    public static RandoMenuItemData Duration = new RandoMenuItemData("duration",InfosType.String,"Duree sous forme de chaine de caractère (2h30,30min,1 jour,...), correspond au champ affiché sur le menu item, si le champ overrid-key du style est défini, on utilisera cette valeur comme clé.");
}

public class RandoMenuItem : SimpleMenuItem,IMenu <RandoMenuItemStyle,RandoMenuItemData>
{
    private Text mInfoTxt;    
    private Image mAltBackground;

    /// <summary>
    /// base.Init runs first, so currentStyle, the name text and the separator are ready before the
    /// InfoTxt and Background children are looked up.
    /// </summary>
    public override void Init(DataNode pData, Transform pParent,Style pStyle)
    {
        base.Init(pData,pParent,pStyle);
        mInfoTxt = transform.Find("InfoTxt").GetComponent<Text>();
        mAltBackground = transform.Find("Background").GetComponent<Image>();
        // The style's override key wins when it is set; otherwise duration is used if the content
        // has a non-empty value for it. For example, override "distance" with value " 12 " and
        // suffix " km" shows "12 km" after the Trim.
        string overrideKey = currentStyle.GetString(RandoMenuItemStyle.overridekey);
        if(string.IsNullOrEmpty(overrideKey) && pData.ContentNode[RandoMenuItemData.Duration.Value] != null && !string.IsNullOrEmpty(pData.ContentNode[RandoMenuItemData.Duration.Value]))
        {
            overrideKey = RandoMenuItemData.Duration.Value;
        }
        if(pData.ContentNode[overrideKey] != null && !string.IsNullOrEmpty(pData.ContentNode[overrideKey].Value) )
        {
            mInfoTxt.text = pData.ContentNode[overrideKey].Value.Trim();
            mInfoTxt.text += currentStyle.GetString(RandoMenuItemStyle.suffixe);
            mInfoTxt.gameObject.SetActive(true);
        }
        else if(pData.MapObject !=null && pData.MapObject is Track && currentStyle.GetString(RandoMenuItemStyle.useDistance).Trim().ToLower() == "true")
        {
            // The "0 km" format rounds to a whole number, so 12.6 shows as "13 km".
            mInfoTxt.text = (pData.MapObject as Track).Distance.ToString("0 km");
            mInfoTxt.gameObject.SetActive(true);
        }
        else
        {
            // Hidden when neither the content nor the distance supplies a value.
            mInfoTxt.gameObject.SetActive(false);
        }
        mAltBackground.sprite = pStyle.GetSprite(RandoMenuItemStyle.altBackground);
        mAltBackground.color = currentStyle.GetColor(RandoMenuItemStyle.altColor);
    }
}
