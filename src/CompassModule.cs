/*
 * Sets up a full-screen UI area for a compass: Setup gives this object a RectTransform stretched
 * over the whole main canvas at unit scale and caches the camera manager's transform. Activate and
 * Deactivate toggle the object, and Update forwards to UpdateModule every frame, whose body is
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CompassModule : MonoBehaviour, IModule
{
    Transform camTransform;

    public Image compassMobilePart;
    public Image compassStaticPart;

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        RectTransform CompassUI = gameObject.AddComponent<RectTransform>();
        CompassUI.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        CompassUI.anchorMin = new Vector2(0.0f, 0.0f);
        CompassUI.anchorMax = new Vector2(1.0f, 1.0f);
        CompassUI.offsetMin = Vector2.zero;
        CompassUI.offsetMax = Vector2.zero;
        CompassUI.localScale = Vector3.one;

        camTransform = BaseApplication.GetInstance().CameraMgr.transform;
        yield return null;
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
        return true;
    }

    public void UpdateModule()
    {
        
    }

    void Update()
    {
        UpdateModule();
    }

    public void UpdateLanguage()
    {
        
    }
}
