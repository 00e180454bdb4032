using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Application au gabarit Brirelio : le menu (prefab BrirelioMenu) dans un Canvas avec son GraphicRaycaster et son EventSystem.
/// </summary>
public class BrirelioApp : BaseApplication
{
    protected override void InitApp()
    {
        GameObject goBrirelio = new GameObject("Brirelio");
        MainCanvas = goBrirelio.AddComponent<Canvas>();
        MainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        goBrirelio.AddComponent<GraphicRaycaster>();
        // The EventSystem with its StandaloneInputModule lets the GraphicRaycaster deliver clicks
        // and touches to the menu; without them the canvas gets no input.
        goBrirelio.AddComponent<EventSystem>();
        goBrirelio.AddComponent<StandaloneInputModule>();
        GameObject lMenu = Instantiate(Resources.Load<GameObject>("BrirelioMenu"), goBrirelio.transform);
        lMenu.name = "BrirelioMenu";
        // MenuMgr is null if the prefab root has no BrirelioMenuManager.
        MenuMgr = lMenu.GetComponent<BrirelioMenuManager>();
    }

    protected override IEnumerator StartApp()
    {
        // La carte se remplit à la navigation : l'accueil cache tout, puis chaque menu montre ses objets.
        yield break;
    }
}
