using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Langue courante et textes de l'interface par langue, lus dans StreamingAssets/languages.json :
/// { "fr": { "Main_Home": "Accueil", ... }, "en": { ... } }.
/// </summary>
public class LanguageManager
{
    public const string cFileName = "languages.json";

    private static LanguageManager mInstance;
    private static JSONNode mTexts = new JSONObject();

    public static string CurrentLanguage { get; private set; } = "fr";

    public static LanguageManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new LanguageManager();
        }
        return mInstance;
    }

    public static void Load(string pLanguage)
    {
        string lPath = Path.Combine(Application.streamingAssetsPath, cFileName);
        mTexts = File.Exists(lPath) ? JSON.Parse(File.ReadAllText(lPath)) : new JSONObject();
        CurrentLanguage = pLanguage;
    }

    /// <summary>
    /// Texte de l'interface dans la langue courante, sinon la clé elle-même.
    /// </summary>
    public static string GetValue(string pKey)
    {
        JSONNode lText = mTexts[CurrentLanguage][pKey];
        return lText == null ? pKey : lText.Value;
    }

    /// <summary>
    /// Change de langue, met à jour le menu et les modules et revient à l'accueil ; pForce les met à jour même si la langue ne change pas.
    /// </summary>
    public void SetLanguage(string pLanguage, bool pForce)
    {
        if (pLanguage == CurrentLanguage && !pForce)
        {
            return;
        }
        CurrentLanguage = pLanguage;
        Debug.Log("Langue : " + pLanguage);
        BaseApplication lApp = BaseApplication.GetInstance();
        lApp.MenuMgr.UpdateLanguage();
        foreach (IModule lModule in lApp.Modules)
        {
            lModule.UpdateLanguage();
        }
        // Les menus ouverts sont ceux de l'ancienne langue : retour à l'accueil, dans la nouvelle.
        lApp.MenuMgr.NavigateTo("/");
    }
}
