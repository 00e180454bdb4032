/// <summary>
/// Clés de style de la fiche d'un domaine skiable : aucune de plus que celles des fiches (FicheBaseStyle).
/// </summary>
public class FicheDomaineStyle : InfosEnum
{
    public FicheDomaineStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "FicheDomaine";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}
