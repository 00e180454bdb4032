/*
 * Builds a menu row with a name, an optional info line and an image, styled from a Style and
 * filled from a DataNode. Init must run first: it caches the child components, sets the texts and
 * colours and applies the text styles. OnOpen then runs as a coroutine: it sizes the row and its
 * children from the style's margins and paddings, sets the image and adds a separator. Select and
 * Deselect switch the button tint and the linked map object's mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI ;
using UnityEngine.EventSystems;

public class ImageAndTextMenuItem : MonoBehaviour,IMenu <ImageAndTextMenuItemStyle,ImageAndTextMenuItemData>
{
    public DataNode CurrentData { get; set; }
    public string Url { get; set ; }
    public RectTransform RectTr { get; set ; }
    public bool IsPopup { get { return false; } }
    public bool IsSelected { get; set; }
    
    private Image mImg;
    private RectTransform mImgMask;
    private Image mBackground;
    
    private Text mNameTxt;
    private Text mInfoTxt;

    /// <summary>
    /// Set by Init and read later by OnOpen, CreateSeparator and Select, so Init must come first.
    /// </summary>
    private Style currentStyle;

    private GameObject separator;

    /// <summary>
    /// Each child must exist under these paths: ItemName, ItemInfo, ImageMask and ImageMask/Image.
    /// </summary>
    public void Init(DataNode pData, Transform pParent,Style pStyle)
    {
        CurrentData = pData;
        currentStyle = pStyle;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        mNameTxt = transform.Find("ItemName").GetComponent<Text>();
        mInfoTxt = transform.Find("ItemInfo").GetComponent<Text>();
        mBackground = transform.GetComponent<Image>();
        mImgMask = transform.Find("ImageMask").GetComponent<RectTransform>();
        mImg = transform.Find("ImageMask/Image").GetComponent<Image>();
        
        Url = pData.Url;

        mNameTxt.text = pData.Name;

        // The info line shows only when the style names a content key and that key's value is
        // non-empty; otherwise the ItemInfo object is hidden.
        if(currentStyle.InfoExistAndNotNullOrEmpty(ImageAndTextMenuItemStyle.TextInfo_Key))
        {
            string info = currentStyle.GetString(ImageAndTextMenuItemStyle.TextInfo_Key);
            if(!string.IsNullOrEmpty(CurrentData.ContentNode[info]))
            {
                mInfoTxt.text = CurrentData.ContentNode[info];
            }
            else
            {
                mInfoTxt.gameObject.SetActive(false);
            }
        }
        else
        {
            mInfoTxt.gameObject.SetActive(false);
        }

        mBackground.color = pStyle.GetColor(SimpleMenuItemStyle.BackgroundColor);
        Color c = pStyle.GetColor(SimpleMenuItemStyle.HighlightColor);

        // All four button tints are white, so the background colour shows unchanged until Select
        // swaps in the highlight colour.
        ColorBlock cb=GetComponent<Button>().colors;
        cb.normalColor = Color.white;
        cb.highlightedColor = Color.white;
        cb.pressedColor = Color.white;
        cb.selectedColor = Color.white;
        GetComponent<Button>().colors = cb;

        mImg.color = currentStyle.GetColor(ImageAndTextMenuItemStyle.Image_Color);

        // The default text style goes on first, then the style named by TextStyle overrides it; an
        // exception while resolving that optional style is ignored, leaving the default.
        Style.GetStyle("ImageAndTextMenuItemText").ApplyOnText(mNameTxt);
        try{
            
            Style styl = Style.GetStyle(currentStyle.GetString(ImageAndTextMenuItemStyle.TextStyle));
            if(styl != null)
            {
                styl.ApplyOnText(mNameTxt);
            }
        }catch(System.Exception e){}
        Style txtInfo = Style.GetStyle(currentStyle.GetString(ImageAndTextMenuItemStyle.TextInfoStyle));
        if(txtInfo != null)
        {
            txtInfo.ApplyOnText(mInfoTxt);
        }
        

    }
    /// <summary>
    /// The first yield waits one frame before any layout value is set.
    /// </summary>
    public IEnumerator OnOpen()
    {
        yield return null;

        Vector4 margin = currentStyle.GetVec4(ImageAndTextMenuItemStyle.Item_Margin);
        // Height plus the top (y) and bottom (w) margins: Height 80 with margin (10,5,10,5) gives
        // 90.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,currentStyle.GetInteger(ImageAndTextMenuItemStyle.Height)+margin.y+margin.w);

        Vector4 v = currentStyle.GetVec4(ImageAndTextMenuItemStyle.Image_Padding);
        // The Vec4 reads as left x, top y, right z, bottom w; with padding (4,4,4,4) and the
        // margin above, offsetMin is (14,9) and offsetMax is (-14,-9).
        mImgMask.offsetMin = new Vector2(v.x+margin.x,v.w+margin.w);
        mImgMask.offsetMax = new Vector2(-v.z-margin.z,-v.y-margin.y) ;

        v = currentStyle.GetVec4(ImageAndTextMenuItemStyle.Text_Padding);
        mNameTxt.rectTransform.offsetMin = new Vector2(v.x+margin.x,v.w+margin.w);
        mNameTxt.rectTransform.offsetMax = new Vector2(-v.z-margin.z,-v.y-margin.y) ;

        v = currentStyle.GetVec4(ImageAndTextMenuItemStyle.TextInfo_Padding);
        mInfoTxt.rectTransform.offsetMin = new Vector2(v.x+margin.x,v.w+margin.w);
        mInfoTxt.rectTransform.offsetMax = new Vector2(-v.z-margin.z,-v.y-margin.y) ;

        // The flag is a string, compared case-insensitively with "true".
        if(currentStyle.GetString(ImageAndTextMenuItemStyle.ImageFit).ToLower() == "true")
        {
            Utils.FitRectTr(mImg,mImgMask);
        }
        yield return null;
        // The style sprite stays if the content has no image; otherwise the first content file
        // replaces it once the load coroutine finishes.
        mImg.sprite = currentStyle.GetSprite(ImageAndTextMenuItemStyle.Image);
        if(currentStyle.GetString(ImageAndTextMenuItemStyle.ImageInContent).ToLower() == "true" && CurrentData.ContentNode[ImageAndTextMenuItemData.Image.Value].Count > 0)
        {
            string file = CurrentData.ContentNode[ImageAndTextMenuItemData.Image.Value][0];
            yield return StartCoroutine(TexturesUtils.SpriteFromFile_Coroutine(MediaManager.GetInstance().GetFile(file),mImg,null));
        }
        // The separator is only added here, so a row that was never opened has none.
        CreateSeparator();
    }

    /// <summary>
    /// Returns early if already selected, so repeated calls reapply neither colours nor map modes.
    /// </summary>
    public void Select(DataNode pNode)
    {
        if(IsSelected == true)
        {
            return;
        }
        IsSelected = true;
        Color c = new Color (203f/255f,203f/255f,203f/255f);
        c = currentStyle.GetColor(SimpleMenuItemStyle.HighlightColor);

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

    /// <summary>
    /// Restores the white tints and sets the map object back to DISPLAY, the reverse of Select.
    /// </summary>
    public void Deselect(DataNode pNode)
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
    public virtual IEnumerator OnClose()
    {
        yield return null;
    }
    
    protected void CreateSeparator()
    {
        if (separator == null)
        {
            GameObject sep = Instantiate(Resources.Load<GameObject>("Separator"));
            sep.transform.SetParent(this.transform);
            separator = sep;
        }
        // Zero offsets stretch the separator over its anchors, then its vertical size is set to 1
        // unit.
        RectTransform rect = separator.GetComponent<RectTransform>();
        rect.anchoredPosition3D = Vector3.zero;
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1);

    
        separator.GetComponent<Image>().color = currentStyle.GetColor(SimpleMenuItemStyle.SeparatorColor);
    }
}
