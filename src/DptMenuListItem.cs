/*
 * Menu tile showing a name, an icon and an optional background image taken from
 * DptMenuListItemStyle. Init parents the tile and applies the style, requesting the background
 * texture with trilinear filtering and clamped wrapping. Resize chooses image and text targets
 * from the target size, animates them as one group, then fits or hides the background. Its two
 * tall layouts match 420×530 and 266×510, and unlike DptFirstFicheItem it never touches the
 * wrapper's offsets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DptMenuListItem : MonoBehaviour, IMenu<DptMenuListItemStyle, DptMenuListItemData>, IResizable
{
    /// <summary>
    /// Cached by Init and read by Resize after the animations, so Init must run first.
    /// </summary>
    private RectTransform bgWrapper;
    private RawImage background;

    #region variables


    /// <summary>
    /// L'implementation du RectTransform.
    /// </summary>
    public RectTransform RectTr
    {
        get;
        set;
    }

    /// <summary>
    /// La structure contenant les données.
    /// </summary>
    public DataNode CurrentData
    {
        get;
        set;
    }

    public bool IsSelected
    {
        get;
        set;
    }

    public bool IsPopup { get => false; }

    #endregion

    /// <summary>
    /// Initialise l'instance de la classe en fonction des paramètres.
    /// </summary>
    /// <param name="pDesc">La structure de données contenant les données de l'objet de menu.</param>
    /// <param name="pParent">Le transform parent de l'objet de menu.</param>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
        RectTr.Find("Text").GetComponent<Text>().text = CurrentData.Name;
        GetComponent<Image>().color = pStyle.GetColor(DptMenuListItemStyle.bgColor);
        RectTr.Find("Image").GetComponent<Image>().sprite = pStyle.GetSprite(DptMenuListItemStyle.icon);
        bgWrapper = (RectTransform)RectTr.Find("RawImageWrapper");
        background = bgWrapper.GetComponentInChildren<RawImage>();
        // Clamp keeps the edges of the scaled image from sampling pixels from the opposite side.
        background.texture = pStyle.GetTexture2D(DptMenuListItemStyle.bgImage, FilterMode.Trilinear, TextureWrapMode.Clamp);
        Style.ApplyOnText("MenuItemTitle", RectTr.Find("Text").GetComponent<Text>());
    }

    /// <summary>
    /// Permet de jouer une animation d'ouverture.
    /// </summary>
    public IEnumerator OnOpen()
    {
        yield break;
    }

    /// <summary>
    /// Permet de jouer une animation de fermeture.
    /// </summary>
    public IEnumerator OnClose()
    {
        try {
            Destroy(gameObject);
        }
        catch { }
        yield break;
    }

    /// <summary>
    /// A implementer afin de réagir lorsque l'element est sélectionné.
    /// </summary>
    public void Select(DataNode pNode)
    {

    }

    /// <summary>
    /// A implementer afin de réagir lorsque l'element est déselectionné.
    /// </summary>
    public void Deselect(DataNode pNode)
    {
    }

    /// <summary>
    /// With ScreenScale 1, a 420×530 target gives a 60 icon at (0,30) and 400×85 text at (0,-60). A
    /// 300×300 target matches nothing and keeps the default: a 170 icon at (0,33) with text at
    /// (0,-100).
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        Vector2 lTargetImage = new Vector2(170, 170) * DepartementalMenuManager.ScreenScale;
        Vector2 lTargetPosImage = new Vector2(0f, 33f) * DepartementalMenuManager.ScreenScale;
        Vector2 lTargetText = new Vector2(170, 68) * DepartementalMenuManager.ScreenScale;
        Vector2 lTargetPosText = new Vector2(0, -100) * DepartementalMenuManager.ScreenScale;

        // Height is checked first and alone, so a 420×134 target gets the row layout rather than
        // the wide one.
        if (targetSize.y == 134 * DepartementalMenuManager.ScreenScale) {
            lTargetImage = new Vector2(85, 85) * DepartementalMenuManager.ScreenScale;
            lTargetPosImage = new Vector2(-70, 0) * DepartementalMenuManager.ScreenScale;
            lTargetText = new Vector2(150, 85) * DepartementalMenuManager.ScreenScale;
            lTargetPosText = new Vector2(53, 0) * DepartementalMenuManager.ScreenScale;
        }else if(targetSize.x == 420 * DepartementalMenuManager.ScreenScale && targetSize.y == 530 * DepartementalMenuManager.ScreenScale) {
            lTargetImage = new Vector2(60, 60) * DepartementalMenuManager.ScreenScale;
            lTargetPosImage = new Vector2(0f, 30f) * DepartementalMenuManager.ScreenScale;
            lTargetText = new Vector2(400, 85) * DepartementalMenuManager.ScreenScale;
            lTargetPosText = new Vector2(0, -60) * DepartementalMenuManager.ScreenScale;
        }else if(targetSize.x == 266 * DepartementalMenuManager.ScreenScale && targetSize.y == 510 * DepartementalMenuManager.ScreenScale) {
            lTargetImage = new Vector2(60, 60) * DepartementalMenuManager.ScreenScale;
            lTargetPosImage = new Vector2(0f, 30f) * DepartementalMenuManager.ScreenScale;
            lTargetText = new Vector2(200, 100) * DepartementalMenuManager.ScreenScale;
            lTargetPosText = new Vector2(0, -80) * DepartementalMenuManager.ScreenScale;
        } else if (targetSize.x == 420 * DepartementalMenuManager.ScreenScale && targetSize.y == 240 * DepartementalMenuManager.ScreenScale) {
            lTargetImage = new Vector2(60, 60) * DepartementalMenuManager.ScreenScale;
            lTargetPosImage = new Vector2(0f, 30f) * DepartementalMenuManager.ScreenScale;
            lTargetText = new Vector2(400, 85) * DepartementalMenuManager.ScreenScale;
            lTargetPosText = new Vector2(0, -50) * DepartementalMenuManager.ScreenScale;
        }

        RectTransform imgRT = RectTr.Find("Image").GetComponent<RectTransform>();
        RectTransform txtRT = RectTr.Find("Text").GetComponent<RectTransform>();

        UIAnim_Group localAnim = new UIAnim_Group(false);
        localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, imgRT, lTargetImage));
        localAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, imgRT, lTargetPosImage));
        localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, txtRT, lTargetText));
        localAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, txtRT, lTargetPosText));

        // Fitting waits until the group finishes, so it uses the final wrapper rect. With no
        // texture, the RawImage is made transparent instead.
        yield return localAnim.DoAnimation();
        if (background.texture != null) {
            Utils.FitRectTr(background, bgWrapper);
        }
        else background.color = new Color(0, 0, 0, 0);
        yield break;
    }
}
