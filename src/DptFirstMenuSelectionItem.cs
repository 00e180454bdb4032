/*
 * Declares empty style and data key types for a selection item, and the item component that uses
 * them. Init writes the node name, then colours the Image with the DptMenuStyle main colour when
 * the node id is "departement" or its point lies at the configured coordinate. Every other node
 * gets the secondary colour. The item has no layout or animation of its own, and Init does not
 * parent it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DptFirstMenuSelectionItemStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DptFirstMenuSelectionItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public DptFirstMenuSelectionItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }
}

public class DptFirstMenuSelectionItemData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "DptFirstMenuSelectionItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public DptFirstMenuSelectionItemData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }
}


public class DptFirstMenuSelectionItem : MonoBehaviour, IMenu<DptFirstMenuSelectionItemStyle, DptFirstMenuSelectionItemData>
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();


        CurrentData = pDesc;

        RectTr.Find("Text").GetComponent<Text>().text = pDesc.Name;

        // The id is compared as an exact string. Either condition alone is enough for the main
        // colour, and the early return skips the secondary colour.
        if (pDesc.Id == "departement" || IsLocal())
        {
            RectTr.Find("Image").GetComponent<Image>().color = pStyle.GetColor(DptMenuStyle.mainColor);
            
            return;
        }

        RectTr.Find("Image").GetComponent<Image>().color = pStyle.GetColor(DptMenuStyle.secondaryColor);

    }

    /// <summary>
    /// Only a Point map object can match; anything else returns false. Unity's Vector2 equality
    /// allows a tiny tolerance, so near-identical coordinates still count as local.
    /// </summary>
    bool IsLocal()
    {
        if (CurrentData.MapObject is Point)
        {
            return (CurrentData.MapObject as Point).GPSCoord.ToVector2() == Config.Other.TabCoord.ToVector2();
        }
        return false;
    }
    public IEnumerator OnOpen()
    {
        yield break;
    }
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
}
