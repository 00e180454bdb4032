/*
 * Style keys for DptMenuListItem tiles in the departmental template: a background colour, a
 * background image and an icon. Each key carries its name, value type and description.
 * DptMenuListItem.Init reads all three.
 */
using UnityEngine;
using UnityEngine.UI;

public class DptMenuListItemStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DptMenuListItem";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.MenuItem;
    }

    public DptMenuListItemStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    /// <summary>
    /// The key names are the strings Style looks up, so renaming one detaches any value already
    /// stored under it.
    /// </summary>
    public static DptMenuListItemStyle bgColor = new DptMenuListItemStyle("DptMenuListItem_backColor", InfosType.Color, "Couleur de fond de tuile");
    public static DptMenuListItemStyle bgImage = new DptMenuListItemStyle("DptMenuListItem_backImage", InfosType.Image, "Image de fond en supperposition de la couleur de fond, elle sera retailler pour remplir complétement le bloc en conservant le ratio");
    public static DptMenuListItemStyle icon = new DptMenuListItemStyle("DptMenuListItem_icon", InfosType.Image, "(85x85) Icone affichée dans la tuile");
}
