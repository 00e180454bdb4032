/*
 * Starts the application with a bare setup: one "Empty" object carries an overlay canvas, a
 * raycaster, an event system, an input module and an EmptyMenuManager. The camera view covers the
 * whole screen, and startup only shows all 3D content.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EmptyApp : BaseApplication
{
    protected override void InitApp()
    {
        GameObject goEmpty = new GameObject("Empty");
        MainCanvas = goEmpty.AddComponent<Canvas>();
        MainCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
        goEmpty.AddComponent<GraphicRaycaster>();
        goEmpty.AddComponent<EventSystem>();
        goEmpty.AddComponent<StandaloneInputModule>();
        MenuMgr = goEmpty.AddComponent<EmptyMenuManager>();

        CameraMgr.SetRectView(new Rect(0, 0, 1, 1), new Rect(0, 0, 1, 1));
    }

    protected override IEnumerator StartApp()
    {
        Disp3D.ShowAll();
        yield return null;
    }
}
