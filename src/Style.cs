using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Style nommé : valeurs brutes par clé (InfosEnum.Value), lues dans les fichiers de styles du projet,
/// tableaux JSON d'objets { "ref": nom du style, clé: valeur }. Une clé absente est lue dans le style "default".
/// </summary>
public class Style
{
    public const string cDefaultStyle = "default";
    public const string cStylesFolder = "project_styles";

    private const string cRefKey = "ref";
    private const string cFontKey = "font";
    private const string cFontSizeKey = "fontSize";
    private const string cColorKey = "color";

    private static readonly Dictionary<string, Style> mStyles = new Dictionary<string, Style>();

    private readonly Dictionary<string, string> mValues = new Dictionary<string, string>();

    public string Name { get; private set; }

    private Style(string pName)
    {
        Name = pName;
    }

    /// <summary>
    /// Charge tous les fichiers de styles de StreamingAssets/project_styles.
    /// </summary>
    public static void LoadStyles()
    {
        mStyles.Clear();
        string lFolder = Path.Combine(Application.streamingAssetsPath, cStylesFolder);
        if (Directory.Exists(lFolder))
        {
            string[] lFiles = Directory.GetFiles(lFolder, "*.json");
            System.Array.Sort(lFiles);
            foreach (string lFile in lFiles)
            {
                LoadStyleFromModule(lFile);
            }
        }
    }

    public static void LoadStyleFromModule(string pJsonFilePath)
    {
        JSONNode lStyles = JSON.Parse(File.ReadAllText(pJsonFilePath));
        for (int i = 0; i < lStyles.Count; ++i)
        {
            string lName = lStyles[i][cRefKey];
            if (string.IsNullOrEmpty(lName))
            {
                continue;
            }
            Style lStyle = Find(lName);
            if (lStyle == null)
            {
                lStyle = new Style(lName);
                mStyles.Add(lName, lStyle);
            }
            foreach (KeyValuePair<string, JSONNode> lEntry in lStyles[i])
            {
                if (lEntry.Key != cRefKey)
                {
                    lStyle.mValues[lEntry.Key] = lEntry.Value.Value;
                }
            }
        }
    }

    /// <summary>
    /// Le style de ce nom, ou null s'il n'existe pas.
    /// </summary>
    public static Style Find(string pName)
    {
        Style lStyle;
        return pName != null && mStyles.TryGetValue(pName, out lStyle) ? lStyle : null;
    }

    /// <summary>
    /// Le style de ce nom, ou le style par défaut.
    /// </summary>
    public static Style GetStyle(string pName)
    {
        Style lStyle = Find(pName);
        if (lStyle == null)
        {
            lStyle = Find(cDefaultStyle);
        }
        if (lStyle == null)
        {
            lStyle = new Style(cDefaultStyle);
            mStyles.Add(cDefaultStyle, lStyle);
        }
        return lStyle;
    }

    public static List<Style> GetAllStyles()
    {
        return new List<Style>(mStyles.Values);
    }

    public List<string> GetAllValues()
    {
        return new List<string>(mValues.Values);
    }

    /// <summary>
    /// Valeur brute de la clé, ou celle du style par défaut, ou null.
    /// </summary>
    public string GetRaw(string pKey)
    {
        string lValue;
        if (mValues.TryGetValue(pKey, out lValue))
        {
            return lValue;
        }
        Style lDefault = Find(cDefaultStyle);
        if (lDefault != null && lDefault != this)
        {
            return lDefault.GetRaw(pKey);
        }
        return null;
    }

    public bool InfoExistAndNotNullOrEmpty(InfosEnum pKey)
    {
        return !string.IsNullOrEmpty(GetRaw(pKey.Value));
    }

    public string GetString(InfosEnum pKey)
    {
        return GetRaw(pKey.Value);
    }

