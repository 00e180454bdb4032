using System;
using System.Collections;
using System.Collections.Generic;
using QRCoder;
using SimpleJSON;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Fonctions utilitaires communes : création d'objets depuis les prefabs, vecteurs écrits en texte, listes JSON, tests de types, interface sous le doigt ou à une position, polylignes, QR codes.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Instancie le prefab pPrefab (Resources) et renvoie son premier composant qui implémente pInterface (null sinon).
    /// </summary>
    public static object CreateObjectWithInterface(string pPrefab, Type pInterface, out GameObject pObject)
    {
        pObject = null;
        GameObject lPrefab = Resources.Load<GameObject>(pPrefab);
        if (lPrefab == null)
        {
            Debug.LogWarning("Prefab introuvable : " + pPrefab);
            return null;
        }
        pObject = UnityEngine.Object.Instantiate(lPrefab);
        foreach (Component lComponent in pObject.GetComponents<Component>())
        {
            if (IsAssignableFrom(lComponent.GetType(), pInterface))
            {
                return lComponent;
            }
        }
        Debug.LogWarning("Le prefab " + pPrefab + " n'a pas de composant " + pInterface.Name);
        return null;
    }

    public static T CreateObjectWithInterface<T>(string pPrefab, Type pInterface, out GameObject pObject)
    {
        object lComponent = CreateObjectWithInterface(pPrefab, pInterface, out pObject);
        return lComponent is T lTyped ? lTyped : default(T);
    }

    /// <summary>
    /// Instancie le prefab pPrefab (Resources) et renvoie son composant T (null sinon).
    /// </summary>
    public static T CreateObjectWithComponent<T>(string pPrefab) where T : Component
    {
        return CreateObjectWithInterface<T>(pPrefab, typeof(T), out GameObject lObject);
    }

    /// <summary>
    /// Les valeurs d'un tableau JSON (vide si le noeud est absent).
    /// </summary>
    public static List<string> CreateListFromJSONTable(JSONNode pTable)
    {
        List<string> lValues = new List<string>();
        for (int i = 0; pTable != null && i < pTable.Count; i++)
        {
            lValues.Add(pTable[i].Value);
        }
        return lValues;
    }

    /// <summary>
    /// Ajuste pImage à son cadre pContainer : centrée, elle le couvre entièrement en gardant les proportions de sa texture
    /// (sans texture, elle prend la taille du cadre).
    /// </summary>
    public static void FitRectTr(Graphic pImage, RectTransform pContainer)
    {
        Vector2 lFrame = pContainer.rect.size;
        Vector2 lSize = lFrame;
        Texture lTexture = pImage.mainTexture;
        if (lTexture != null && lTexture.width > 0 && lTexture.height > 0)
        {
            float lScale = Mathf.Max(lFrame.x / lTexture.width, lFrame.y / lTexture.height);
            lSize = new Vector2(lTexture.width * lScale, lTexture.height * lScale);
        }
        RectTransform lRect = pImage.rectTransform;
        lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0.5f, 0.5f);
        lRect.anchoredPosition = Vector2.zero;
        lRect.sizeDelta = lSize;
    }

    /// <summary>
    /// "(x,y,z)" en Vector3 (ex. la position de la mini-carte) ; les nombres manquants valent 0.
    /// </summary>
    public static Vector3 Str2Vec3(string pValue)
    {
        float[] lValues = Style.ParseNumbers(pValue, 3);
        return new Vector3(lValues[0], lValues[1], lValues[2]);
    }

    /// <summary>
    /// "(x,y,z,w)" en Vector4 (ex. le rectangle d'un nom de lieu dans son atlas, en pixels) ; les nombres manquants valent 0.
    /// </summary>
    public static Vector4 Str2Vec4(string pValue)
    {
        float[] lValues = Style.ParseNumbers(pValue, 4);
        return new Vector4(lValues[0], lValues[1], lValues[2], lValues[3]);
    }

    /// <summary>
    /// Vrai si une valeur de type pType peut être vue comme pTarget (héritage, interfaces et variance des interfaces génériques,
    /// par exemple un IMenu&lt;SimpleListMenuStyle, SimpleListMenuData&gt; comme un IMenu&lt;InfosEnum, InfosEnum&gt;).
    /// </summary>
    public static bool IsAssignableFrom(Type pType, Type pTarget)
    {
        return pType != null && pTarget != null && pTarget.IsAssignableFrom(pType);
    }

    /// <summary>
    /// Vrai si le doigt est sur un élément actif de l'interface qui reçoit les touchers. Dans la fenêtre transparente
    /// de la carte (pInMapWindow), l'interface ne compte pas.
    /// </summary>
    public static bool IsPointerOverUIObject(bool pInMapWindow)
    {
        return !pInMapWindow && RaycastUI(new Vector2(Input.mousePosition.x, Input.mousePosition.y)).Count > 0;
    }

    /// <summary>
    /// Vrai si un élément de l'interface (calque "UI") qui reçoit les touchers est à la position pPosition de l'écran.
    /// </summary>
    public static bool PositionIsOverUIObject(Vector2 pPosition)
    {
        return RaycastUI(pPosition).Exists(pResult => pResult.gameObject.layer == LayerMask.NameToLayer("UI"));
    }

    /// <summary>
    /// Les éléments actifs de l'interface qui reçoivent les touchers à la position pPosition de l'écran.
    /// </summary>
    private static List<RaycastResult> RaycastUI(Vector2 pPosition)
    {
        List<RaycastResult> lResults = new List<RaycastResult>();
        EventSystem lEventSystem = EventSystem.current;
        if (lEventSystem != null)
        {
            PointerEventData lEventData = new PointerEventData(lEventSystem);
            lEventData.position = pPosition;
            lEventSystem.RaycastAll(lEventData, lResults);
        }
        return lResults;
    }

    /// <summary>
    /// Points WGS84 (longitude, latitude) d'une polyligne encodée (algorithme de Google, précision 1e-5).
    /// </summary>
    public static List<GPSCoords> DecodePolylinePoints(string pEncoded)
    {
        return Conversion.DecodePolyline(pEncoded);
    }

    /// <summary>
    /// Une durée en secondes, en minutes entamées : "25 min", "1h30", "2h" (itinéraires, zones accessibles).
    /// </summary>
    public static string SecondDurationToString(float pSeconds)
    {
        int lMinutes = Mathf.CeilToInt(pSeconds / 60f);
        return lMinutes < 60 ? lMinutes + " min" : lMinutes / 60 + "h" + (lMinutes % 60 > 0 ? (lMinutes % 60).ToString("00") : "");
    }

    /// <summary>
    /// Le QR code de pText (correction d'erreurs Q, marge comprise), carré de pSize pixels : modules pFront sur fond pBack.
    /// </summary>
    public static Sprite StringToQRCode(string pText, Color pBack, Color pFront, int pSize)
    {
        List<BitArray> lModules;
        using (QRCodeGenerator lGenerator = new QRCodeGenerator())
        using (QRCodeData lData = lGenerator.CreateQrCode(pText, QRCodeGenerator.ECCLevel.Q))
        {
            lModules = lData.ModuleMatrix;
        }
        int lCount = lModules.Count;
        Color[] lPixels = new Color[pSize * pSize];
        for (int lRow = 0; lRow < pSize; lRow++)
        {
            for (int lColumn = 0; lColumn < pSize; lColumn++)
            {
                // Les rangées de la texture partent du bas, celles du QR code du haut.
                lPixels[lRow * pSize + lColumn] = lModules[lCount - 1 - lRow * lCount / pSize][lColumn * lCount / pSize] ? pFront : pBack;
            }
        }
        Texture2D lTexture = new Texture2D(pSize, pSize);
        lTexture.filterMode = FilterMode.Point;
        lTexture.SetPixels(lPixels);
        lTexture.Apply();
        return Sprite.Create(lTexture, new Rect(0, 0, pSize, pSize), new Vector2(0.5f, 0.5f));
    }
}
