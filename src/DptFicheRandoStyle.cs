/// <summary>
/// Clés du style lues par DptFicheRando : couleurs et icônes de la fiche, de la difficulté, des boutons de téléchargement
/// et de la simulation (profil altimétrique).
/// </summary>
public class DptFicheRandoStyle : InfosEnum
{
    public override EnumerationType GetEnumType()
    {
        // Style keys of the hike fiche, matching DptFicheRandoData by the reference name
        // "DptFicheRando".
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "DptFicheRando";
    }

    public override MenuType GetMenuType()
    {
        // Main menu type, the same as the fiche's data keys.
        return MenuType.Main;
    }

    /// <summary>
    /// The template and the null last argument match every other key class of these fiches.
    /// </summary>
    public DptFicheRandoStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.Departemental, null)
    {
    }

    /// <summary>
    /// Three colors split the fiche: mainColor for tabs, separators and buttons, secondColor only
    /// for the separator under the title, and iconColor for icons.
    /// </summary>
    public static DptFicheRandoStyle mainColor = new DptFicheRandoStyle("DptFicheRando_mainColor", InfosType.Color, "Couleur principale : onglets, séparateurs, boutons");
    public static DptFicheRandoStyle secondColor = new DptFicheRandoStyle("DptFicheRando_secondColor", InfosType.Color, "Couleur du séparateur sous le titre");
    public static DptFicheRandoStyle iconColor = new DptFicheRandoStyle("DptFicheRando_iconColor", InfosType.Color, "Couleur des icônes");
    /// <summary>
    /// Duration, Distance and Denivelation are image keys for the info icons; Distance shares its
    /// member name with DptFicheRandoData.Distance, which is a content key.
    /// </summary>
    public static DptFicheRandoStyle Duration = new DptFicheRandoStyle("DptFicheRando_Duration", InfosType.Image, "Icône de la durée");
    public static DptFicheRandoStyle Distance = new DptFicheRandoStyle("DptFicheRando_Distance", InfosType.Image, "Icône de la distance");
    public static DptFicheRandoStyle Denivelation = new DptFicheRandoStyle("DptFicheRando_Denivelation", InfosType.Image, "Icône du dénivelé");
    /// <summary>
    /// Difficulty is drawn with two images, one for reached levels and one for the levels above
    /// them, up to the highest.
    /// </summary>
    public static DptFicheRandoStyle Notation = new DptFicheRandoStyle("DptFicheRando_Notation", InfosType.Image, "Point de difficulté atteint");
    public static DptFicheRandoStyle Notation_off = new DptFicheRandoStyle("DptFicheRando_Notation_off", InfosType.Image, "Point de difficulté non atteint");
    /// <summary>
    /// The PDF and GPX buttons share one background key and differ only by their icon.
    /// </summary>
    public static DptFicheRandoStyle pdfBgButton = new DptFicheRandoStyle("DptFicheRando_pdfBgButton", InfosType.Image, "Fond des boutons PDF et GPX");
    public static DptFicheRandoStyle pdfIcon = new DptFicheRandoStyle("DptFicheRando_pdfIcon", InfosType.Image, "Icône du bouton PDF");
    public static DptFicheRandoStyle gpxIcon = new DptFicheRandoStyle("DptFicheRando_gpxIcon", InfosType.Image, "Icône du bouton GPX");
    /// <summary>
    /// The simu_ keys style the simulation bar; its three colors are for the buttons and pointer,
    /// the elevation profile, and the bar background.
    /// </summary>
    public static DptFicheRandoStyle simu_color1 = new DptFicheRandoStyle("DptFicheRando_simu_color1", InfosType.Color, "Couleur des boutons de la simulation et du pointeur");
    public static DptFicheRandoStyle simu_color2 = new DptFicheRandoStyle("DptFicheRando_simu_color2", InfosType.Color, "Couleur du profil altimétrique");
    public static DptFicheRandoStyle simu_color3 = new DptFicheRandoStyle("DptFicheRando_simu_color3", InfosType.Color, "Couleur de fond de la barre de la simulation");
    public static DptFicheRandoStyle simu_decoIcon = new DptFicheRandoStyle("DptFicheRando_simu_decoIcon", InfosType.Image, "Décor du bouton de lecture");
    /// <summary>
    /// One icon serves both play and speed, per its description, while pause and stop each have
    /// their own key.
    /// </summary>
    public static DptFicheRandoStyle simu_playIcon = new DptFicheRandoStyle("DptFicheRando_simu_playIcon", InfosType.Image, "Icône de lecture et de vitesse");
    public static DptFicheRandoStyle simu_pauseIcon = new DptFicheRandoStyle("DptFicheRando_simu_pauseIcon", InfosType.Image, "Icône de pause");
    public static DptFicheRandoStyle simu_stopIcon = new DptFicheRandoStyle("DptFicheRando_simu_stopIcon", InfosType.Image, "Icône d'arrêt");
    /// <summary>
    /// Image of the walker pointer placed on the elevation profile.
    /// </summary>
    public static DptFicheRandoStyle simu_graphPointer = new DptFicheRandoStyle("DptFicheRando_simu_graphPointer", InfosType.Image, "Pointeur du marcheur sur le profil");
}
