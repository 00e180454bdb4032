using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Application au gabarit Departemental : le menu (prefab DepartementalMenu) dans un Canvas avec son GraphicRaycaster et son EventSystem ; le bouton
/// de largeur du panneau appelle OnSwitchSizeClick.
/// </summary>
public class DepartementalApp : BaseApplication
{
    protected override void InitApp()
    {
        GameObject goDepartemental = new GameObject("Departemental");
        MainCanvas = goDepartemental.AddComponent<Canvas>();
        MainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        goDepartemental.AddComponent<GraphicRaycaster>();
        goDepartemental.AddComponent<EventSystem>();
        goDepartemental.AddComponent<StandaloneInputModule>();
        GameObject lMenu = Instantiate(Resources.Load<GameObject>("DepartementalMenu"), goDepartemental.transform);
        lMenu.name = "DepartementalMenu";
        // The manager must sit on the prefab root, since the button listener below is bound to it.
        DepartementalMenuManager lManager = lMenu.GetComponent<DepartementalMenuManager>();
        // The path "MainMenu/ResizeMenuButton" must match the prefab hierarchy; if it does not,
        // Find returns null and this line throws before MenuMgr is set.
        lMenu.transform.Find("MainMenu/ResizeMenuButton").GetComponent<Button>().onClick.AddListener(lManager.OnSwitchSizeClick);
        MenuMgr = lManager;

        // Ce qu'on montre est centré à droite du panneau large, comme après un redimensionnement.
        CameraMgr.SetRectView(new Rect(0.6f, 0.1f, 0.3f, 0.8f));
    }

    protected override IEnumerator StartApp()
    {
        // La carte se remplit à la navigation : l'accueil montre les offices, chaque menu ses objets.
        yield break;
    }
}
