/*
 * Shows a media gallery: one large image panel plus a grid of clickable thumbnails, each of which
 * puts its image and credits into the large panel. Init sets up the grid, finds the "Full" and
 * "GridPart" children and starts SettingImages, which builds the thumbnails and reveals them one
 * per frame. Resize switches between a wide layout (media beside a four-column grid) and a compact
 * one (media above a three-column grid). It rebuilds gridParam first, so the grid cells use the
 * new sizes and positions. gridParam is shared by the first build and every resize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DptMediaViewer : MonoBehaviour, IResizable
{
    /// <summary>
    /// Cap on thumbnails; images past the twelfth are never shown.
    /// </summary>
    private int itemMaxCount = 12;
    private RectTransform MainMedia;
    private RectTransform GridPart;
    private RawImage MainMediaRaw;
    private GridUtils.GridParameters gridParam;
    private Text Credits;

    /// <summary>
    /// Must run before Resize, since it assigns the RectTransform fields that Resize animates.
    /// </summary>
    public void Init(List<MediaInfo> medias, bool fullSize)
    {
        UpdateGridParameters(fullSize);
        MainMedia = transform.Find("Full").GetComponent<RectTransform>();
        MainMediaRaw = MainMedia.GetComponentInChildren<RawImage>();
        GridPart = transform.Find("GridPart").GetComponent<RectTransform>();
        Credits = MainMedia.GetComponentInChildren<Text>();
        Credits.text = "";

        List<MediaInfo> lImages = new List<MediaInfo>();
        List<string> lVideos = new List<string>();

        // Only entries of type Image are kept; other media types are dropped, and the video list
        // passed on stays empty.
        for (int i = 0; i < medias.Count; i++)
        {
            if (medias[i].type == MediaInfo.MediaType.Image)
            {
                lImages.Add(medias[i]);
            }
        }

        StartCoroutine(SettingImages(lImages, lVideos));
    }

    private IEnumerator SettingImages(List<MediaInfo> images, List<string> videos)
    {
        // Positions are computed for every image, but only the first itemMaxCount are used.
        List<Vector2> positions = GridUtils.GetPositionForItems(images.Count, gridParam);

        GameObject itemPrefab = Resources.Load<GameObject>("MediaViewerItem");

        List<(RawImage, RectTransform)> lRaws = new List<(RawImage, RectTransform)>();
        // All thumbnails are created and sized up front, so the grid exists before the second loop
        // assigns any texture.
        for (int i = 0; i < images.Count && i < itemMaxCount; i++)
        {
            RectTransform lItem = GameObject.Instantiate(itemPrefab).GetComponent<RectTransform>();
            lItem.SetParent(GridPart);
            lItem.anchoredPosition = positions[i];
            lItem.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, gridParam.cellSize.x);
            lItem.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, gridParam.cellSize.y);

            lRaws.Add((lItem.GetComponentInChildren<RawImage>(), lItem));
        }

        for (int i = 0; i < images.Count && i < itemMaxCount; i++)
        {
            RawImage lRaw = lRaws[i].Item1;
            RectTransform lItem = lRaws[i].Item2;

            lRaw.texture = images[i].Texture;
            Utils.FitRectTr(lRaw, lItem);


            // Copied into a loop-local variable so each click listener captures its own image
            // rather than a shared one.
            MediaInfo lInfo = images[i];
            if (i == 0)
            {
                SetImage(lInfo);
            }
            lItem.GetComponent<Button>().onClick.AddListener(() => {
                SetImage(lInfo);
            });

            // Waiting one frame per image staggers the reveal: each thumbnail fades its alpha
            // group to 1 over 0.1 s, one frame after the previous one.
            yield return null;

            UIAnim_Group localAnim = new UIAnim_Group(false);
            localAnim.AddAnimation(new UIAnim_ChangeAlphaGroup(.1f, lItem, 1, false));

           StartCoroutine( localAnim.DoAnimation());
        }

        yield break;

        
    }

    private void SetImage(MediaInfo pInfo) {
        MainMediaRaw.texture = pInfo.Texture;
        Utils.FitRectTr(MainMediaRaw, MainMedia);
        Credits.text = pInfo.credits;
    }

    /// <summary>
    /// Every pixel value is multiplied by DepartementalMenuManager.ScreenScale. At scale 1 the big
    /// mode gives 105x68 cells, spacing 15 and 4 columns, and the small mode gives 90x60 cells,
    /// spacing 10 and 3 columns.
    /// </summary>
    private void UpdateGridParameters(bool bigSize)
    {
        float lScaleFactor = DepartementalMenuManager.ScreenScale;

        if (bigSize)
        {
            gridParam.cellSize = new Vector2(105, 68) * lScaleFactor;
            gridParam.spacing = new Vector2(15, 15) * lScaleFactor;
            gridParam.columnCount = 4;
            gridParam.padding = Vector4.zero * lScaleFactor;
        }
        else
        {
            gridParam.cellSize = new Vector2(90, 60) * lScaleFactor;
            gridParam.spacing = new Vector2(10, 10) * lScaleFactor;
            gridParam.columnCount = 3;
            gridParam.padding = Vector4.zero * lScaleFactor;
        }        
    }

    /// <summary>
    /// The mode is chosen by exact equality of targetSize.x with 1000 times the screen scale; any
    /// other width selects the compact layout. All size and position animations, plus a per-frame
    /// refit of the main image, play together in one group.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group localAnim = new UIAnim_Group(false);
        localAnim.AddAnimation(new UIAnim_CallCoroutine(callFitRect(animDuration, MainMedia)));
        float lScaleFactor = DepartementalMenuManager.ScreenScale;

        UpdateGridParameters(targetSize.x == 1000 * lScaleFactor);

        if (targetSize.x == 1000 * lScaleFactor)
        {
            localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)transform, new Vector2(960, 270) * lScaleFactor));
            localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, MainMedia, new Vector2(480, 270) * lScaleFactor));
            localAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, MainMedia, new Vector2(0, 0) * lScaleFactor));
            localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, GridPart, new Vector2(470, 270) * lScaleFactor));
            localAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, GridPart, new Vector2(500, 0) * lScaleFactor));
        }
        else
        {
            // In compact mode the panel shrinks by the rows missing out of four, counting three
            // thumbnails per row. At scale 1 with 5 thumbnails there are 2 rows and 2 missing, so
            // 2*60 + 1*10 = 130. The panel becomes 288x312 and the main media moves to y = 140 -
            // 65 = 75. With 4 rows the term is -10, giving a panel 452 high.
            int lRows = Mathf.CeilToInt(GridPart.childCount / 3f);
            float localOverTaille = 4 - lRows;
            localOverTaille = localOverTaille * gridParam.cellSize.y + (localOverTaille - 1) * gridParam.spacing.y;


            localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)transform, new Vector2(288, 442 - localOverTaille) * lScaleFactor));
            localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, MainMedia, new Vector2(288, 162) * lScaleFactor));
            localAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, MainMedia, new Vector2(0, 140 - localOverTaille/2) * lScaleFactor));
            localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, GridPart, new Vector2(290, 270) * lScaleFactor));
            localAnim.AddAnimation(new UIAnim_GoToPosition(animDuration, GridPart, new Vector2(0, -170) * lScaleFactor));
        }

        // Every child of GridPart is moved and resized with the freshly updated gridParam.
        List<Vector2> positions = GridUtils.GetPositionForItems(GridPart.childCount, gridParam);
        for (int i = 0; i < GridPart.childCount && i < GridPart.childCount; i++)
        {
            localAnim.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)GridPart.GetChild(i), gridParam.cellSize));
            localAnim.AddAnimation(new UIAnim_GoToPosition(animDuration,(RectTransform)GridPart.GetChild(i), positions[i]));
        }

        yield return localAnim.DoAnimation();
        yield break;
    }

    /// <summary>
    /// Refits the raw image to rectFit every frame while its size animates for animDuration
    /// seconds, then once more so the final frame matches the end size.
    /// </summary>
    private IEnumerator callFitRect(float animDuration,  RectTransform rectFit)
    {
        float lStartTime = Time.time;
        float lTime = 0;
        RawImage raw = rectFit.GetComponentInChildren<RawImage>();

        while(lTime < 1)
            {
            lTime = (Time.time - lStartTime) / animDuration;

            Utils.FitRectTr(raw, rectFit);

            yield return null;
        }

        Utils.FitRectTr(raw, rectFit);

        yield break;
    }
}
