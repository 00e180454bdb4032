/*
 * Builds one list tile for a data node. Init writes the name, city and pin colour from the node
 * and the style, starts loading a thumbnail, and sets the availability badge. SetImage takes the
 * first non-video entry from the node's image list, or failing that from its media list, and fades
 * in the local thumbnail or shows the style's no-image texture. Resize switches between an
 * expanded card, used when the target height is exactly 210 scaled, and a compact row for any
 * other size. The compact row copies the badge colour onto the pin circle, so SetAvailability must
 * already have run. Children are looked up by fixed names, so the prefab hierarchy must keep them.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RectTr, CurrentData and currentStyle are only set by Init, so every other member relies on Init
/// having run.
/// </summary>
public class DptFicheListItem : MonoBehaviour, IMenu<DptFicheListItemStyle, DptFicheListItemData>, IResizable
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    /// <summary>
    /// Kept from Init so that SetImage, which finishes later as a coroutine, and SetAvailability
    /// can still read colours and textures.
    /// </summary>
    private Style currentStyle;


    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        currentStyle = pStyle;

        // Clears any texture so that nothing shows until SetImage assigns the thumbnail or the
        // fallback.
        RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>().texture = null;
        RectTr.Find("PinSquare").GetComponent<Image>().color = currentStyle.GetColor(DptFicheListItemStyle.Color);
        RectTr.SetParent(pParent);


        transform.Find("Text").GetComponent<Text>().text = CurrentData.Name;
        // The cast uses the JSON node's string conversion. An empty city makes the expanded layout
        // in Resize fade the City block to zero.
        transform.Find("City").GetComponentInChildren<Text>().text = (string)CurrentData.ContentNode[DptFicheListItemData.City.Value];

        Style.ApplyOnText("FicheItemTitle", transform.Find("Text").GetComponent<Text>());

        // The thumbnail loads in a coroutine owned by this component, so Init returns at once, and
        // destroying the tile stops the load. Availability is set synchronously.
        StartCoroutine(SetImage());
        SetAvailability();
    }

    /// <summary>
    /// Picks the first non-video entry. For example, Images = [video, photo] gives the photo. If
    /// Images is absent or holds only videos, the URL field of the first non-video entry in Medias
    /// is used instead.
    /// </summary>
    IEnumerator SetImage()
    {
        SimpleJSON.JSONNode lMediaUrl = null;
        if (CurrentData.ContentNode[DptFicheListItemData.Images.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[DptFicheListItemData.Images.Value].Count; i++)
            {
                var lIt = CurrentData.ContentNode[DptFicheListItemData.Images.Value][i];
                if (!MediaManager.GetInstance().IsVideo(lIt))
                {
                    lMediaUrl = lIt;
                    break;
                }
            }
        }
        // Medias is read only when Images gave no still image. Each Medias entry is an object, and
        // its URL field is what gets tested.
        if(lMediaUrl == null && CurrentData.ContentNode[DptFicheListItemData.Medias.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[DptFicheListItemData.Medias.Value].Count; i++)
            {
                var lIt = CurrentData.ContentNode[DptFicheListItemData.Medias.Value][i][DptFicheListItemData.Medias_URL.Value];
                if (!MediaManager.GetInstance().IsVideo(lIt))
                {
                    lMediaUrl = lIt;
                    break;
                }
            
                
            }
        }

        RawImage lImg = RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>();

        // The thumbnail must already exist as a local file. Nothing is downloaded here, and a
        // missing file falls through to the no-image texture.
        var StreamingPath = MediaManager.GetInstance().GetThumbnailPath(lMediaUrl);
        if (lMediaUrl != null && File.Exists(StreamingPath))
        {
            // Alpha is zeroed before the load so the image cannot pop in; the loop below fades it
            // up to opaque white.
            lImg.color = new Color(1, 1, 1, 0);
            yield return TexturesUtils.TextureFromFile_Coroutine(StreamingPath, lImg);
            // Fitting runs only after the load has completed, so it works on the newly assigned
            // texture.
            Utils.FitRectTr(RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>(), RectTr.Find("WhiteBackground/MediaMask").GetComponent<RectTransform>());
            float lStartTime = UnityEngine.Time.time;
            float lTime = 0;
            Color lStartColor = lImg.color;
            WaitForEndOfFrame lWait = new WaitForEndOfFrame();
            while (lTime < 1)
            {
                // The fade lasts 0.3 s of scaled game time. At 0.15 s, lTime is 0.5 and the colour
                // is halfway to white. Color.Lerp clamps t, so the last pass, where lTime exceeds
                // 1, still lands exactly on white.
                lTime = ((UnityEngine.Time.time - lStartTime) / 0.3f);
                lImg.color = Color.Lerp(lStartColor, Color.white, lTime);
                yield return lWait;
            }
        }
        else
        {
            // Used when no non-video URL was found or its thumbnail file is missing.
            lImg.texture = currentStyle.GetTexture2D(DptFicheListItemStyle.NoImage);
            Utils.FitRectTr(RectTr.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>(), RectTr.Find("WhiteBackground/MediaMask").GetComponent<RectTransform>());

        }

    }

    /// <summary>
    /// Applies the layout for the tile's current size with zero duration, so the tile opens already
    /// laid out.
    /// </summary>
    public IEnumerator OnOpen()
    {
        yield return Resize(RectTr.rect.size, 0);
        yield break;
    }
    /// <summary>
    /// Destroy takes effect at the end of the frame. Any exception is discarded, so closing always
    /// completes.
    /// </summary>
    public IEnumerator OnClose()
    {
        try
        {
            Destroy(gameObject);
        }
        catch
        { }
        yield break;
    }
    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }

    /// <summary>
    /// Queues every child animation in one group and yields until the whole group finishes, so a
    /// caller can wait on the resize.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group lGroupHide = new UIAnim_Group();

        // The match is exact. With ScreenScale 1.5, only a height of 315 gives the expanded card;
        // any other height gives the compact row.
        if (targetSize.y == 210 * DepartementalMenuManager.ScreenScale)
        {
            lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("WhiteBackground"), 1.0f, false));
            lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("Dispo/Image"), 1.0f, false));
            lGroupHide.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)RectTr.Find("PinSquare"), (new Vector2(0, 0) * DepartementalMenuManager.ScreenScale), InterpolationType.Lerp));
            lGroupHide.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("PinSquare"), new Vector2(215, 210) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroupHide.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)RectTr.Find("Text"), (new Vector2(0, -70) * DepartementalMenuManager.ScreenScale), InterpolationType.Lerp));
            lGroupHide.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Text"), new Vector2(200, 50) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("PinSquare/Circle"), 1, false));

            // In the expanded card, the City block becomes visible only when Init wrote a
            // non-empty city.
            if (!(string.IsNullOrEmpty(transform.Find("City").GetComponentInChildren<Text>().text)))
            {
                lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("City"), 1.0f, false));
            }
            else
            {
                lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("City"), 0, false));
            }
        }
        else
        {
            lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("WhiteBackground"), 0, false));
            lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("Dispo/Image"), 0, false));
            lGroupHide.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)RectTr.Find("PinSquare"), (new Vector2(-83f, 0) * DepartementalMenuManager.ScreenScale), InterpolationType.Lerp));
            lGroupHide.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("PinSquare"), new Vector2(48, 48) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            lGroupHide.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)RectTr.Find("Text"), (new Vector2(31f, 0) * DepartementalMenuManager.ScreenScale), InterpolationType.Lerp));
            lGroupHide.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Text"), new Vector2(160, 50) * DepartementalMenuManager.ScreenScale, InterpolationType.Lerp, 0, true, true));
            AvailablityModule lModule;
            BaseApplication.GetModule(out lModule);
            AvailablityModule.AvailableInfos lavailabilityInfos = lModule?.GetAvailablity(CurrentData);


            Transform lDispoTR = RectTr.Find("Dispo");
            // activeInHierarchy reflects what SetAvailability decided. It is also false when the
            // tile itself is inactive, and either way the pin circle fades out.
            if (lDispoTR.gameObject.activeInHierarchy)
            {
                Image lDispoImage = lDispoTR.Find("Image").GetComponent<Image>();
                Image lCircle = RectTr.Find("PinSquare/Circle").GetComponent<Image>();
                lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("PinSquare/Circle"), 1, false));
                // The pin circle takes the badge's colour, so in the compact row it shows the open
                // or closed state in place of the hidden badge.
                lCircle.color = lDispoImage.color;
            }
            else
                lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("PinSquare/Circle"), 0, false));

            // City is always hidden in the compact row.
            lGroupHide.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform)RectTr.Find("City"), 0, false));
        }
        
        yield return lGroupHide.DoAnimation();

    }
    /// <summary>
    /// The badge starts with the unknown colour and "-" text. It ends up visible only when a module
    /// is registered, today's status is Open or Close, and FatherHaveAvailbity returns true.
    /// </summary>
    private void SetAvailability()
    {
        Transform lDispoTR = RectTr.Find("Dispo");
        if (lDispoTR != null)
        {
            lDispoTR.gameObject.SetActive(true);
            AvailablityModule lModule;
            if (BaseApplication.GetModule(out lModule))
            {
                AvailablityModule.AvailableInfos lavailabilityInfos = lModule.GetAvailablity(CurrentData);

                Image lDispoImage = lDispoTR.Find("Image").GetComponent<Image>();
                Text lText = lDispoTR.Find("Image/Text").GetComponent<Text>();

                Style.ApplyOnText("FicheItem_dispo", lText);

                Color lColor = currentStyle.GetColor(DptFicheListItemStyle.ColorUnknown);
                Sprite lSprite = Resources.Load<Sprite>("tag_dispo_nonrenseigné");
                string lStatusText = "-";
                bool Hide = false;
                if (lavailabilityInfos != null)
                {
                    // Keys come from the local clock in zero-padded year-month-day form, so
                    // statusByDate must use the same format. A missing key keeps the defaults
                    // ("-", unknown colour), and the badge is not hidden by that alone.
                    string lToday = System.DateTime.Now.ToString("yyyy-MM-dd");
                    if (!lavailabilityInfos.statusByDate.ContainsKey(lToday))
                    {
                    }
                    else
                    {
                        switch (lavailabilityInfos.statusByDate[lToday])
                        {
                            case AvailablityModule.Status.Open:
                                lColor = currentStyle.GetColor(DptFicheListItemStyle.ColorOpen);
                                lStatusText = LanguageManager.GetValue("Availability_Open");
                                break;
                            case AvailablityModule.Status.Close:
                                lColor = currentStyle.GetColor(DptFicheListItemStyle.ColorClose);
                                lStatusText = LanguageManager.GetValue("Availability_Close");
                                break;
                            // An Unknown status hides the badge, the same as when no info exists
                            // at all.
                            case AvailablityModule.Status.Unknown:
                                lColor = currentStyle.GetColor(DptFicheListItemStyle.ColorUnknown);
                                lStatusText = LanguageManager.GetValue("Availability_Unavailable");
                                lDispoTR.gameObject.SetActive(false);
                                Hide = true;
                                break;
                        }
                    }
                }
                else
                {
                    lColor = currentStyle.GetColor(DptFicheListItemStyle.ColorUnknown);
                    lStatusText = LanguageManager.GetValue("Availability_Unavailable");
                    Hide = true;
                    lDispoTR.gameObject.SetActive(false);
                }
                lText.text = lStatusText;
                lDispoImage.color = lColor;
                bool father  = lModule.FatherHaveAvailbity(CurrentData);
                // Hide is combined with the parent check last, so even an Open or Close badge
                // stays hidden when FatherHaveAvailbity is false.
                lDispoTR.gameObject.SetActive(father&&!Hide);
                // The content fitters are refreshed after the text and active state change, so the
                // badge resizes to its new label.
                lDispoTR.GetComponent<ContentFitterRefresh>().RefreshContentFitters();
                lDispoImage.GetComponent<ContentFitterRefresh>().RefreshContentFitters();
            }
            else
            {
                // Without a registered AvailablityModule, the badge is simply hidden.
                lDispoTR.gameObject.SetActive(false);
            }
        }

    }

}
