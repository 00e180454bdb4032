/// <summary>
/// Liste les différentes styles utilisé par le module world.
/// </summary>
public class WorldModuleStyle : InfosEnum
{
	/// <summary>
	/// Tuile utiliser pour le remplacement hors emprise. Attention si le shader contient le rendu de l'eau, ces tuiles ne seront pas rendu.
	/// </summary>
	public static WorldModuleStyle NoDataTile				= new WorldModuleStyle("WorldModule_noDataTile",			InfosType.Image,	"Tuile utiliser pour le remplacement hors emprise. Attention si le shader contient le rendu de l'eau, ces tuiles ne seront pas rendu.");
	/// <summary>
	/// Texture représentant une teinte générale des arbres en été. La couleur étant modulé par la distance et la couleur des orthos.
	/// </summary>
	public static WorldModuleStyle tree_summer				= new WorldModuleStyle("WorldModule_tree_summer",			InfosType.Image,	"Texture représentant une teinte générale des arbres en été. La couleur étant modulé par la distance et la couleur des orthos.");
	/// <summary>
	/// Texture représentant une teinte générale des arbres en hiver. La couleur étant modulé par la distance et la couleur des orthos.
	/// </summary>
	public static WorldModuleStyle tree_winter			   = new WorldModuleStyle("WorldModule_tree_winter",			InfosType.Image,	"Texture représentant une teinte générale des arbres en hiver. La couleur étant modulé par la distance et la couleur des orthos.");
	/// <summary>
	/// Textures en niveau de gris repésentant les normales de l'eau.
	/// </summary>
	public static WorldModuleStyle water_normales = new WorldModuleStyle("WorldModule_water_normales", 		InfosType.Image,	"Textures en niveau de gris repésentant les normales de l'eau.");

	/// <summary>
	/// Couleur de la mer au delà du littoral.
	/// RGB: Couleur de la mer au delà du littoral.
	/// A: L'alpha peut avoir une influence sur la réfraction de l'eau.
	/// </summary>
	public static WorldModuleStyle water_sea_color			= new WorldModuleStyle("WorldModule_water_sea_color",		InfosType.Color,	"RGB: Couleur de la mer au delà du littoral. A: L'alpha peut avoir une influence sur la réfraction de l'eau.");


	/// <summary>
	/// Every entry applies to all templates. The description repeats the summary text.
	/// </summary>
	public WorldModuleStyle(string name, InfosType type, string description) : base(name, type, description, Template.All, null)
	{
	}

	#region INFOS
	//Override
	public override EnumerationType GetEnumType()
	{
		// Marks these entries as style values, not data values.
		return EnumerationType.Style;
	}

	//Override
	public override string GetRefClassName()
	{
		// The entry names above start with this name plus "_". New entries should follow the same
		// pattern.
		return "WorldModule";
	}

	//Override
	public override MenuType GetMenuType()
	{
		// Lists these styles under module settings.
		return MenuType.Module;
	}
	#endregion
}
