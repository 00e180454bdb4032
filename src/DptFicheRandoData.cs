/// <summary>
/// Clés du contenu lues par DptFicheRando (les médias sont ceux de FicheServiceBaseData).
/// </summary>
public class DptFicheRandoData : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        // Content keys of the hike fiche; its style keys are in DptFicheRandoStyle under the same
        // reference name.
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "DptFicheRando";
    }

    public override MenuType GetMenuType()
    {
        // Main menu type, like the fiche's style keys and unlike the list item keys, which are
        // MenuItem.
        return MenuType.Main;
    }

    public DptFicheRandoData(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    /// <summary>
    /// The member name differs from the key: DescriptionCard reads the "description" key.
    /// </summary>
    public static DptFicheRandoData DescriptionCard = new DptFicheRandoData("description", InfosType.String, "Description de la randonnée");
    /// <summary>
    /// Kept as free text, so no numeric duration is read from this key.
    /// </summary>
    public static DptFicheRandoData DurationStr = new DptFicheRandoData("duration", InfosType.String, "Durée sous forme de texte (2h30, 1 jour...)");
    /// <summary>
    /// Distance and elevation are strings; per their descriptions, an empty value (or 0 for
    /// distance) falls back to the value taken from the track.
    /// </summary>
    public static DptFicheRandoData Distance = new DptFicheRandoData("distance", InfosType.String, "Distance en km ; vide ou 0 : la longueur du tracé");
    public static DptFicheRandoData TripType = new DptFicheRandoData("trip_type", InfosType.String, "Type de parcours : Boucle, Aller-retour, Itinérance");
    public static DptFicheRandoData Elevation = new DptFicheRandoData("elevation", InfosType.String, "Dénivelé en m ; vide : celui du tracé");
    public static DptFicheRandoData PDF = new DptFicheRandoData("pdf", InfosType.String, "Adresse du PDF de la randonnée (QR code)");
    public static DptFicheRandoData GPX = new DptFicheRandoData("gpx", InfosType.String, "Adresse du GPX de la randonnée (QR code)");
    /// <summary>
    /// Typed as String though its description names an object; its fields are read through the
    /// three keys that follow.
    /// </summary>
    public static DptFicheRandoData Difficulty = new DptFicheRandoData("difficulty", InfosType.String, "Difficulté : { title, value, max }");
    public static DptFicheRandoData DifficultyTitle = new DptFicheRandoData("title", InfosType.String, "Intitulé de la difficulté");
    public static DptFicheRandoData DifficultyValue = new DptFicheRandoData("value", InfosType.Integer, "Niveau de difficulté");
    /// <summary>
    /// Integer key; its description gives 4 as the level used when it is absent.
    /// </summary>
    public static DptFicheRandoData DifficultyMaxValue = new DptFicheRandoData("max", InfosType.Integer, "Niveau le plus haut (4 par défaut)");
    /// <summary>
    /// Lowercase member names here, unlike the rest; "city" is the same key name as
    /// DptFicheListItemData.City.
    /// </summary>
    public static DptFicheRandoData city = new DptFicheRandoData("city", InfosType.String, "Commune du départ");
    public static DptFicheRandoData postal = new DptFicheRandoData("postal", InfosType.String, "Code postal du départ");
    public static DptFicheRandoData address = new DptFicheRandoData("address", InfosType.String, "Adresse du départ");
}
