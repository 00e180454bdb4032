/// <summary>
/// Progression d'une animation d'interface dans le temps : Lerp avance d'un pas égal à chaque image.
/// </summary>
public enum InterpolationType
{
    Lerp
}
