/*
 * Abstract base for menu controllers: subclasses supply Setup, navigation to a URL and language
 * updates. This class turns screen taps into navigation by raycasting against map objects, and
 * falls back to zone selection on the terrain. Update checks every frame for inactivity and
 * returns to the root URL. It also builds menu objects from node templates and styles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class MenuManager : MonoBehaviour
{
    public string StartArbo { get; protected set; } = "/";

    public string HomeArbo { get; protected set; } = "/";

    public RectTransform ModulesPart
    {
        get
        {

            // Uses a child named "ModuleParts" when present, otherwise this object's own
            // transform; either way the result is cast to RectTransform.
            return (transform.Find("ModuleParts") != null) ? (RectTransform)transform.Find("ModuleParts") : (RectTransform)this.transform;
        }
    }

    /// <summary>
    /// Screen-space rectangle passed to the UI hit test in OnTouchClick; the default zero-size rect
    /// contains no point.
    /// </summary>
    public Rect UIMaskZone = new Rect(0, 0, 0, 0);
    /// <summary>
    /// Starts at float.MaxValue so that Time.time minus it is negative, and CheckTimeOut cannot
    /// fire until the first touch or click records a real time.
    /// </summary>
    protected float mLastInteractionTime = float.MaxValue;

    protected MenuManager() { }
    private void Start()
    {
        // Creates a root object named "Trash" and exposes its transform through Trash.
        var go = new GameObject("Trash");
        Trash = go.transform;
    }

    // --- methods
    public abstract void Setup();

    public virtual void NavigateTo(DataNode pNode)
    {
        // Node navigation forwards the node's Url to the string overload that subclasses
        // implement.
        NavigateTo(pNode.Url);
    }

    public abstract void NavigateTo(string url);

    public abstract void UpdateLanguage();

    public Transform Trash { get; protected set; }

    public string CurrentUrl { get; protected set; }
    public string NextUrl { get; protected set; }

    public virtual void OnTouchClick(Vector2 pPosition)
    {
        // Taps over UI are ignored so they don't also select map objects.
        if (Utils.IsPointerOverUIObject(UIMaskZone.Contains(pPosition)))
            return;

        Ray lRay = BaseApplication.GetInstance().CameraMgr.ScreenPointToRay(pPosition);
        // Moves the ray origin back 10 units so RaycastAll also catches colliders just in front of
        // the camera; the origin is restored two lines later, before the ray is reused for the
        // terrain and zone raycasts.
        lRay.origin += -lRay.direction * 10;
        RaycastHit[] lRaycastHits = Physics.RaycastAll(lRay);
        var lDatas = new List<MapObject>();
        lRay.origin += lRay.direction * 10;
        bool lFoundCluster = false;
        for (var i = 0; i < lRaycastHits.Length; i++)
        {
            var selectable = lRaycastHits[i].collider.gameObject.GetComponentInChildren<PritetroSelectable>();
            if (selectable != null)
            {
                // A cluster hit wins at once: its selection handler runs and nothing is navigated,
                // whatever else was hit.
                if (selectable.GetComponent<ClusterClick>() != null)
                {
                    selectable.GetComponent<ClusterClick>().OnSelection();
                    return;
                }
                lDatas.Add(selectable.mapObj);
            }
        }

        if (!lFoundCluster)
        {
            if (lDatas.Count > 0)
            {
                var closestMarker = lDatas[0];
                var tracks = new List<Track>();
                var markerOrTrack = true;
                // The first clickable point ends the scan and takes priority over tracks. A track
                // counts only if it has no data, no selectable flag, or a true flag. If nothing
                // qualifies, closestMarker stays the first hit.
                foreach (var dataMarker in lDatas)
                {
                    if (dataMarker is Point && dataMarker.gameObject != null && dataMarker.gameObject.GetComponentInChildren<PritetroSelectable>().isClickable)
                    {
                        closestMarker = dataMarker;
                        markerOrTrack = false;
                        break;
                    }
                    if (dataMarker is Track)
                    {
                        var track = dataMarker as Track;
                        if (track.Data == null || track.Data.ModulesNode[ModulesInfos.selectable.Value] == null
                            || track.Data.ModulesNode[ModulesInfos.selectable.Value].AsBool)
                            tracks.Add(track);
                    }
                }
                // When only tracks qualify, the tap is projected onto the terrain and the nearest
                // point over all tracks is found. If that point lies more than 40 screen pixels
                // from the tap (for example 50), the tap becomes a zone selection instead.
                if (markerOrTrack && tracks.Count > 0)
                {
                    BaseApplication.GetInstance().WorldMng.RaycastOnTerrain(lRay, out Vector3 raycastPoint);
                    // closest track
                    var distance = float.MaxValue;
                    Vector3 closestPoint = Vector3.zero;
                    for (var i = 0; i < tracks.Count; i++)
                    {
                        var closestTrackPoint = Mathfx.GetNearestPoint(raycastPoint, tracks[i].Points, out float d);
                        if (d < distance)
                        {
                            closestMarker = tracks[i];
                            distance = d;
                            closestPoint = closestTrackPoint;
                        }
                    }
                    CameraManager cameraManager = BaseApplication.GetInstance().CameraMgr;
                    var p1 = cameraManager.WorldToScreenPoint(raycastPoint);
                    var p2 = cameraManager.WorldToScreenPoint(closestPoint);
                    // z holds depth from WorldToScreenPoint; zeroing it makes the distance below
                    // purely in screen pixels.
                    p1.z = 0;
                    p2.z = 0;
                    if (Vector3.Distance(p1, p2) > 40)
                    {
                        ZoneSelection(lRay);
                        return;
                    }
                }
                // Data flagged explicitly as not selectable blocks navigation; a missing flag
                // counts as selectable.
                if (closestMarker != null && closestMarker.Data != null && closestMarker.Data.ModulesNode[ModulesInfos.selectable.Value] != null && !closestMarker.Data.ModulesNode[ModulesInfos.selectable.Value].AsBool)
                    return;
                    
                if (closestMarker != null && closestMarker.Data != null)
                {
                    string lTargetArbo = closestMarker.Data.Url;
                    BaseApplication.GetInstance().MenuMgr.NavigateTo(lTargetArbo);
                    return;
                }
            }
            else
            {
                // Nothing selectable was hit, so the tap is handled as a zone selection.
                ZoneSelection(lRay);
            }
        }
    }

    /// <summary>
    /// Navigates to the first zone found near the terrain point. This happens only when the terrain
    /// raycast hits an object, the zone module exists and at least one zone is returned.
    /// </summary>
    protected virtual void ZoneSelection(Ray pRay)
    {
        Vector3 lPosition;
        GameObject lOutput;
        ZoneModule cZoneModule;
        if (BaseApplication.GetInstance().WorldMng.RaycastOnTerrain(pRay, out lPosition, out lOutput))
        {
            if (BaseApplication.GetModule(out cZoneModule))
            {
                if (lOutput != null)
                {
                    DataNode[] lZones = cZoneModule.GetHorizontallyNearestZoneFromWorldPoint(lPosition);
                    if (lZones.Length > 0)
                    {
                        BaseApplication.GetInstance().MenuMgr.NavigateTo(lZones[0].Url);
                    }
                }
            }
        }
    }

    protected virtual void CheckTimeOut()
    {
        // Any touch or held left mouse button resets the inactivity timer.
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            mLastInteractionTime = Time.time;
        }

        // After Config.Other.Timeout seconds without input, this navigates to "/", resets the
        // mobility menu to "/" and activates the dynamic screen. It repeats every frame until
        // input resumes, but navigation happens only while CurrentUrl differs from HomeArbo.
        if (Time.time - mLastInteractionTime > Config.Other.Timeout)
        {
            if (CurrentUrl != HomeArbo)
                NavigateTo("/");

            MobilityModule lMobilityModule;
            if (BaseApplication.GetModule(out lMobilityModule))
            {
                lMobilityModule.UpdateMenu("/");

            }

            DynamicScreenModule lDynamicScreenModule;
            if (BaseApplication.GetModule(out lDynamicScreenModule))
            {
                lDynamicScreenModule.Activate();
            }
        }

    }

    protected virtual void Update()
    {
        CheckTimeOut();
    }

    public IMenu<InfosEnum, InfosEnum> CreateMenu(DataNode lNode, Transform parent, string overrideTemplate = "", string defaultStyle = "default")
    {
        string menuTemplate = "";
        if (lNode != null)
            menuTemplate = lNode.Behaviour.MainTemplate;

        // A simple list switches to the paged template when the Paging module is on and the node
        // has more children than one page holds. lNode is non-null here, since the template name
        // only comes from a node.
        if (menuTemplate == "SimpleListMenu" && Config.GetModuleActivation("Paging", false) && lNode.Children.Count > PagedListMenu.cPageSize)
            menuTemplate = "PagedListMenu";

        // An explicit override template beats both the node's template and the paging choice.
        if (!string.IsNullOrEmpty(overrideTemplate))
            menuTemplate = overrideTemplate;

        // The named default style is used only without a node; a node always supplies its own
        // MainStyle.
        Style style = Style.GetStyle(defaultStyle);
        if (lNode != null)
            style = lNode.Behaviour.MainStyle;

        GameObject cGameObject;
        var lMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(menuTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out cGameObject);
        if (lMenu != null)
            lMenu.Init(lNode, parent, style);
        // A menu without a RectTransform counts as a failure: null is returned and a warning is
        // logged.
        if (lMenu != null && lMenu.RectTr == null)
            lMenu = null;
        if (lMenu == null)
        {
            Debug.LogWarning("Fail to create menu " + menuTemplate + " for node " + lNode?.Name + "(id:" + lNode?.Id + ") ");
        }


        return lMenu;
    }

    public IMenu<InfosEnum, InfosEnum> CreateFirstMenu(DataNode lNode, Transform parent, string TemplateName, Style pStyle)
    {
        GameObject cGameObject;
        var lMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(TemplateName, typeof(IMenu<InfosEnum, InfosEnum>), out cGameObject);
        if (lMenu != null)
        {
            lMenu.Init(lNode, parent, pStyle);
            // Unlike CreateMenu, this re-parents the menu's RectTransform explicitly and, if the
            // object has a Button, wires its click to navigate to the node's Url.
            lMenu.RectTr.SetParent(parent);

            //ajout bouton
            var btn =lMenu.RectTr.GetComponent<Button>();
            if(btn!=null)
            {
                btn.onClick.AddListener(() =>
                {
                    NavigateTo(lNode.Url);
                });
            }
        }


        return lMenu;
    }

    public virtual bool IsPopupMenu(DataNode pNode)
    {
        // Returns IsPopup from the first component of the node's template prefab that implements
        // the menu interface; returns false when the prefab or such a component is missing.
        GameObject prefabMenu = Resources.Load<GameObject>(pNode.Behaviour.MainTemplate);
        if (prefabMenu != null)
        {
            foreach (var component in prefabMenu.GetComponents<Component>())
            {
                if (Utils.IsAssignableFrom(component.GetType(), typeof(IMenu<InfosEnum, InfosEnum>)))
                {
                    return (component as IMenu<InfosEnum, InfosEnum>).IsPopup;
                }
            }
        }
        return false;
    }
}
