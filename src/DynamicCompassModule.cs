using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boussole en bandeau du gabarit Departemental : sur le Canvas principal, à la place displayRect (en pixels, x et y depuis
/// le coin haut gauche de l'écran), elle montre le point cardinal vers lequel regarde la caméra. Au départ elle occupe le
/// haut de l'écran à droite du panneau large ; le menu la déplace avec la largeur du panneau (SetGeometry).
/// </summary>
public class DynamicCompassModule : MonoBehaviour, IModule
{
    private static readonly string[] cCardinalPoints = { "N", "NE", "E", "SE", "S", "SO", "O", "NO" };

    private Text mHeading;

    public Rect displayRect { get; private set; }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        RectTransform lStrip = gameObject.AddComponent<RectTransform>();
        lStrip.SetParent(BaseApplication.GetInstance().MainCanvas.transform, false);
        lStrip.anchorMin = lStrip.anchorMax = lStrip.pivot = new Vector2(0, 1);
        mHeading = new GameObject("Heading").AddComponent<Text>();
        mHeading.rectTransform.SetParent(lStrip, false);
        SetGeometry(new Rect(1000, 0, Screen.width - 1000, 75));
        yield break;
    }

    public void SetGeometry(Rect pRect)
    {
        displayRect = pRect;
        RectTransform lStrip = (RectTransform)transform;
        lStrip.anchoredPosition = new Vector2(pRect.x, -pRect.y);
        lStrip.sizeDelta = pRect.size;
    }

    public void UpdateModule()
    {
        Vector3 lForward = BaseApplication.GetInstance().CameraMgr.transform.forward;
        float lHeading = Mathf.Atan2(lForward.x, lForward.z) * Mathf.Rad2Deg;
        mHeading.text = cCardinalPoints[Mathf.RoundToInt((lHeading + 360f) / 45f) % cCardinalPoints.Length];
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return false;
    }

    public void UpdateLanguage()
    {
        // Les points cardinaux ne sont pas traduits.
    }
}
