/// <summary>
/// Ce que fait la caméra : libre (l'utilisateur la déplace), en déplacement animé, ou alignée sur un tracé.
/// </summary>
public enum CamMode
{
    Basic,
    GoTo,
    AlignWithTrack
}
