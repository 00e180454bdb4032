namespace ORS
{
    /// <summary>
    /// Profils de déplacement d'openrouteservice (foot-walking, cycling-regular, driving-car).
    /// </summary>
    public enum TransportProfile
    {
        FootWalking,
        CyclingRegular,
        DrivingCar
    }
}
