using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu en liste par pages de cPageSize éléments, pour les longues listes (module "Paging") : Previous et Next changent
/// de page, Page montre "page / nombre de pages" ; sélectionner un élément montre sa page.
/// </summary>
public class PagedListMenu : SimpleListMenu
{
    public const int cPageSize = 20;

    private int mPage;
    private Text mPageText;

    private int PageCount
    {
        get { return System.Math.Max(1, (mItems.Count + cPageSize - 1) / cPageSize); }
    }

    public override void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        base.Init(pDesc, pParent, pStyle);
        mPageText = transform.Find("Page").GetComponent<Text>();
        transform.Find("Previous").GetComponent<Button>().onClick.AddListener(() => ShowPage(mPage - 1));
        transform.Find("Next").GetComponent<Button>().onClick.AddListener(() => ShowPage(mPage + 1));
    }

    public override IEnumerator OnOpen()
    {
        yield return base.OnOpen();
        ShowPage(mPage);
    }

    public override void Select(DataNode pNode)
    {
        int lIndex = mItems.FindIndex(pItem => pItem.CurrentData == pNode);
        if (lIndex >= 0)
        {
            ShowPage(lIndex / cPageSize);
        }
        base.Select(pNode);
    }

    private void ShowPage(int pPage)
    {
        mPage = System.Math.Clamp(pPage, 0, PageCount - 1);
        for (int i = 0; i < mItems.Count; i++)
        {
            mItems[i].RectTr.gameObject.SetActive(i / cPageSize == mPage);
        }
        mPageText.text = (mPage + 1) + " / " + PageCount;
    }
}
