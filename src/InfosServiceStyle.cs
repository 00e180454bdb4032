/// <summary>
/// Lists the service information style entries: a Style enumeration for the class "InfosService" in
/// the Other menu, for the Jalrobex template. Each of the six image entries is a language flag
/// whose name, "langue_" plus the lowercase name without accents, is the file name that
/// InfosServiceBloc.SetLanguages builds. The flag image must therefore be a png with exactly that
/// name.
/// </summary>
public class InfosServiceStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "InfosService";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Other;
    }

    public InfosServiceStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex, null) {}
    public static InfosServiceStyle Allemand = new InfosServiceStyle("langue_allemand", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Anglais = new InfosServiceStyle("langue_anglais", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Espagnol = new InfosServiceStyle("langue_espagnol", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Francais = new InfosServiceStyle("langue_francais", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Italien = new InfosServiceStyle("langue_italien", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
    public static InfosServiceStyle Neerlandais = new InfosServiceStyle("langue_neerlandais", InfosType.Image, "Image du drapeau dans les fiches service (doit être un png et son nom doit être celui du champ !)");
}
