/// <summary>
/// Terrain des menus de neige (IWorldManager.SetMode) : l'hiver dans ces menus, l'été ailleurs (voir WorldMode).
/// </summary>
public enum SnowTransition
{
    Default = WorldMode.Summer,
    Snow = WorldMode.Winter
}
