/*
 * Draws a strip of numbered page buttons along the bottom of a scroll view and keeps it in step
 * with the scroll position. SetPages rebuilds the buttons for a page count. From then on, Update
 * calls UpdatePageView each frame, which derives the current page from
 * ScrollRect.normalizedPosition and resizes the buttons. With up to 11 pages all buttons show and
 * grow smoothly towards the scrolled page; with more, only a window of buttons plus two "Dots"
 * separators shows. A button click calls GoToPage, which scrolls over 0.2 s and fires BeforeGoto
 * and AfterGoto around the move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Buttons de pagination du menu.
/// </summary>
public class DptPaging : MonoBehaviour
{
    private Vector2 mButtonsSize = new Vector2(20, 40);
    private Vector2 mButtonsSize_selected = new Vector2(30, 60);

    private int mButtonsZoneHeight = 80;
    public RectTransform View;
    public ScrollRect Scroll;
    private bool isInit = false;
    public Action<int> BeforeGoto;
    public Action AfterGoto;

    private Transform dot1;
    private Transform dot2;


    /// <summary>
    /// Liste des boutons de pagination.
    /// </summary>
    private List<Button> mButtons = new List<Button>();

    /// <summary>
    /// Le nombre de pages total.
    /// </summary>
    private int nbPages;


    /// <summary>
    /// Initialise l'objet avec des parametres.
    /// </summary>
    /// <param name="pView">La vue sur laquelle s'applique la pagination</param>
    /// <param name="pScroll">Le scrollrect sur lequel s'applique la pagination</param>
    /// <param name="pagesCount">Le nombre de pages</param>
    public void SetPages(RectTransform pView, ScrollRect pScroll, int pagesCount, Sprite pChip, Color pChipColor)
    {
        View = pView;
        Scroll = pScroll;
        transform.SetParent(pView);
        RectTransform lrt = (RectTransform)transform;
        lrt.anchorMin = Vector2.zero;
        lrt.anchorMax = new Vector2(1, 0);
        lrt.pivot = new Vector2(.5f, 0);
        lrt.anchoredPosition3D = Vector3.zero;
        lrt.offsetMax = Vector2.zero;
        lrt.offsetMin = Vector2.zero;
        lrt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mButtonsZoneHeight);
        // Set nbPages
        nbPages = pagesCount;

        // Clear lists and container
        List<GameObject> lDestroying = new List<GameObject>();
        // Destroy takes effect only at the end of the frame, so the old buttons and dots stay in
        // the hierarchy until then.
        for (int i = 0; i < transform.childCount; i++)
        {
            lDestroying.Add(transform.GetChild(i).gameObject);
        }
        for (int i = 0; i < lDestroying.Count; i++)
        {
            Destroy(lDestroying[i]);
        }
        lDestroying.Clear();
        mButtons.Clear();

        // Make active & Create buttons
        gameObject.SetActive(true);
        for (int i = 0; i < nbPages; i++)
        {
            GameObject lButton = Instantiate(Resources.Load<GameObject>("Page"));
            lButton.transform.Find("Deco").GetComponent<Image>().sprite = pChip;
            lButton.transform.Find("Deco").GetComponent<Image>().color = pChipColor;
            lButton.GetComponentInChildren<Text>().text = (i + 1).ToString();
            lButton.transform.SetParent(transform);
            Button lbtn = lButton.GetComponent<Button>();
            mButtons.Add(lbtn);
            // GoToPage receives 1-based page numbers.
            int pLocalI = i + 1;
            lbtn.onClick.AddListener(() =>
            {
                GoToPage(pLocalI);
            });

            // With more than 11 pages, buttons start hidden and UpdateDotWhenTooMuchPages decides
            // which ones to show.
            if (nbPages > 11)
            {
                lButton.SetActive(false);
            }
            else
            {
                lButton.SetActive(true);
            }
        }

        // isInit keeps Update from calling UpdatePageView before Scroll and the buttons are set.
        isInit = true;
        if (mButtons.Count > 11)
        {
            // Create first dot
            dot1 = Instantiate(Resources.Load<GameObject>("Dots")).transform;
            dot1.gameObject.SetActive(false);
            dot1.SetParent(transform);

            // Create second dot
            dot2 = Instantiate(Resources.Load<GameObject>("Dots")).transform;
            dot2.gameObject.SetActive(false);
            dot2.SetParent(transform);
        }

        UpdatePageView();
    }

    private void Update()
    {
        if (!isInit) return;

        UpdatePageView();
    }

    /// <summary>
    /// Met à jour l'affichage de l'animation.
    /// </summary>
    private void UpdatePageView()
    {
        // Inverted so the top of the scroll (normalized y = 1) maps to 0, the first page. lPage is
        // zero-based: with 5 pages and y = 0.4, lY is 0.6 and round(2.4) gives 2, the third page.
        float lY = 1f - Scroll.normalizedPosition.y;
        int lPage = Mathf.RoundToInt(lY * (nbPages - 1));

        for (int i = 0; i < mButtons.Count; i++)
        {
            Vector2 lTargetSize = mButtonsSize;
            float lVal = i + 1;
            // lS1 is this button's own position on the 0 to 1 scale, lS2 the next page's and lS3
            // the previous page's. Max keeps the divisor at least 1 when there is a single page.
            float lS1 = ((lVal - 1) / Mathf.Max(nbPages - 1, 1));
            float lS2 = ((lVal - 1 + 1) / Mathf.Max(nbPages - 1, 1));
            float lS3 = ((lVal - 1 - 1) / Mathf.Max(nbPages - 1, 1));
            if (mButtons.Count <= 11)
            {
                // Vector2.Lerp clamps its factor, so a button is at full selected size when lY
                // sits on it and back to normal size one page away. With 5 pages, the second
                // button (lS1 0.25, lS2 0.5) at lY 0.375 gets a ratio of 0.5 and a size of 25x50.
                if (lY > lS1)
                {
                    float lRatio = ((((lY) - (lS2))) / ((lS1) - (lS2)));
                    lTargetSize = Vector2.Lerp(mButtonsSize, mButtonsSize_selected, lRatio);
                }
                else
                {
                    float lRatio = ((((lY) - (lS1))) / ((lS3) - (lS1)));
                    lTargetSize = Vector2.Lerp(mButtonsSize_selected, mButtonsSize, lRatio);
                }
            }
            else
            {
                // Above 11 pages only the rounded current page is enlarged, with no interpolation.
                lTargetSize = (lVal - 1) == lPage ? mButtonsSize_selected : mButtonsSize;
            }

            mButtons[i].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lTargetSize.x);
            mButtons[i].GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lTargetSize.y);
        }

        UpdateDotWhenTooMuchPages();
    }

    private void UpdateDotWhenTooMuchPages()
    {
        if (mButtons.Count <= 11) return;

        float lY = 1f - Scroll.normalizedPosition.y;
        int lPage = Mathf.RoundToInt(lY * (nbPages - 1));

        // Near either end, the first four and the last four buttons show, with one dot at sibling
        // index 5. For example, 20 pages at lPage 2 shows pages 1 to 4 and 17 to 20.
        if (lPage < 3 || lPage > nbPages - 4)
        {
            for (int i = 0; i < mButtons.Count; i++)
            {
                mButtons[i].gameObject.SetActive((i < 4) || (i > nbPages - 5));
            }

            dot1.gameObject.SetActive(true);
            dot2.gameObject.SetActive(false);
            dot1.SetSiblingIndex(5);
            return;
        }

        // Otherwise the first, the last and two pages on each side of the current one stay
        // visible, with the two dots moved to sibling index 2 and third from last. For example, 20
        // pages at lPage 8 shows pages 1, 7 to 11 and 20.
        for (int i = 0; i < mButtons.Count; i++)
        {
            mButtons[i].gameObject.SetActive((i == 0) || (i == nbPages - 1) || ((i >= lPage - 2) && (i <= lPage + 2)));
        }

        dot1.gameObject.SetActive(true);
        dot1.SetSiblingIndex(transform.childCount - 3);

        dot2.gameObject.SetActive(true);
        dot2.SetSiblingIndex(2);
    }

    /// <summary>
    /// Permet de passer à une page en animant le scroll view.
    /// </summary>
    /// <param name="pPage">La page dans laquelle aller.</param>
    public void GoToPage(float pPage, bool goInstant = false)
    {
        // Calls made while a scroll animation runs are dropped, not queued.
        if (isAnimated) return;

        BeforeGoto?.Invoke((int)pPage - 1);

        isAnimated = true;

        // Page 1 targets normalized y 1 and the last page y 0; with 5 pages, page 3 targets 0.5.
        StartCoroutine(GotoAnimation(new Vector2(0, 1f - ((pPage - 1) / Mathf.Max(nbPages - 1, 1))), goInstant));

        UpdatePageView();
    }

    private bool isAnimated = false;

    private IEnumerator GotoAnimation(Vector2 target, bool instant = false)
    {
        yield return null;
        Vector2 start = Scroll.normalizedPosition;

        if (!instant)
        {

            float startTime = Time.time;
            float time = 0;

            // Lerp clamps past t = 1, and the final assignment sets the exact target. isAnimated
            // is cleared only then, just before AfterGoto runs.
            while (time < 1)
            {
                time = (Time.time - startTime) / 0.2f;
                Scroll.normalizedPosition = Vector2.Lerp(start, target, time);
                yield return null;
            }
        }
        Scroll.normalizedPosition = target;
        isAnimated = false;

        AfterGoto?.Invoke();
        yield break;
    }
}
