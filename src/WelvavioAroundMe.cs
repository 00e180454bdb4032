using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Binds the style and data keys to WelvavioAroundMe as a main menu.
/// </summary>
public class WelvavioAroundMeStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "WelvavioAroundMe";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public WelvavioAroundMeStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }
}

public class WelvavioAroundMeData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "WelvavioAroundMe";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    public WelvavioAroundMeData(string name, InfosType type, string desc) : base(name, type, desc, Template.Brirelio)
    {
    }
}

/// <summary>
/// Menu "autour de moi" : la liste des enfants du noeud, du plus proche au plus loin de la borne (YouAreHerePOI) ;
/// tant qu'il est ouvert, tous les éléments de la carte comptent comme secondaires (BrirelioMenuManager.IsSecondaryElement).
/// </summary>
public class WelvavioAroundMe : SimpleListMenu, IMenu<WelvavioAroundMeStyle, WelvavioAroundMeData>
{
    /// <summary>
    /// Nodes without a map object sort last. OrderBy is stable, so ties keep the base order.
    /// Without the YouAreHerePOI module, the base order is returned unchanged.
    /// </summary>
    protected override List<DataNode> GetItemNodes()
    {
        List<DataNode> lNodes = base.GetItemNodes();
        YouAreHerePOI lHere;
        if (BaseApplication.GetModule(out lHere))
        {
            Vector3 lPosition = lHere.WorldCoordinates;
            lNodes = lNodes.OrderBy(pNode => pNode.MapObject == null ? float.MaxValue : Vector3.Distance(pNode.MapObject.WorldCoordinates, lPosition)).ToList();
        }
        return lNodes;
    }
}
