using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Liste du gabarit Departemental : les éléments des enfants du noeud (behaviour.menu_item, comme SimpleListMenu), rangés
/// en lignes dans la largeur du panneau sur une vue qui défile par pages (DptPaging : une page par hauteur de vue).
/// Panneau large : fiches (DptFicheListItem) en tuiles de 215x210, autres éléments en 420x240 ; panneau étroit : une
/// colonne d'éléments de 266x134. Fermée, elle garde sa position de défilement pour son adresse tant que la navigation
/// reste sur ce chemin (ClearSavePosition), et la reprend à sa réouverture.
/// </summary>
public class DptFicheList : SimpleListMenu, IResizable
{
    private const float cSpacing = 10f;

    private static readonly Dictionary<string, Vector2> mSavedPositions = new Dictionary<string, Vector2>();

    private Style mStyle;

    /// <summary>
    /// Oublie les positions gardées des listes qui ne sont ni la page pUrl ni l'une de ses pages parentes.
    /// </summary>
    public static void ClearSavePosition(string pUrl)
    {
        List<string> lToRemove = new List<string>();
        foreach (string lUrl in mSavedPositions.Keys)
        {
            if (lUrl != pUrl && !pUrl.StartsWith(lUrl + "/"))
            {
                lToRemove.Add(lUrl);
            }
        }
        foreach (string lUrl in lToRemove)
        {
            mSavedPositions.Remove(lUrl);
        }
    }

    public override void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        base.Init(pDesc, pParent, pStyle);
        mStyle = pStyle;
        RectTr.anchorMin = Vector2.zero;
        RectTr.anchorMax = Vector2.one;
        RectTr.offsetMin = RectTr.offsetMax = Vector2.zero;
    }

    public override IEnumerator OnOpen()
    {
        yield return base.OnOpen();
        // La zone des menus prend sa taille pendant la mise en page du menu : les pages se comptent ensuite.
        while (CoroutineObject.GetParallelCoroutine("DptMenu") != 0)
        {
            yield return null;
        }
        DepartementalMenuManager lManager = (DepartementalMenuManager)BaseApplication.GetInstance().MenuMgr;
        yield return Resize(new Vector2(lManager.IsFullSize ? 1000 : 308, 1080) * DepartementalMenuManager.ScreenScale, 0f);
        Vector2 lPosition;
        if (mSavedPositions.TryGetValue(CurrentData.Url, out lPosition))
        {
            GetComponent<ScrollRect>().normalizedPosition = lPosition;
        }
    }

    public override IEnumerator OnClose()
    {
        mSavedPositions[CurrentData.Url] = GetComponent<ScrollRect>().normalizedPosition;
        yield return base.OnClose();
    }

    /// <summary>
    /// Range les éléments pour un panneau de largeur pTargetSize.x, puis compte les pages.
    /// </summary>
    public IEnumerator Resize(Vector2 pTargetSize, float pAnimDuration)
    {
        float lScale = DepartementalMenuManager.ScreenScale;
        bool lWide = pTargetSize.x == 1000 * lScale;
        Vector2 lPlace = Vector2.zero;
        float lRowHeight = 0f;
        UIAnim_Group lResizeItems = new UIAnim_Group(false);
        foreach (IMenu<InfosEnum, InfosEnum> lItem in mItems)
        {
            Vector2 lSize = new Vector2(266, 134) * lScale;
            if (lWide)
            {
                lSize = (lItem is DptFicheListItem ? new Vector2(215, 210) : new Vector2(420, 240)) * lScale;
            }
            if (lPlace.x > 0 && lPlace.x + lSize.x > pTargetSize.x)
            {
                lPlace = new Vector2(0, lPlace.y + lRowHeight + cSpacing);
                lRowHeight = 0f;
            }
            RectTransform lRect = lItem.RectTr;
            lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0, 1);
            lRect.anchoredPosition = new Vector2(lPlace.x, -lPlace.y);
            lRect.sizeDelta = lSize;
            if (lItem is IResizable)
            {
                lResizeItems.AddAnimation(new UIAnim_CallCoroutine((lItem as IResizable).Resize(lSize, pAnimDuration), false));
            }
            lPlace.x += lSize.x + cSpacing;
            lRowHeight = Mathf.Max(lRowHeight, lSize.y);
        }

        RectTransform lContent = (RectTransform)transform.Find("Items");
        lContent.anchorMin = lContent.anchorMax = lContent.pivot = new Vector2(0, 1);
        lContent.sizeDelta = new Vector2(pTargetSize.x, lPlace.y + lRowHeight);
        lContent.anchoredPosition = Vector2.zero;

        DptPaging lPaging = transform.Find("Paging").GetComponent<DptPaging>();
        int lPages = Mathf.CeilToInt(lContent.rect.height / RectTr.rect.height);
        if (lPages > 1)
        {
            lPaging.SetPages(RectTr, GetComponent<ScrollRect>(), lPages, null, mStyle.GetColor(DptMenuStyle.mainColor));
        }
        else
        {
            lPaging.gameObject.SetActive(false);
        }
        yield return lResizeItems.DoAnimation();
    }
}
