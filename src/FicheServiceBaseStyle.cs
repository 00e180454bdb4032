/// <summary>
/// Clés de style de la fiche de service : icônes du bloc de contact (InfosServiceBloc), icône de la note, couleur des blocs.
/// </summary>
public class FicheServiceBaseStyle : InfosEnum
{
    /// <summary>
    /// Prefixed "FicheServiceBase_"; the four contact icons match the address, mails, web and phone
    /// content keys.
    /// </summary>
    public static FicheServiceBaseStyle address = new FicheServiceBaseStyle("FicheServiceBase_address", InfosType.Image, "Icône de l'adresse");
    public static FicheServiceBaseStyle mail = new FicheServiceBaseStyle("FicheServiceBase_mail", InfosType.Image, "Icône de l'adresse électronique");
    public static FicheServiceBaseStyle web = new FicheServiceBaseStyle("FicheServiceBase_web", InfosType.Image, "Icône du site internet");
    public static FicheServiceBaseStyle phone = new FicheServiceBaseStyle("FicheServiceBase_phone", InfosType.Image, "Icône du téléphone");
    /// <summary>
    /// A single image for one point of the note, used once per star of the notation value.
    /// </summary>
    public static FicheServiceBaseStyle notation_icon = new FicheServiceBaseStyle("FicheServiceBase_notation_icon", InfosType.Image, "Icône d'un point de la note (étoile)");
    /// <summary>
    /// One background color shared by the contact, language and payment blocks.
    /// </summary>
    public static FicheServiceBaseStyle FicheBlocColor = new FicheServiceBaseStyle("FicheServiceBase_blocColor", InfosType.Color, "Couleur de fond des blocs de contact, langues et paiements");

    /// <summary>
    /// Jalrobex template, while FicheServiceBaseData is bound to Template.All.
    /// </summary>
    public FicheServiceBaseStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Jalrobex)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// Same reference name as FicheServiceBaseData, so both key sets describe one fiche.
    /// </summary>
    public override string GetRefClassName()
    {
        return "FicheServiceBase";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}
