using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


#if UNITY_EDITOR
using UnityEditor;
#endif

public class SimpleMenuItemStyle : InfosEnum
{
    public override EnumerationType GetEnumType(){ return EnumerationType.Style;}
    public override string GetRefClassName() { return "SimpleMenuItem";}
    public override InfosEnum.MenuType GetMenuType(){ return MenuType.MenuItem;}
    public SimpleMenuItemStyle(string name,InfosType type,string desc): base(name,type,desc, Template.Jalrobex, null){}

    public static SimpleMenuItemStyle BackgroundColor = new SimpleMenuItemStyle("SimpleMenuItem_background_color",InfosType.Color,"Couleur de fond");
    public static SimpleMenuItemStyle HighlightColor = new SimpleMenuItemStyle("SimpleMenuItem_highlight_color",InfosType.Color,"Couleur de sélection");
    public static SimpleMenuItemStyle Arrow = new SimpleMenuItemStyle("SimpleMenuItem_menuItemArrow",InfosType.Image,"(11x20) Flèche à droite du menu") ;
    public static SimpleMenuItemStyle ArrowColor =new SimpleMenuItemStyle("SimpleMenuItem_menuItemArrow_color",InfosType.Color,"Couleur de la flèche du menu");
    public static SimpleMenuItemStyle SeparatorColor = new SimpleMenuItemStyle("SimpleMenuItem_separator_color",InfosType.Color,"Couleur de séparation");
    public static SimpleMenuItemStyle ColorOpen = new SimpleMenuItemStyle("SimpleMenuItem_openAvailablity",InfosType.Color,"Couleur de séparation");
    public static SimpleMenuItemStyle ColorClose = new SimpleMenuItemStyle("SimpleMenuItem_closeAvailablity",InfosType.Color,"Couleur de séparation");
    public static SimpleMenuItemStyle ColorUnknown = new SimpleMenuItemStyle("SimpleMenuItem_unknownAvailablity",InfosType.Color,"Couleur de séparation");
}
public class SimpleMenuItemData : InfosEnum
{
    public override EnumerationType GetEnumType(){ return EnumerationType.Data;}
    public override string GetRefClassName() { return "SimpleMenuItem" ;}
    public override InfosEnum.MenuType GetMenuType(){ return MenuType.MenuItem;}
    public SimpleMenuItemData(string name,InfosType type,string desc): base(name,type,desc,Template.Jalrobex, null){}
}




public class SimpleMenuItem : MonoBehaviour,IMenu <SimpleMenuItemStyle,SimpleMenuItemData>
{
    protected Image mBackground;
    protected Text mNameTxt;
    protected Image mArrow;

