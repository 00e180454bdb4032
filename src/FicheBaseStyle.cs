/// <summary>
/// Clés de style communes aux fiches : fond, couleurs de disponibilité, fond et flèche du QR code compagnon.
/// </summary>
public class FicheBaseStyle : InfosEnum
{
    /// <summary>
    /// Shared by every fiche, since the constructor binds these keys to Template.All.
    /// </summary>
    public static FicheBaseStyle FicheBackgroundColor = new FicheBaseStyle("FicheBase_backgroundColor", InfosType.Color, "Couleur de fond de la fiche");
    /// <summary>
    /// Availability has three states, open, closed and unknown, each with its own color.
    /// </summary>
    public static FicheBaseStyle availabilityColorOpen = new FicheBaseStyle("FicheBase_availabilityColorOpen", InfosType.Color, "Couleur d'un lieu ouvert");
    public static FicheBaseStyle availabilityColorClose = new FicheBaseStyle("FicheBase_availabilityColorClose", InfosType.Color, "Couleur d'un lieu fermé");
    public static FicheBaseStyle availabilityColorUnknown = new FicheBaseStyle("FicheBase_availabilityColorUnknown", InfosType.Color, "Couleur d'un lieu à la disponibilité inconnue");
    /// <summary>
    /// The QR code decoration is made of two images: a background and an arrow.
    /// </summary>
    public static FicheBaseStyle qr_back = new FicheBaseStyle("FicheBase_qr_back", InfosType.Image, "Fond du QR code compagnon");
    public static FicheBaseStyle qr_arrow = new FicheBaseStyle("FicheBase_qr_arrow", InfosType.Image, "Flèche du QR code compagnon");

    /// <summary>
    /// Calls the four-argument base constructor, without the last argument that the Departemental
    /// and Evlalin key classes pass as null.
    /// </summary>
    public FicheBaseStyle(string name, InfosType type, string desc) : base(name, type, desc, Template.All)
    {
    }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    /// <summary>
    /// FicheBase, matching the "FicheBase_" prefix of the keys.
    /// </summary>
    public override string GetRefClassName()
    {
        return "FicheBase";
    }

    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}
