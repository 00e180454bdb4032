namespace ORS
{
    /// <summary>
    /// Mesure des zones accessibles d'openrouteservice : en temps (secondes) ou en distance (mètres).
    /// </summary>
    public enum IsochroneRangeType
    {
        Time,
        Distance
    }
}
