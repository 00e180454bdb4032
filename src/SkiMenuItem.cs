/*
 * Declares the style and data keys for SkiMenuItem, a SimpleMenuItem subclass that adds an icon
 * over a secondary background. When an OpenCloseModule is registered, it also shows an open/closed
 * indicator, found through the content's id and tinted by its state.
 */
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.EventSystems;

public class SkiMenuItemStyle : SimpleMenuItemStyle
{
    public override string GetRefClassName() { return "SkiMenuItem";}

    public SkiMenuItemStyle(string name,InfosType type,string desc) : base(name,type,desc){}
    public static SkiMenuItemStyle altBackground = new SkiMenuItemStyle("SkiMenuItem_altBackground",InfosType.Image,"(70x59) Image de fond de l'icone");
    public static SkiMenuItemStyle altColor =new SkiMenuItemStyle("SkiMenuItem_altColor",InfosType.Color,"Couleur de l'image de fond de l'icone");
    public static SkiMenuItemStyle Icon =new SkiMenuItemStyle("SkiMenuItem_icon",InfosType.Image,"(50x50) Icone à afficher");
    public static SkiMenuItemStyle Icon_Color =new SkiMenuItemStyle("SkiMenuItem_iconColor",InfosType.Color,"Couleur appliquée à l'icone, pour conserver les couleurs, mettre du blanc") ;
    public static SkiMenuItemStyle OpenCloseImage =new SkiMenuItemStyle("SkiMenuItem_openCloseImage",InfosType.Image,"(30x30) Image utilisée pour afficher l'ouverture/fermeture de piste");
    

}
public class SkiMenuItemData : SimpleMenuItemData
{
    public override string GetRefClassName() { return "SkiMenuItem";}
    public SkiMenuItemData(string name,InfosType type,string desc) : base(name,type,desc){}
    public static SkiMenuItemData OpenCloseId= new SkiMenuItemData("id",InfosType.String,"Identifiant de l'objet dans le flux de disponiblité");
}

public class SkiMenuItem : SimpleMenuItem,IMenu <SkiMenuItemStyle,SkiMenuItemData>
{
    private Image mIcon;
    private Image mAltBackground;

    /// <summary>
    /// Base Init sets up the shared row parts; the Icon, Background and OpenClose children must
    /// then exist.
    /// </summary>
    public override void Init(DataNode pData, Transform pParent,Style pStyle)
    {
        base.Init(pData,pParent,pStyle);
        mIcon = transform.Find("Icon").GetComponent<Image>();
        mAltBackground = transform.Find("Background").GetComponent<Image>();
        mAltBackground.sprite = currentStyle.GetSprite(SkiMenuItemStyle.altBackground);
        mAltBackground.color = currentStyle.GetColor(SkiMenuItemStyle.altColor);
        mIcon.sprite = currentStyle.GetSprite(SkiMenuItemStyle.Icon);
        mIcon.color = currentStyle.GetColor(SkiMenuItemStyle.Icon_Color);

        OpenCloseModule openCloseModule;
        // Without an OpenCloseModule, the OpenClose child keeps its prefab state.
        if(BaseApplication.GetModule(out openCloseModule))
        {
            
            Image openClose = transform.Find("OpenClose").GetComponent<Image>();
            openClose.sprite = pStyle.GetSprite(SkiMenuItemStyle.OpenCloseImage);
            OpenCloseModule.OpenState state;
            // Looked up by the content's "id" value; the returned flag shows or hides the
            // indicator, and the colour is then picked from state.
            openClose.gameObject.SetActive(openCloseModule.GetInfoIfExists(pData.ContentNode[SkiMenuItemData.OpenCloseId.Value].Value, out state));
            // Any state other than these three leaves the colour unchanged.
            switch(state)
            {
                case OpenCloseModule.OpenState.OPEN:
                    openClose.color = Color.green ;
                break;
                case OpenCloseModule.OpenState.CLOSE:
                    openClose.color = Color.red;
                break;
                case OpenCloseModule.OpenState.SOON:
                    // SOON uses orange: full red, 150/255 green and no blue.
                    openClose.color = new Color(1f,150f/255f,0f);
                break;
            }

            
        }
    }
}
