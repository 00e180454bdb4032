/// <summary>
/// Clés d'un style de label : les labels d'une fiche de service (content.labels) sont des noms de styles qui portent ces clés.
/// </summary>
public class LabelStyle : InfosEnum
{
    public static LabelStyle Text = new LabelStyle("Label_text", InfosType.String, "Nom du label");
    public static LabelStyle Icon = new LabelStyle("Label_icon", InfosType.Image, "Icône du label");

    public LabelStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "Label";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }
}
