/// <summary>
/// Modes du terrain donnés à IWorldManager.SetMode : 0 actif, 1 désactivé, 2 été, 3 hiver.
/// </summary>
public enum WorldMode
{
    Active = 0,
    Desactive = 1,
    Summer = 2,
    Winter = 3
}