    protected GameObject separator;
    public DataNode CurrentData { get; set; }
    public string Url { get; set ; }
    public RectTransform RectTr { get; set ; }
    public bool IsPopup { get { return false; } }
    public bool IsSelected { get; set; }
    protected Style currentStyle;
    public virtual void Init(DataNode pData, Transform pParent,Style pStyle)
    {
        CurrentData = pData;
        currentStyle = pStyle;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        mNameTxt = transform.Find("ItemName").GetComponent<Text>();
        if(transform.Find("Image")!=null)
        {
            mArrow = transform.Find("Image").GetComponent<Image>();
        }
        mBackground = transform.GetComponent<Image>();
        
        Url = pData.Url;

        mNameTxt.text = pData.Name;

        mBackground.color = pStyle.GetColor(SimpleMenuItemStyle.BackgroundColor);
        Color c = pStyle.GetColor(SimpleMenuItemStyle.HighlightColor);

        ColorBlock cb=GetComponent<Button>().colors;
        cb.normalColor = Color.white;
        cb.highlightedColor = Color.white;
        cb.pressedColor = Color.white;
        cb.selectedColor = Color.white;
        GetComponent<Button>().colors = cb;
        Style.ApplyOnText("ItemTxt",mNameTxt);
        if(mArrow!=null)
        {
            mArrow.sprite = pStyle.GetSprite(SimpleMenuItemStyle.Arrow);
            mArrow.color = pStyle.GetColor(SimpleMenuItemStyle.ArrowColor);
        }
        CreateSeparator();
        SetAvailability();
    }
    protected void CreateSeparator()
    {
        if (separator == null)
        {
            GameObject sep = Instantiate(Resources.Load<GameObject>("Separator"));
            sep.transform.SetParent(this.transform);
            separator = sep;
            separator.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        }

        separator.GetComponent<Image>().color = currentStyle.GetColor(SimpleMenuItemStyle.SeparatorColor);
    }
    private void SetAvailability()
    {
        Transform dispo = RectTr.Find("Dispo");
        if(dispo != null)
        {
            AvailablityModule availability ;
            if(BaseApplication.GetModule(out availability))
            {
                AvailablityModule.AvailableInfos availablity = availability.GetAvailablity(CurrentData);
                Image img = dispo.Find("Image").GetComponent<Image>();
                Text d_text = dispo.Find("Image/Text").GetComponent<Text>() ;
                Style.ApplyOnText("FicheItem_dispo",d_text);
                bool unknown = false ;

                if(availablity != null)
                {
                    string time  = System.DateTime.Now.ToString("yyyy-MM-dd");
                    if(availablity.statusByDate.ContainsKey(time))
                    {
                        print(availablity.statusByDate[time]);
                        switch(availablity.statusByDate[time])
                        {
                            case AvailablityModule.Status.Open:
                                img.color = currentStyle.GetColor(SimpleMenuItemStyle.ColorOpen);
                                d_text.text = LanguageManager.GetValue("Availability_Open");
                                break;
                            case AvailablityModule.Status.Close:
                                img.color = currentStyle.GetColor(SimpleMenuItemStyle.ColorClose);
                                d_text.text = LanguageManager.GetValue("Availability_Close");
                                break;
                            case AvailablityModule.Status.Unknown:
                                unknown = true;
                                break;
                        }
                    }
                    else
                    {
                        unknown = true;
                    }
                }
                else{
                    img.color = currentStyle.GetColor(SimpleMenuItemStyle.ColorUnknown);
                    d_text.text = LanguageManager.GetValue("Availability_Unavailable");
                    unknown = true ;
                }
                bool fatherHaveAvail = availability.FatherHaveAvailbity(CurrentData) ;
                dispo.gameObject.SetActive(fatherHaveAvail && !unknown);
                dispo.GetComponent<ContentFitterRefresh>().RefreshContentFitters();
            }
            else{
                dispo.gameObject.SetActive(false);
            }
        }
    }

    public virtual void Select(DataNode pNode)
    {
        if(IsSelected == true)
        {
            return;
        }
        IsSelected = true;
        Color c = new Color (203f/255f,203f/255f,203f/255f);
        c =currentStyle.GetColor(SimpleMenuItemStyle.HighlightColor);

        ColorBlock cb=GetComponent<Button>().colors;
        cb.normalColor = c;
        cb.highlightedColor = c;
        cb.pressedColor = c;
        cb.selectedColor = c;
        GetComponent<Button>().colors = cb;

        if(CurrentData.MapObject!=null)
        {
            CurrentData.MapObject.SetMode(MapObject.Mode.SELECTED);
        }
    }

    public virtual void Deselect(DataNode pNode)
    {
        if(IsSelected == false)
        {
            return;
        }
        IsSelected = false;
        ColorBlock cb=GetComponent<Button>().colors;
        cb.normalColor = Color.white;
        cb.highlightedColor = Color.white;
        cb.pressedColor = Color.white;
        cb.selectedColor = Color.white;
        GetComponent<Button>().colors = cb;
        if(CurrentData.MapObject!=null)
        {
            CurrentData.MapObject.SetMode(MapObject.Mode.DISPLAY);
        }
    }

    public virtual IEnumerator OnOpen()
    {
        yield return null;
    }
    public virtual IEnumerator OnClose()
    {
        yield return null;
    }
}
