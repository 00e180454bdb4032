using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Conversions géographiques : WGS84 (degrés) et Lambert-93 (EPSG:2154, projection conique conforme de Lambert
/// de l'IGN sur l'ellipsoïde GRS80, mètres), polylignes encodées (format Google) et liens "geo:" des QR codes.
/// RGF93 et WGS84 sont confondus (écart inférieur au mètre) : pas de changement de datum.
/// </summary>
public static class Conversion
{
    // Constantes de définition du Lambert-93 (IGN).
    private const double cSemiMajorAxis = 6378137.0;
    private const double cInverseFlattening = 298.257222101;
    private const double cLongitude0 = 3.0;
    private const double cLatitude0 = 46.5;
    private const double cLatitude1 = 44.0;
    private const double cLatitude2 = 49.0;
    private const double cFalseEasting = 700000.0;
    private const double cFalseNorthing = 6600000.0;
    private const double cLatitudeTolerance = 1e-11;

    // Précision des polylignes encodées : 5 décimales.
    private const double cPolylineFactor = 1e5;

    // Constantes de la projection, calculées depuis la définition (IGN, notes techniques NT/G 71).
    private static readonly double mE;
    private static readonly double mN;
    private static readonly double mC;
    private static readonly double mXs;
    private static readonly double mYs;

    static Conversion()
    {
        double lFlattening = 1.0 / cInverseFlattening;
        mE = Math.Sqrt(lFlattening * (2.0 - lFlattening));

        double lPhi1 = DegToRad(cLatitude1);
        double lPhi2 = DegToRad(cLatitude2);
        double lN1 = NormalRadius(lPhi1) * Math.Cos(lPhi1);
        double lN2 = NormalRadius(lPhi2) * Math.Cos(lPhi2);
        double lL1 = IsometricLatitude(lPhi1);
        double lL2 = IsometricLatitude(lPhi2);

        mN = Math.Log(lN2 / lN1) / (lL1 - lL2);
        mC = lN1 / mN * Math.Exp(mN * lL1);
        mXs = cFalseEasting;
        mYs = cFalseNorthing + mC * Math.Exp(-mN * IsometricLatitude(DegToRad(cLatitude0)));
    }

    /// <summary>
    /// Longitude/latitude WGS84 en degrés vers X/Y Lambert-93 en mètres (dans longitude/latitude). L'altitude est conservée.
    /// </summary>
    public static GPSCoords WGS84ToLambert93(GPSCoords pWgs)
    {
        double lR = mC * Math.Exp(-mN * IsometricLatitude(DegToRad(pWgs.latitude)));
        double lGamma = mN * DegToRad(pWgs.longitude - cLongitude0);
        double lX = mXs + lR * Math.Sin(lGamma);
        double lY = mYs - lR * Math.Cos(lGamma);
        return new GPSCoords((float)lX, pWgs.altitude, (float)lY);
    }

    /// <summary>
    /// X/Y Lambert-93 en mètres (dans longitude/latitude) vers longitude/latitude WGS84 en degrés. L'altitude est conservée.
    /// </summary>
    public static GPSCoords Lambert93ToWGS84(GPSCoords pLambert)
    {
        double lDx = pLambert.longitude - mXs;
        double lDy = pLambert.latitude - mYs;
        double lR = Math.Sqrt(lDx * lDx + lDy * lDy);
        double lGamma = Math.Atan2(lDx, -lDy);
        double lLongitude = cLongitude0 + RadToDeg(lGamma / mN);
        double lIsometric = -Math.Log(lR / mC) / mN;
        double lLatitude = RadToDeg(LatitudeFromIsometric(lIsometric));
        return new GPSCoords((float)lLongitude, pLambert.altitude, (float)lLatitude);
    }

    /// <summary>
    /// Lien "geo:latitude,longitude" (WGS84) vers le noeud, pour un QR code : son point, le départ de son tracé ou le centre
    /// de sa zone.
    /// </summary>
    public static string GetGeoQRCode(DataNode pNode)
    {
        GPSCoords lLambert;
        if (pNode.MapObject is Point lPoint)
        {
            lLambert = lPoint.GPSCoord;
        }
        else
        {
            ORS.ORSClient.GetPosition(pNode, out Vector3 lPosition);
            lLambert = BaseApplication.GetInstance().CoordSystem.WorldToGPS(lPosition);
        }
        GPSCoords lGps = Lambert93ToWGS84(lLambert);
        return "geo:" + lGps.latitude.ToString(CultureInfo.InvariantCulture) + "," + lGps.longitude.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Décode une polyligne encodée (format Google, 5 décimales, latitude puis longitude) en points WGS84.
    /// </summary>
    public static List<GPSCoords> DecodePolyline(string pEncoded)
    {
        List<GPSCoords> lPoints = new List<GPSCoords>();
        if (string.IsNullOrEmpty(pEncoded))
        {
            return lPoints;
        }

        int lIndex = 0;
        int lLatitude = 0;
        int lLongitude = 0;
        while (lIndex < pEncoded.Length)
        {
            lLatitude += DecodePolylineValue(pEncoded, ref lIndex);
            if (lIndex >= pEncoded.Length)
            {
                Debug.LogWarning("Polyligne tronquée : " + pEncoded);
                break;
            }
            lLongitude += DecodePolylineValue(pEncoded, ref lIndex);
            lPoints.Add(new GPSCoords((float)(lLongitude / cPolylineFactor), (float)(lLatitude / cPolylineFactor)));
        }
        return lPoints;
    }

    private static int DecodePolylineValue(string pEncoded, ref int pIndex)
    {
        int lResult = 0;
        int lShift = 0;
        int lChunk;
        do
        {
            lChunk = pEncoded[pIndex++] - 63;
            lResult |= (lChunk & 0x1f) << lShift;
            lShift += 5;
        }
        while (lChunk >= 0x20 && pIndex < pEncoded.Length);

        return (lResult & 1) != 0 ? ~(lResult >> 1) : (lResult >> 1);
    }

    private static double IsometricLatitude(double pPhi)
    {
        double lESin = mE * Math.Sin(pPhi);
        return Math.Log(Math.Tan(Math.PI / 4.0 + pPhi / 2.0) * Math.Pow((1.0 - lESin) / (1.0 + lESin), mE / 2.0));
    }

    private static double LatitudeFromIsometric(double pIsometric)
    {
        double lExp = Math.Exp(pIsometric);
        double lPhi = 2.0 * Math.Atan(lExp) - Math.PI / 2.0;
        for (int i = 0; i < 100; ++i)
        {
            double lESin = mE * Math.Sin(lPhi);
            double lNext = 2.0 * Math.Atan(Math.Pow((1.0 + lESin) / (1.0 - lESin), mE / 2.0) * lExp) - Math.PI / 2.0;
            if (Math.Abs(lNext - lPhi) < cLatitudeTolerance)
            {
                return lNext;
            }
            lPhi = lNext;
        }
        return lPhi;
    }

    private static double NormalRadius(double pPhi)
    {
        double lESin = mE * Math.Sin(pPhi);
        return cSemiMajorAxis / Math.Sqrt(1.0 - lESin * lESin);
    }

    private static double DegToRad(double pDegrees)
    {
        return pDegrees * Math.PI / 180.0;
    }

    private static double RadToDeg(double pRadians)
    {
        return pRadians * 180.0 / Math.PI;
    }
}
