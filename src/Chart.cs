using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Profil altimétrique d'une randonnée dans le rectangle de son objet : la distance parcourue en abscisse, l'altitude en
/// ordonnée, de la plus basse (bas du rectangle, texte "MinAltitude") à la plus haute (haut, texte "MaxAltitude").
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class Chart : MonoBehaviour
{
    private List<Vector2> mProfile = new List<Vector2>();
    private float mMinAltitude;
    private float mMaxAltitude;

    /// <summary>
    /// Montre le profil (distance en km, altitude en m, voir TrackUtils.track), aux couleurs de la simulation du style.
    /// </summary>
    public void SetProfile(Style pStyle, List<Vector2> pProfile)
    {
        mProfile = pProfile;
        mMinAltitude = float.MaxValue;
        mMaxAltitude = float.MinValue;
        foreach (Vector2 lPoint in pProfile)
        {
            mMinAltitude = Mathf.Min(mMinAltitude, lPoint.y);
            mMaxAltitude = Mathf.Max(mMaxAltitude, lPoint.y);
        }
        SetLabel("MaxAltitude", mMaxAltitude, pStyle);
        SetLabel("MinAltitude", mMinAltitude, pStyle);
    }

    private void SetLabel(string pName, float pAltitude, Style pStyle)
    {
        Text lText = transform.Find(pName).GetComponent<Text>();
        lText.text = Mathf.RoundToInt(pAltitude).ToString(CultureInfo.InvariantCulture) + " m";
        lText.color = pStyle.GetColor(DptFicheRandoStyle.simu_color2);
    }

    /// <summary>
    /// Point de la courbe à la part pFrac (0 à 1) de la distance totale, par rapport au centre du graphique ;
    /// Vector2.zero sans profil.
    /// </summary>
    public Vector2 GetPointPositionOnCurve(float pFrac)
    {
        if (mProfile.Count < 2)
        {
            return Vector2.zero;
        }
        float lDistance = Mathf.Clamp01(pFrac) * mProfile[mProfile.Count - 1].x;
        int i = 1;
        while (i < mProfile.Count - 1 && mProfile[i].x < lDistance)
        {
            ++i;
        }
        float lSegment = mProfile[i].x - mProfile[i - 1].x;
        Vector2 lPoint = Vector2.Lerp(mProfile[i - 1], mProfile[i], lSegment > 0f ? (lDistance - mProfile[i - 1].x) / lSegment : 1f);

        Rect lRect = ((RectTransform)transform).rect;
        float lHeight = mMaxAltitude > mMinAltitude ? (lPoint.y - mMinAltitude) / (mMaxAltitude - mMinAltitude) : 0.5f;
        return new Vector2(lRect.width * (lPoint.x / mProfile[mProfile.Count - 1].x - 0.5f), lRect.height * (lHeight - 0.5f));
    }
}
