/*
 * Shows a list of images and videos in a full-screen viewer with previous and next arrows, one
 * chip button per item, a title, a credits line and a close button. CreateFullScreenImages loads
 * the prefab, places it on top of the main canvas and leaves it hidden. SetItems then copies the
 * list, rebuilds the chips and runs SwitchMedia, which makes the viewer visible and shows the
 * selected item. The arrows, the chips and SetIndex share mSelectedIndex and start SwitchMedia
 * again. The switching flag makes them ignore input until the running switch has finished. Closing
 * only deactivates the viewer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
public class FullScreenImages : MonoBehaviour
{
    public Button left;
    public Button right;
    
    public RawImage imageView;
    public UIVideoPlayer video;

    public Text title;
    public Text credits;
    public Button close;

    /// <summary>
    /// Template cloned under items once per media; UpdateChips tints the Image on its first child,
    /// so the prefab must have one there.
    /// </summary>
    public GameObject chipButton;
    public RectTransform items;
    /// <summary>
    /// Private copy of the caller's list, so later changes to that list do not affect which item an
    /// index points to.
    /// </summary>
    private List<MediaInfo> mMedias = new List<MediaInfo>();
    private List<GameObject> mItemsChip = new List<GameObject>();
    private const string cPrefabPath = "FullScreenView";

    public static FullScreenImages CreateFullScreenImages()
    {
        // If BaseApplication cannot supply the canvas and the call throws, the object found by the
        // name "MainCanvas" is used instead.
        GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(cPrefabPath));
        try
        {
            go.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        }
        catch (System.Exception)
        {
            go.transform.SetParent(GameObject.Find("MainCanvas").transform);
        }
        // Putting it last among its siblings draws the viewer above everything else on the canvas.
        go.transform.SetAsLastSibling();
        FullScreenImages lImages = go.GetComponent<FullScreenImages>();
        lImages.Init();

        // Zero offsets make the rect fill exactly the area set by its anchors.
        lImages.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        lImages.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        return lImages;
    }

    private void Init()
    {
        left.onClick.AddListener(OnClickLeft);
        right.onClick.AddListener(OnClickRight);
        close.onClick.AddListener(OnClose);
        // The root also carries a Button, so a click on the backdrop closes the viewer like the
        // close button does.
        GetComponent<Button>().onClick.AddListener(OnClose);

        video.Init(true);
        // The viewer starts hidden; SwitchMedia makes it visible the first time an item is shown.
        gameObject.SetActive(false);
    }

    private void SetItemsButtons()
    {
        for (int i = 0; i < mItemsChip.Count; i++)
        {
            // Chips from the previous list are destroyed before new ones are made, so there is
            // always one chip per entry of mMedias.
            Destroy(mItemsChip[i].gameObject);
        }
        mItemsChip.Clear();

        for (int i = 0; i < mMedias.Count; i++)
        {
            // The lambda captures this per-iteration copy; capturing i itself would give every
            // chip the final value. With 3 medias, every chip would then call SetIndex(3).
            int lIndex = i;
            GameObject lNewObj = Instantiate<GameObject>(chipButton, items);
            lNewObj.GetComponent<Button>().onClick.AddListener(() => { SetIndex(lIndex); });
            mItemsChip.Add(lNewObj);
        }
    }

    /// <summary>
    /// medias must not be empty and pSelectedIndex must be in 0..Count-1, because SwitchMedia reads
    /// mMedias[mSelectedIndex] without a check.
    /// </summary>
    public IEnumerator SetItems(List<MediaInfo> medias, int pSelectedIndex = 0)
    {
        video.ResetVideo();
        transform.SetAsLastSibling();
        mMedias = new List<MediaInfo>(medias);
        mSelectedIndex = pSelectedIndex;
        SetItemsButtons();

        // With only one item there is nothing to step to, so both arrows are hidden.
        left.gameObject.SetActive(medias.Count > 1);
        right.gameObject.SetActive(medias.Count > 1);
        yield return null;
        // The nested yield makes the caller's coroutine end only after the transition has
        // finished.
        yield return SwitchMedia();
    }

    /// <summary>
    /// The default of -1 keeps the current index and replays its display. Calls made while a switch
    /// is running are dropped rather than queued.
    /// </summary>
    public void SetIndex(int SelectedIndex = -1)
    {
        if (switching)
            return;
        if (SelectedIndex != -1)
            mSelectedIndex = SelectedIndex;
        // The coroutine runs on the shared CoroutineObject rather than on this object, which may
        // still be inactive at this point; SwitchMedia activates it.
        CoroutineObject.GetInstance().StartCoroutine(SwitchMedia());
    }
    private int mSelectedIndex = 0;
    /// <summary>
    /// True from the start to the end of SwitchMedia. Every entry point checks it, so two
    /// transitions never overlap.
    /// </summary>
    private bool switching = false;

    private void UpdateChips()
    {
        for (int i = 0; i < mItemsChip.Count; i++)
        {
            // The selected chip is drawn fully opaque and the others at half alpha.
            if(i == mSelectedIndex)
                mItemsChip[i].transform.GetChild(0).GetComponent<Image>().color = Color.white;
            else
                mItemsChip[i].transform.GetChild(0).GetComponent<Image>().color = new Color(1,1,1,0.5f);
        }
    }

    private void OnClickRight()
    {
        if (switching == false)
        {
            mSelectedIndex++;
            // Wraps around: with 3 items, stepping right from index 2 gives 0.
            if (mSelectedIndex >= mMedias.Count)
                mSelectedIndex = 0;
            CoroutineObject.GetInstance().StartCoroutine(SwitchMedia());
        }
    }

    private void OnClickLeft()
    {
        if (switching == false)
        {
            mSelectedIndex--;
            // Wraps around: with 3 items, stepping left from index 0 gives 2.
            if (mSelectedIndex < 0)
                mSelectedIndex = mMedias.Count - 1;
            CoroutineObject.GetInstance().StartCoroutine(SwitchMedia());
        }
    }

    private void OnClose()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the arrows and the close button under whichever view is showing. Passing false keeps
    /// their local position, so they follow that view's rect.
    /// </summary>
    void setParent(Transform parent)
    {
        left.transform.SetParent(parent, false);
        right.transform.SetParent(parent, false);
        close.transform.SetParent(parent, false);
    }

    private IEnumerator SwitchMedia()
    {
        switching = true;
        gameObject.SetActive(true);
        // Any video still playing is reset before the new item is shown, whatever its type.
        video.ResetVideo();
        MediaInfo lMedia = mMedias[mSelectedIndex];
        credits.text = lMedia.credits;
        title.text = lMedia.title;

        UpdateChips();

        // For types other than Video and Image, only the texts and the chips change, and both
        // views keep their previous visibility.
        if(lMedia.type == MediaInfo.MediaType.Video)
        {
            string lPath = lMedia.refURL;
            
            video.gameObject.SetActive(true);
            imageView.gameObject.SetActive(false);
            video.SetVideo(lPath);
            setParent(video.transform);
        }
        else if(lMedia.type == MediaInfo.MediaType.Image)
        {
            video.gameObject.SetActive(false);
            imageView.gameObject.SetActive(true);
            
            // The current size is read first and used as the starting point of the resize
            // animation.
            Vector2 saveSize = imageView.rectTransform.sizeDelta;

            float lWidth = 1600f;
            float lHeight = 900f;
            Texture2D lTexture = lMedia.Texture;

            imageView.rectTransform.sizeDelta = new Vector2(1600, 900);
            
            // Fits the texture inside 1600x900 without upscaling and keeps its aspect ratio. A
            // 2000x2000 texture gives width 1600 and height 1600, which is clamped to 900x900. An
            // 800x400 texture stays 800x400.
            lWidth = Mathf.Min(1600, lTexture.width);
            lHeight = lWidth * lTexture.height / lTexture.width;
            if (lHeight > 900f)
            {
                lHeight = 900f;
                lWidth = lHeight * lTexture.width / lTexture.height;
            }
            float lStartTime = Time.time;
            float lTime = 0f;
            // keeping 0.4 of the transition for each step
            while (lTime < 1f)
            {
                // Normalized time reaches 1 after 0.6 s. Until 0.4 the tint fades from white to
                // black, between 0.4 and 0.6 the new texture is swapped in while the tint is dark,
                // and after 0.6 it fades back to white. At 0.48 s, lTime is 0.8 and the fade-back
                // factor is 0.5.
                lTime = ((Time.time - lStartTime) / 0.6f);
                // Mathf.Lerp and Color.Lerp clamp t to 0..1, so the last frame, where lTime can
                // pass 1, gives no overshoot.
                imageView.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Lerp(saveSize.x, lWidth, lTime));
                imageView.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(saveSize.y, lHeight, lTime));
                if (lTime < 0.4f)
                    imageView.color = Color.Lerp(Color.white, Color.black, lTime * (1f/0.4f));
                else if (lTime > 0.6f)
                    imageView.color = Color.Lerp(Color.black, Color.white, (lTime-0.6f) * (1f/0.4f));
                else
                    imageView.texture = lMedia.Texture;
                yield return null;
            }

            // Frame timing can end the loop before the exact end values are reached, so tint, size
            // and texture are set to their final values here.
            imageView.color = Color.white;
            imageView.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lWidth);
            imageView.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lHeight);
            imageView.texture = lMedia.Texture;
            
            imageView.rectTransform.sizeDelta = new Vector2(lWidth, lHeight);
            setParent(imageView.transform);
        }
        // The flag is cleared only after the image animation or the video setup, which unblocks
        // the arrows, the chips and SetIndex.
        switching = false;
    }
}
