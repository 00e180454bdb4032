using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ecran dynamique (écran d'attente) : après le délai d'inactivité, les noeuds chargés sous "/dynamicScreen" défilent
/// en plein écran par-dessus l'interface ; le toucher suivant le cache.
/// </summary>
public class DynamicScreenModule : MonoBehaviour, IModule
{
    public const string cBaseUrl = "/dynamicScreen/";
    public const float cDisplayTime = 8f;

    private readonly Dictionary<string, List<DataNode>> mScreensByLanguage = new Dictionary<string, List<DataNode>>();
    private GameObject mScreen;
    private Text mTitle;
    private Text mText;
    private int mIndex;
    private float mNextTime;

    /// <summary>
    /// Retient les écrans de la langue : les noeuds de premier niveau sous "/dynamicScreen".
    /// </summary>
    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        List<DataNode> lScreens = new List<DataNode>();
        for (int i = 0; pNode != null && i < pNode.Count; i++)
        {
            string lUrl = pNode[i].Url;
            // Only direct children are kept. "/dynamicScreen/a" passes, but "/dynamicScreen/a/b"
            // has another '/' after the base. A repeated URL is kept once, in first-seen order.
            if (lUrl != null && lUrl.StartsWith(cBaseUrl) && lUrl.IndexOf('/', cBaseUrl.Length) < 0 && !lScreens.Exists(pScreen => pScreen.Url == lUrl))
            {
                lScreens.Add(pNode[i]);
            }
        }
        // Calling Setup again for the same language replaces its list.
        mScreensByLanguage[pLanguage] = lScreens;
        yield break;
    }

    private List<DataNode> GetScreens()
    {
        List<DataNode> lScreens;
        if (mScreensByLanguage.TryGetValue(LanguageManager.CurrentLanguage, out lScreens))
        {
            return lScreens;
        }
        // When the current language has no list, the first stored list in dictionary order is
        // used. With no list at all, an empty one is returned.
        foreach (List<DataNode> lOther in mScreensByLanguage.Values)
        {
            return lOther;
        }
        return new List<DataNode>();
    }

    /// <summary>
    /// Affiche l'écran dynamique (sans effet s'il est déjà affiché ou s'il n'a aucun écran).
    /// </summary>
    public void Activate()
    {
        if ((mScreen != null && mScreen.activeSelf) || GetScreens().Count == 0)
        {
            return;
        }
        if (mScreen == null)
        {
            CreateScreen();
        }
        // Last sibling draws above everything else under the main canvas.
        mScreen.transform.SetAsLastSibling();
        mScreen.SetActive(true);
        // Each activation restarts from the first screen.
        mIndex = 0;
        ShowCurrent();
    }

    public void Deactivate()
    {
        if (mScreen != null)
        {
            mScreen.SetActive(false);
        }
    }

    public bool SetMode(int pMode)
    {
        return false;
    }

    /// <summary>
    /// Un toucher cache l'écran ; sinon l'écran suivant vient toutes les cDisplayTime secondes.
    /// </summary>
    public void UpdateModule()
    {
        if (mScreen == null || !mScreen.activeSelf)
        {
            return;
        }
        // Any touch or a held left mouse button hides the screen on the next update.
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            Deactivate();
        }
        else if (Time.time >= mNextTime)
        {
            mIndex++;
            ShowCurrent();
        }
    }

    public void UpdateLanguage()
    {
        if (mScreen != null && mScreen.activeSelf)
        {
            ShowCurrent();
        }
    }

    private void ShowCurrent()
    {
        List<DataNode> lScreens = GetScreens();
        if (lScreens.Count == 0)
        {
            Deactivate();
            return;
        }
        // The modulo wraps the index: with 3 screens, mIndex 4 shows screen 1. It also stays in
        // range after a language switch to a shorter list.
        DataNode lNode = lScreens[mIndex % lScreens.Count];
        mTitle.text = lNode.Name;
        mText.text = lNode.ContentNode["text"];
        // Every display restarts the timer, so UpdateLanguage also delays the next screen.
        mNextTime = Time.time + cDisplayTime;
    }

    /// <summary>
    /// Objet plein écran sous le canvas principal : un fond qui reçoit les touchers, le titre et le texte du noeud.
    /// </summary>
    private void CreateScreen()
    {
        mScreen = new GameObject("DynamicScreen");
        RectTransform lRect = mScreen.AddComponent<RectTransform>();
        lRect.SetParent(BaseApplication.GetInstance().MainCanvas.transform, false);
        Stretch(lRect);
        // The Image is a raycast target, so touches stop at the black background instead of
        // reaching the menus beneath.
        mScreen.AddComponent<Image>().color = Color.black;
        mTitle = CreateText("Title");
        mText = CreateText("Text");
    }

    private Text CreateText(string pName)
    {
        GameObject lObject = new GameObject(pName);
        RectTransform lRect = lObject.AddComponent<RectTransform>();
        lRect.SetParent(mScreen.transform, false);
        Stretch(lRect);
        Text lText = lObject.AddComponent<Text>();
        lText.font = Resources.Load<Font>("Fonts/Roboto-Light");
        // Texts ignore raycasts, so the background receives the touch.
        lText.raycastTarget = false;
        return lText;
    }

    private static void Stretch(RectTransform pRect)
    {
        pRect.anchorMin = Vector2.zero;
        pRect.anchorMax = new Vector2(1f, 1f);
        pRect.offsetMin = Vector2.zero;
        pRect.offsetMax = Vector2.zero;
    }
}
