using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu en liste : un élément par enfant du noeud, créé avec le gabarit d'élément de l'enfant (behaviour.menu_item ;
/// "NoMenuItem" : pas d'élément) ; un clic sur un élément ouvre son noeud. Les éléments sont créés à l'ouverture, quand la
/// colonne des menus est affichée. Ouvert, il montre sur la carte les objets de ses enfants ; fermé, il cache ceux qui ne
/// sont pas des éléments secondaires de l'affichage.
/// </summary>
public class SimpleListMenu : MonoBehaviour, IMenu<InfosEnum, InfosEnum>
{
    public const string cNoMenuItem = "NoMenuItem";

    protected readonly List<IMenu<InfosEnum, InfosEnum>> mItems = new List<IMenu<InfosEnum, InfosEnum>>();

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup => false;

    public virtual void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent, false);
    }

    /// <summary>
    /// Les noeuds montrés par la liste, dans l'ordre : les enfants du noeud.
    /// </summary>
    protected virtual List<DataNode> GetItemNodes()
    {
        // This returns a copy, so overrides can reorder or filter it without touching
        // CurrentData.Children.
        return new List<DataNode>(CurrentData.Children);
    }

    public virtual IEnumerator OnOpen()
    {
        Transform lItemsPart = transform.Find("Items");
        MenuManager lMenuManager = BaseApplication.GetInstance().MenuMgr;
        foreach (DataNode lChild in GetItemNodes())
        {
            // Children using "NoMenuItem" get no item, but ShowData below still shows their
            // objects.
            if (lChild.Behaviour.MenuItemTemplate == cNoMenuItem)
            {
                continue;
            }
            IMenu<InfosEnum, InfosEnum> lItem = lMenuManager.CreateFirstMenu(lChild, lItemsPart, lChild.Behaviour.MenuItemTemplate, lChild.Behaviour.MainStyle);
            // A child whose item CreateFirstMenu cannot create is left out of mItems.
            if (lItem != null)
            {
                mItems.Add(lItem);
            }
        }
        BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children, null);
        // All items are created before any opens, so this group holds every item's opening.
        UIAnim_Group lOpenItems = new UIAnim_Group(false);
        foreach (IMenu<InfosEnum, InfosEnum> lItem in mItems)
        {
            lOpenItems.AddAnimation(new UIAnim_CallCoroutine(lItem.OnOpen(), false));
        }
        yield return lOpenItems.DoAnimation();
    }

    public virtual IEnumerator OnClose()
    {
        foreach (DataNode lChild in CurrentData.Children)
        {
            // Secondary elements stay on the map after the menu closes.
            if (!BrirelioMenuManager.IsSecondaryElement(lChild))
            {
                BaseApplication.GetInstance().Disp3D.HideData(lChild, false);
            }
        }
        foreach (IMenu<InfosEnum, InfosEnum> lItem in mItems)
        {
            lItem.Deselect(lItem.CurrentData);
        }
        // Destroying the menu also destroys the items created under its "Items" child.
        Destroy(gameObject);
        yield break;
    }

    /// <summary>
    /// Sélectionne l'élément du noeud pNode, désélectionne les autres.
    /// </summary>
    public virtual void Select(DataNode pNode)
    {
        foreach (IMenu<InfosEnum, InfosEnum> lItem in mItems)
        {
            // Items are matched by DataNode reference.
            if (lItem.CurrentData == pNode)
            {
                lItem.Select(pNode);
            }
            else
            {
                lItem.Deselect(lItem.CurrentData);
            }
        }
    }

    public void Deselect(DataNode pNode)
    {
        // Unlike Select, this touches only the matching item; the others keep their state.
        foreach (IMenu<InfosEnum, InfosEnum> lItem in mItems)
        {
            if (lItem.CurrentData == pNode)
            {
                lItem.Deselect(pNode);
            }
        }
    }
}
