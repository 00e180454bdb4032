/*
 * Shows one network entry in a menu: a name, an image and a row of color swatches, one for each
 * child data node that carries a color. Init binds the child objects by name and applies the
 * style's colors and text style. OnOpen must run after it, since it uses the stored style and
 * references, and it spreads layout and image loading over several frames. Init returns at once
 * when given the node it already shows.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class NetworkMenuItem : MonoBehaviour, IMenu<NetworkMenuItemStyle, NetworkMenuItemData>
{
    public DataNode CurrentData { get; set; }
    public string Url { get; set; }
    public RectTransform RectTr { get; set; }
    public bool IsPopup
    {
        get { return false; }
    }


    public bool IsSelected { get; set; }

    private Image mImg;
    private RectTransform mImgMask;
    private Image mBackground;
    private Text mNameTxt;
    private Style currentStyle;

    public void Init(DataNode pData, Transform pParent, Style pStyle)
    {
        // Re-initializing with the same node keeps the current display; a different node rebuilds
        // everything, including the swatches.
        if (CurrentData == pData)
        {
            return;
        }
        CurrentData = pData;
        currentStyle = pStyle;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);

        // The prefab needs ItemName, ImageMask, ImageMask/Image and LinesColor children, plus a
        // Button and an Image on the root.
        mNameTxt = transform.Find("ItemName").GetComponent<Text>();
        mBackground = transform.GetComponent<Image>();
        mImgMask = transform.Find("ImageMask").GetComponent<RectTransform>();
        mImg = transform.Find("ImageMask/Image").GetComponent<Image>();
        Url = pData.Url;
        mNameTxt.text = pData.Name;
        mBackground.color = pStyle.GetColor(SimpleMenuItemStyle.BackgroundColor);
        Color c = pStyle.GetColor(SimpleMenuItemStyle.HighlightColor);

        // Every button tint state is white, so hovering or pressing does not tint the item.
        ColorBlock cc = GetComponent<Button>().colors;
        cc.normalColor = Color.white;
        cc.highlightedColor = Color.white;
        cc.pressedColor = Color.white;
        cc.selectedColor = Color.white;
        GetComponent<Button>().colors = cc;

        mImg.color = currentStyle.GetColor(NetworkMenuItemStyle.Image_Color);
        Style textStyle = Style.GetStyle(currentStyle.GetString(NetworkMenuItemStyle.TextStyle));
        if (textStyle != null)
            textStyle.ApplyOnText(mNameTxt);

        Transform linesColor = transform.Find("LinesColor");
        // Old swatches are collected first and then destroyed; Unity's Destroy takes effect at the
        // end of the frame.
        List<GameObject> objToDelete = new List<GameObject>();
        for (int i = 0; i < linesColor.childCount; i++)
        {
            objToDelete.Add(linesColor.GetChild(i).gameObject);
        }
        for (int i = 0; i < objToDelete.Count; i++)
        {
            Destroy(objToDelete[i]);
        }
        for (int i = 0; i < CurrentData.Children.Count; i++)
        {
            DataNode dn = CurrentData.Children[i];
            if (dn != null)
            {
                // Children without a color get no swatch; each swatch is a bare Image named after
                // its node.
                if (dn.ContentNode["color"] != null)
                {
                    Color color = ColorFromHTML((string)dn.ContentNode["color"]);
                    GameObject newItem = new GameObject(dn.Name);
                    newItem.AddComponent<Image>().color = color;
                    newItem.transform.SetParent(linesColor);
                }

            }
        }


    }
    private Color ColorFromHTML(string htmlColor)
    {
        // Accepts colors with or without a leading "#", e.g. "FF8800" becomes "#FF8800".
        if (!htmlColor.StartsWith("#"))
            htmlColor = "#" + htmlColor;
        ColorUtility.TryParseHtmlString(htmlColor, out Color color);
        return color;
    }

    public IEnumerator OnOpen()
    {
        // Waits one frame before reading layout values.
        yield return null;

        Vector4 margin = currentStyle.GetVec4(NetworkMenuItemStyle.Item_Margin);

        // Margin and padding vectors are read as left, top, right, bottom (x, y, z, w); e.g.
        // Height 60 with margin (4, 5, 4, 5) gives a height of 70.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentStyle.GetInteger(NetworkMenuItemStyle.Height) + margin.y + margin.w);

        Vector4 imgPadd = currentStyle.GetVec4(NetworkMenuItemStyle.Image_Padding);
        // Each side adds padding and margin: padding (2, 2, 2, 2) with that margin gives offsetMin
        // (6, 7) and offsetMax (-6, -7).
        mImgMask.offsetMin = new Vector2(imgPadd.x + margin.x, imgPadd.w + margin.w);
        mImgMask.offsetMax = new Vector2(-imgPadd.z - margin.z, -imgPadd.y - margin.y);

        Vector4 txtPadd = currentStyle.GetVec4(NetworkMenuItemStyle.Text_Padding);
        mNameTxt.rectTransform.offsetMin = new Vector2(txtPadd.x + margin.x, txtPadd.w + margin.w);
        mNameTxt.rectTransform.offsetMax = new Vector2(-txtPadd.z - margin.z, -txtPadd.y - margin.y);

        // Style flags are strings compared case-insensitively with "true".
        if (currentStyle.GetString(NetworkMenuItemStyle.ImageFit).ToLower() == "true") Utils.FitRectTr(mImg, mImgMask);

        yield return null;

        mImg.sprite = currentStyle.GetSprite(NetworkMenuItemStyle.Image);

        // When the content lists images, the first one replaces the style sprite, and OnOpen waits
        // for it to load.
        if (currentStyle.GetString(NetworkMenuItemStyle.ImageInContent).ToLower() == "true" && CurrentData.ContentNode[NetworkMenuItemData.Image.Value].Count > 0)
        {
            string path = (string)CurrentData.ContentNode[NetworkMenuItemData.Image.Value][0];
            yield return StartCoroutine(TexturesUtils.SpriteFromFile_Coroutine(MediaManager.GetInstance().GetFile(path), mImg));
        }

    }

    public void Select(DataNode pNode)
    {

    }

    public void Deselect(DataNode pNode)
    {

    }



    public virtual IEnumerator OnClose()
    {
        yield return null;
    }
}
