using UnityEngine;

/// <summary>
/// Coordonnées géographiques : longitude/latitude WGS84 en degrés, ou X/Y Lambert-93 en mètres
/// (longitude = X, latitude = Y), et l'altitude.
/// </summary>
public struct GPSCoords
{
    public float longitude;
    public float latitude;
    public float altitude;

    public GPSCoords(float pLongitude, float pLatitude)
    {
        longitude = pLongitude;
        latitude = pLatitude;
        altitude = 0f;
    }

    public GPSCoords(float pX, float pAltitude, float pY)
    {
        longitude = pX;
        latitude = pY;
        altitude = pAltitude;
    }

    public float x
    {
        get { return longitude; }
    }

    public float y
    {
        get { return latitude; }
    }

    public Vector2 ToVector2()
    {
        return new Vector2(longitude, latitude);
    }

    /// <summary>
    /// (x, y) d'un Vector2 vers (longitude, latitude).
    /// </summary>
    public static implicit operator GPSCoords(Vector2 pVector)
    {
        return new GPSCoords(pVector.x, pVector.y);
    }
}
