/*
 * Builds a horizontally scrolling row of clickable image and video thumbnails from a list of
 * MediaInfo and opens them in a FullScreenImages view when clicked. SetItems clears the previous
 * row, lays each entry out left to right by passing a running width through CreateButton or
 * CreateMovie, and then sizes the content to that width. Video players are recorded in
 * mPlayersAndFile during layout and only get their source later, in the SetVideos coroutine that
 * runs on the shared CoroutineObject. mItems and mMedias stay index-aligned, so a clicked button's
 * position identifies its media. Held arrow buttons scroll the view every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Networking;

/// <summary>
/// Widget to visualise a list of images (and also movies) within an scrollview
/// </summary>
public class ImageViewer : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Resources path of the prefab that CreateImageViewer instantiates; CreateMovie also uses it
    /// as the Style name for the play icon.
    /// </summary>
    private const string cResourcesPath = "ImageViewer";

    #endregion

    #region Public Instance Methods

    /// <summary>
    /// Creates an instance of this class
    /// </summary>
    public static ImageViewer CreateImageViewer()
    {
        return (GameObject.Instantiate(Resources.Load<GameObject>(cResourcesPath))).GetComponent<ImageViewer>();
    }

    /// <summary>
    /// Handles the left cursor
    /// </summary>
    private void LeftClicked(object sender, EventArgs e)
    {
        // Called every frame while the left arrow is held. The step is 200 × smoothDeltaTime
        // divided by the content width, so a 2000-wide content at a 0.02 s frame moves 0.002 per
        // frame, which keeps the speed similar for any content size.
        mScrollRect.normalizedPosition -= new Vector2(Time.smoothDeltaTime / mScrollRect.content.sizeDelta.x * 200, 0);
    }

    /// <summary>
    /// Handles the right cursor
    /// </summary>
    private void RightClicked(object sender, EventArgs e)
    {
        // Same per-frame step as LeftClicked, in the opposite direction.
        mScrollRect.normalizedPosition += new Vector2(Time.smoothDeltaTime / mScrollRect.content.sizeDelta.x * 200, 0);
    }

    /// <summary>
    /// Sets the images to be visualised
    /// </summary>
    /// <param name="pMedias">List of all medias</param>
    /// <param name="pStyle">Style to apply</param>
    public void SetItems(List<MediaInfo> pMedias, Style pStyle)
    {
        // Cached here because CreateButton and CreateMovie read its height, so SetItems must set
        // it before either runs.
        mRT = GetComponent<RectTransform>();

        // Only the right button is checked. The repeat handlers are attached on the first call,
        // and later calls skip this block so the scroll step is not applied twice per frame.
        if (rightButton.GetComponent<RepeatButton>() == null)
        {
            rightButton.gameObject.AddComponent<RepeatButton>().Clicked += RightClicked;
            leftButton.gameObject.AddComponent<RepeatButton>().Clicked += LeftClicked;
        }

        mScrollRect = GetComponentInChildren<ScrollRect>();

        transform.localRotation = Quaternion.identity;
        GetComponent<Image>().color = pStyle.GetColor(FicheBaseStyle.FicheBackgroundColor);
        itemsFather.GetComponent<Image>().color = Color.black;

        // Destroys the previous buttons and their textures and empties the lists and the player
        // map, so a repeated call replaces the row instead of appending to it.
        ClearItems();

        float lTotalWidth = 0;
        // Each accepted item advances lTotalWidth by its own width plus a 10-unit gap. For
        // example, images 450 and 300 wide give 450+10+300+10 = 770, and removing the trailing gap
        // below leaves 760.
        for (int i = 0; i < pMedias.Count; i++)
        {
            if (pMedias[i].type == MediaInfo.MediaType.Video)
            {
                Button lBut = CreateMovie(pMedias[i].LocalUrl, itemsFather, ref lTotalWidth);
                if (lBut != null)
                {
                    mItems.Add(lBut);
                    // lBut is declared inside the loop, so each lambda captures its own button.
                    lBut.onClick.AddListener(() => OnImageClicked(lBut));
                    mMedias.Add(pMedias[i]);
                    lTotalWidth += 10;
                }
                continue;
            }

            // Entries that are neither video nor image, and images with no loaded texture, are
            // skipped and get no slot in mItems or mMedias.
            if (pMedias[i].type != MediaInfo.MediaType.Image || pMedias[i].Texture == null)
            {
                continue;
            }

            Button lButton = CreateButton(pMedias[i].Texture, itemsFather, pMedias[i].credits, ref lTotalWidth);
            if (lButton != null)
            {
                mItems.Add(lButton);
                lButton.onClick.AddListener(() => OnImageClicked(lButton));
                mMedias.Add(pMedias[i]);
                lTotalWidth += 10;
            }
        }
        // Removes the gap added after the last item.
        lTotalWidth -= 10;

        // A single item is centred in the viewport instead of being placed from the left, and the
        // content takes the viewport's width.
        if (mItems.Count == 1)
        {
            lTotalWidth = (mScrollRect.transform as RectTransform).rect.width;

            RectTransform lRT = mItems[0].transform as RectTransform;
            lRT.pivot = new Vector2(0.5f, 0.5f);
            lRT.anchorMin = new Vector2(0.5f, 0);
            lRT.anchorMax = new Vector2(0.5f, 1);
            lRT.anchoredPosition = Vector2.zero;
            // Clamped so a lone item cannot be pulled past the edges; with several items scrolling
            // stays elastic.
            mScrollRect.movementType = ScrollRect.MovementType.Clamped;
        }
        else
        {
            mScrollRect.movementType = ScrollRect.MovementType.Elastic;
        }

        // The content width becomes the summed width, which gives the ScrollRect its scrollable
        // range.
        itemsFather.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lTotalWidth);

        // Started on CoroutineObject rather than on this component, so the handle is stored for
        // OnDestroy to stop it explicitly.
        mSetVideos = CoroutineObject.GetInstance().StartCoroutine(SetVideos());
    }

    /// <summary>
    /// Click an image
    /// </summary>
    /// <param name="pButton">Button clicked</param>
    private void OnImageClicked(Button pButton)
    {
        // The fullscreen view is created the first time an item is clicked and reused afterwards.
        if (associatedFullscreen == null)
        {
            //If there is no assigned fullscreen
            associatedFullscreen = FullScreenImages.CreateFullScreenImages();
        }
        associatedFullscreen.gameObject.SetActive(true);

        // The button's index in mItems equals its media's index in mMedias, because SetItems
        // appends to both lists together.
        CoroutineObject.GetInstance().StartCoroutine(associatedFullscreen.SetItems(mMedias, mItems.IndexOf(pButton)));
    }

    /// <summary>
    /// Clears all item references, freeing memory
    /// </summary>
    private void ClearItems()
    {
        mPlayersAndFile.Clear();
        foreach (Button but in mItems)
        {
            // The texture is read before the object is destroyed so that it can be destroyed as
            // well.
            Texture lTexture = but.GetComponent<RawImage>().texture;
            Destroy(but.gameObject);
            Destroy(lTexture);
        }
        mItems.Clear();
        mMedias.Clear();
    }

    /// <summary>
    /// Unity method. We stop the process here
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
        // StopAllCoroutines only reaches coroutines on this component, so the SetVideos coroutine
        // running on CoroutineObject has to be stopped through its stored handle.
        if (mSetVideos != null)
        {
            CoroutineObject.GetInstance().StopCoroutine(mSetVideos);
        }
    }

    /// <summary>
    /// We initialise all video players
    /// </summary>
    private IEnumerator SetVideos()
    {
        // One WaitForEndOfFrame instance is reused for every yield.
        WaitForEndOfFrame lWait = new WaitForEndOfFrame();
        yield return lWait;

        //Then initialise them correctly
        foreach (var kpv in mPlayersAndFile)
        {
            // Each player gets its file path only after the first end of frame, not when it is
            // created.
            kpv.Key.SetVideo(kpv.Value);
        }

        //Wait until all the videos are prepared
        bool lAllPrepared = false;
        // Polls once per frame until every player reports isPrepared, calling SetFrame(300) on
        // each prepared player on every pass. With no players the loop ends after one pass.
        while (!lAllPrepared)
        {
            lAllPrepared = true;
            bool lPrepared = true;
            foreach (var kpv in mPlayersAndFile)
            {
                lPrepared = kpv.Key.Player.isPrepared;
                lAllPrepared &= lPrepared;
                if(lPrepared) kpv.Key.SetFrame(300);
            }
            yield return lWait;
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Creates a clickable button with an image
    /// </summary>
    /// <param name="lImage">Texture image</param>
    /// <param name="pParent">Parent object</param>
    /// <param name="credits">Meta data text</param>
    /// <param name="pTotalWidth">Total width so far (used to locate the button within the scrollview)</param>
    private Button CreateButton(Texture2D lImage, RectTransform pParent, string credits, ref float pTotalWidth)
    {
        GameObject go = new GameObject(lImage.name);
        RectTransform lRT = go.AddComponent<RectTransform>();
        lRT.SetParent(pParent);
        lRT.localRotation = Quaternion.identity;
        RawImage lIm = go.AddComponent<RawImage>();
        lIm.texture = lImage;

        Button lBut = go.AddComponent<Button>();

        // Anchored to the left edge and stretched vertically with a left-middle pivot, so
        // anchoredPosition x is the item's left edge inside the content.
        lRT.anchorMin = new Vector2(0, 0);
        lRT.anchorMax = new Vector2(0, 1);
        lRT.pivot = new Vector2(0, 0.5f);
        lRT.offsetMin = Vector2.zero;
        lRT.offsetMax = Vector2.zero;

        // Height is the viewer height capped at the texture height, and the width keeps the aspect
        // ratio. A 1200×800 texture in a 300-high viewer gets height 300 and width 450.
        float lHeight = Mathf.Min(Mathf.Abs(mRT.sizeDelta.y), lImage.height);
        float lActualWidth = lHeight * lImage.width / lImage.height;
        lRT.anchoredPosition3D = new Vector3(pTotalWidth, 0, 0);
        lRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lActualWidth);
        lRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lHeight);
        lRT.localScale = Vector3.one;


        GameObject goText = new GameObject("Text_" + credits);
        Text lTxt = goText.AddComponent<Text>();
        lTxt.alignment = TextAnchor.LowerRight;
        lTxt.text = credits;
        lTxt.font = Resources.Load<Font>("Fonts/Roboto-Light");
        lTxt.fontSize = 12;
        lTxt.transform.SetParent(lRT);
        lTxt.transform.localRotation = Quaternion.identity;
        // The credits sit right-aligned in a strip from 3% to 20% of the item height, with 2% side
        // margins.
        lTxt.rectTransform.anchorMin = new Vector2(0.02f, 0.03f);
        lTxt.rectTransform.anchorMax = new Vector2(0.98f, 0.2f);
        lTxt.rectTransform.anchoredPosition3D = new Vector3(0, 0, 0);
        lTxt.rectTransform.offsetMin = new Vector2(0, 0);
        lTxt.rectTransform.offsetMax = new Vector2(0, 0);
        lTxt.gameObject.AddComponent<Outline>().effectColor = new Color(0.1f, 0.1f, 0.1f, 0.5f);
        lTxt.transform.localScale = Vector3.one;

        // Advances the caller's running width so the next item starts right after this one.
        pTotalWidth += lActualWidth;
        return lBut;
    }

    /// <summary>
    /// Creates a clickable button with an video
    /// </summary>
    /// <param name="lMedia">Link to the video</param>
    /// <param name="pParent">Parent object</param>
    /// <param name="pTotalWidth">Total width so far (used to locate the button within the scrollview)</param>
    private Button CreateMovie(string lMedia, RectTransform pParent, ref float pTotalWidth)
    {
        UIVideoPlayer lPlayer = UIVideoPlayer.CreateVideoPlayer(pParent);
        lPlayer.SetActiveButtons(false);
        // Recorded so that SetVideos can assign the path and wait for the player to be prepared.
        mPlayersAndFile.Add(lPlayer, lMedia);

        RectTransform lRT = lPlayer.GetComponent<RectTransform>();
        lRT.localRotation = Quaternion.identity;
        Button lBut = lPlayer.gameObject.AddComponent<Button>();

        lRT.anchorMin = new Vector2(0, 0);
        lRT.anchorMax = new Vector2(0, 1);
        lRT.pivot = new Vector2(0, 0.5f);
        lRT.offsetMin = Vector2.zero;
        lRT.offsetMax = Vector2.zero;

        // Videos get a fixed 16:10 slot based on the viewer height; a 300-high viewer gives 480.
        float lWidth = Mathf.Abs(mRT.sizeDelta.y) * 16 / 10;
        lRT.anchoredPosition3D = new Vector3(pTotalWidth, 0, 0);
        lRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lWidth);
        lRT.localScale = Vector3.one;

        GameObject goPlay = new GameObject("Play");
        goPlay.transform.SetParent(lRT);
        Image lImPlay = goPlay.AddComponent<Image>();
        // The play icon sprite comes from the style named like the prefab path, and the icon is
        // drawn 60×60 in the centre of the slot.
        Style lStyle = Style.GetStyle(cResourcesPath);
        lImPlay.sprite = lStyle.GetSprite(ImageViewerStyle.playButton);
        RectTransform lPlayRT = lImPlay.rectTransform;
        lPlayRT.anchorMin = new Vector2(0.5f, 0.5f);
        lPlayRT.anchorMax = new Vector2(0.5f, 0.5f);
        lPlayRT.pivot = new Vector2(0.5f, 0.5f);
        lPlayRT.offsetMin = new Vector2(0, 0);
        lPlayRT.offsetMax = new Vector2(0, 0);
        lPlayRT.anchoredPosition3D = Vector3.zero;
        lPlayRT.localScale = Vector3.one;
        lPlayRT.localRotation = Quaternion.identity;
        lPlayRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 60);
        lPlayRT.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

        // Advances the running width by the slot width.
        pTotalWidth += lWidth;

        lPlayer.Stop(false);

        return lBut;
    }

    #endregion

    #region Private Instance Fields

    /// <summary>
    /// Parallel to mMedias: both lists get an entry for the same item at the same time, so their
    /// indices match.
    /// </summary>
    private List<Button> mItems = new List<Button>();
    private List<MediaInfo> mMedias = new List<MediaInfo>();
    private RectTransform mRT;
    private ScrollRect mScrollRect;
    /// <summary>
    /// Maps each video player to its file path until SetVideos assigns it.
    /// </summary>
    private Dictionary<UIVideoPlayer, string> mPlayersAndFile = new Dictionary<UIVideoPlayer, string>();
    /// <summary>
    /// Handle of the SetVideos coroutine on CoroutineObject, kept because OnDestroy's
    /// StopAllCoroutines does not reach it.
    /// </summary>
    private Coroutine mSetVideos;

    #endregion

    #region Public Instance Fields

    /// <summary>
    /// The fullscreen view opened on click; it is created on demand when left unassigned.
    /// </summary>
    public FullScreenImages associatedFullscreen;
    public Button rightButton;
    public Button leftButton;
    public RectTransform itemsFather;
    public Font descriptionFont;
    public int fontSize;
    public bool showDescription;
    #endregion
}
