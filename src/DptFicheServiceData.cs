/// <summary>
/// Clés du contenu lues par DptFicheService (les médias sont ceux de FicheServiceBaseData).
/// </summary>
public class DptFicheServiceData : InfosEnum
{
    /// <summary>
    /// Marks these entries as content keys (Data), unlike the Style keys of DptFicheServiceStyle,
    /// which name the same reference class.
    /// </summary>
    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    /// <summary>
    /// Ties every key below to the DptFicheService menu; DptFicheServiceStyle returns the same
    /// name, so both key sets describe one menu.
    /// </summary>
    public override string GetRefClassName()
    {
        return "DptFicheService";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }

    /// <summary>
    /// Every key is bound to the Departemental template, and the last base argument is passed as
    /// null.
    /// </summary>
    public DptFicheServiceData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    /// <summary>
    /// Content keys carry no class prefix, so "address", "type", "description", "phone", "web" and
    /// "languages" are the same strings as the FicheServiceBaseData keys of those names.
    /// </summary>
    public static DptFicheServiceData address = new DptFicheServiceData("address", InfosType.String, "Adresse");
    public static DptFicheServiceData city = new DptFicheServiceData("city", InfosType.String, "Commune");
    public static DptFicheServiceData postal = new DptFicheServiceData("postal", InfosType.String, "Code postal");
    public static DptFicheServiceData TypeCard = new DptFicheServiceData("type", InfosType.String, "Type du lieu, affiché sous le titre");
    public static DptFicheServiceData DescriptionCard = new DptFicheServiceData("description", InfosType.String, "Description du lieu");
    public static DptFicheServiceData phone = new DptFicheServiceData("phone", InfosType.String, "Téléphone");
    /// <summary>
    /// One string holding several sites, one per line; per its description, only the first line
    /// feeds the QR code.
    /// </summary>
    public static DptFicheServiceData web = new DptFicheServiceData("web", InfosType.String, "Sites internet, un par ligne : le QR code mène au premier");
    public static DptFicheServiceData opening = new DptFicheServiceData("opening", InfosType.String, "Horaires d'ouverture");
    public static DptFicheServiceData prices = new DptFicheServiceData("prices", InfosType.String, "Tarifs");
    /// <summary>
    /// The last three keys are string arrays; the others are plain strings.
    /// </summary>
    public static DptFicheServiceData languages = new DptFicheServiceData("languages", InfosType.StringArray, "Langues parlées");
    public static DptFicheServiceData service = new DptFicheServiceData("service", InfosType.StringArray, "Services");
    public static DptFicheServiceData equipment = new DptFicheServiceData("equipment", InfosType.StringArray, "Équipements");
}
