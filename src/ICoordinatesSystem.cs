using UnityEngine;

/// <summary>
/// Passage entre les coordonnées Lambert-93 (longitude = X, latitude = Y, en mètres) et le monde 3D :
/// monde = (X + Offset.x, altitude, Y + Offset.y) * Scale.
/// </summary>
public interface ICoordinatesSystem
{
    float Scale { get; }
    Vector2 Offset { get; }

    Vector3 GPSToWorld(GPSCoords pCoords);
    Vector3[] GPSToWorld(GPSCoords[] pCoords);
    GPSCoords WorldToGPS(Vector3 pWorldPosition);
    GPSCoords[] WorldToGPS(Vector3[] pWorldPositions);
}
