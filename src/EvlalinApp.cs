using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Application au gabarit Evlalin : le menu (prefab EvlalinMenu) dans un Canvas avec son GraphicRaycaster et son EventSystem.
/// </summary>
public class EvlalinApp : BaseApplication
{
    protected override void InitApp()
    {
        GameObject goEvlalin = new GameObject("Evlalin");
        MainCanvas = goEvlalin.AddComponent<Canvas>();
        MainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        goEvlalin.AddComponent<GraphicRaycaster>();
        goEvlalin.AddComponent<EventSystem>();
        // The EventSystem and StandaloneInputModule are what let the GraphicRaycaster deliver
        // input to the menu.
        goEvlalin.AddComponent<StandaloneInputModule>();
        GameObject lMenu = Instantiate(Resources.Load<GameObject>("EvlalinMenu"), goEvlalin.transform);
        lMenu.name = "EvlalinMenu";
        // MenuMgr is null if the prefab root has no EvlalinMenuManager.
        MenuMgr = lMenu.GetComponent<EvlalinMenuManager>();
    }

    protected override IEnumerator StartApp()
    {
        // La carte se remplit à la navigation : chaque menu montre ses objets.
        yield break;
    }
}