    /// <summary>
    /// Valeur de la clé suffixée par la langue courante ("clé_en"), sinon celle de la clé.
    /// </summary>
    public string GetString_LanguageDependant(InfosEnum pKey)
    {
        string lValue = GetRaw(pKey.Value + "_" + LanguageManager.CurrentLanguage);
        return lValue ?? GetRaw(pKey.Value);
    }

    public int GetInteger(InfosEnum pKey)
    {
        int lValue;
        int.TryParse(GetRaw(pKey.Value), NumberStyles.Integer, CultureInfo.InvariantCulture, out lValue);
        return lValue;
    }

    /// <summary>
    /// "(r,g,b[,a])" en 0-255 ; blanc si la clé est absente.
    /// </summary>
    public Color GetColor(InfosEnum pKey)
    {
        return ParseColor(GetRaw(pKey.Value));
    }

    public Vector2 GetVec2(InfosEnum pKey)
    {
        float[] lValues = ParseNumbers(GetRaw(pKey.Value), 2);
        return new Vector2(lValues[0], lValues[1]);
    }

    public Vector3 GetVec3(InfosEnum pKey)
    {
        return Utils.Str2Vec3(GetRaw(pKey.Value));
    }

    public Vector4 GetVec4(InfosEnum pKey)
    {
        return Utils.Str2Vec4(GetRaw(pKey.Value));
    }

    /// <summary>
    /// Texture du média nommé par la clé (adresse ou nom de fichier, cherché parmi les médias téléchargés) ; null si la
    /// clé est absente ou le média introuvable.
    /// </summary>
    public Texture2D GetTexture2D(InfosEnum pKey, FilterMode pFilter = FilterMode.Bilinear, TextureWrapMode pWrap = TextureWrapMode.Repeat)
    {
        return MediaManager.GetInstance().GetTexture(GetRaw(pKey.Value), pFilter, pWrap);
    }

    /// <summary>
    /// Sprite du média nommé par la clé ; null si la clé est absente ou le média introuvable.
    /// </summary>
    public Sprite GetSprite(InfosEnum pKey)
    {
        return MediaManager.GetInstance().GetSprite(GetRaw(pKey.Value));
    }

    /// <summary>
    /// Applique police, taille et couleur du style de texte nommé.
    /// </summary>
    public static void ApplyOnText(string pStyleName, Text pText)
    {
        GetStyle(pStyleName).ApplyOnText(pText);
    }

    public void ApplyOnText(Text pText)
    {
        string lFont = GetRaw(cFontKey);
        if (!string.IsNullOrEmpty(lFont))
        {
            pText.font = Resources.Load<Font>("Fonts/" + lFont);
        }
        int lSize;
        if (int.TryParse(GetRaw(cFontSizeKey), NumberStyles.Integer, CultureInfo.InvariantCulture, out lSize))
        {
            pText.fontSize = lSize;
        }
        if (!string.IsNullOrEmpty(GetRaw(cColorKey)))
        {
            pText.color = ParseColor(GetRaw(cColorKey));
        }
    }

    private static Color ParseColor(string pValue)
    {
        if (string.IsNullOrEmpty(pValue))
        {
            return Color.white;
        }
        float[] lValues = ParseNumbers(pValue, 4, 255f);
        return new Color(lValues[0] / 255f, lValues[1] / 255f, lValues[2] / 255f, lValues[3] / 255f);
    }

    /// <summary>
    /// "(a,b,...)" : les nombres manquants valent pDefault.
    /// </summary>
    internal static float[] ParseNumbers(string pValue, int pCount, float pDefault = 0f)
    {
        float[] lValues = new float[pCount];
        string[] lParts = (pValue ?? "").Trim().TrimStart('(').TrimEnd(')').Split(',');
        for (int i = 0; i < pCount; ++i)
        {
            if (i >= lParts.Length || !float.TryParse(lParts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out lValues[i]))
            {
                lValues[i] = pDefault;
            }
        }
        return lValues;
    }
}
