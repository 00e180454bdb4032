/*
 * Shows a minimap with a fixed marker at a configured location and a second marker that follows
 * and turns with the camera. Setup builds the UI from the Minimap prefab only if the configured
 * image loads. Otherwise init stays false and Update never moves anything. Both markers use the
 * same linear mapping from the configured boundaries onto a 200 x 200 area.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MinimapModule : MonoBehaviour, IModule {
    bool init = false;

    RectTransform gpsView;
    Vector2 minimapSize = new Vector2(200, 200);

    TerrainBoundaries boundariesLambert;

    CameraManager cam;
    ICoordinatesSystem coordSys;

    public void Activate() {
        this.gameObject.SetActive(true);
    }

    public void Deactivate() {
        this.gameObject.SetActive(false);
    }

    public bool SetMode(int pMode) {
        return false;
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr") {
        if (MediaManager.GetInstance().GetSprite(Config.Modules.MiniMap.Image, FilterMode.Trilinear, TextureWrapMode.Clamp) == null)
            yield break;

        var tGameO = Instantiate(Resources.Load<GameObject>("Minimap"));
        tGameO.transform.SetParent(BaseApplication.GetInstance().MenuMgr.ModulesPart);
        // The first sibling is drawn before, and so behind, the other children of the modules
        // panel.
        tGameO.transform.SetAsFirstSibling();
        // Default offset is (-25, -25). A configured position replaces it, and only its x and y
        // are used.
        Vector2 tPos = new Vector3(-25, -25);
        if(!string.IsNullOrEmpty(Config.Modules.MiniMap.BlocPosition)) {
            tPos = Utils.Str2Vec3(Config.Modules.MiniMap.BlocPosition);
        }
        (tGameO.transform as RectTransform).anchoredPosition = tPos;
        gpsView = (RectTransform)tGameO.transform.Find("Mask/MiniMapBackground/GPSPos");
        boundariesLambert = Config.Modules.MiniMap.Boundaries;
        init = true;
        cam = BaseApplication.GetInstance().CameraMgr;
        coordSys = BaseApplication.GetInstance().CoordSystem;
        tGameO.transform.Find("Mask/MiniMapBackground").GetComponent<Image>().sprite = MediaManager.GetInstance().GetSprite(Config.Modules.MiniMap.Image, FilterMode.Trilinear, TextureWrapMode.Clamp);

        var tYouAreHere = (RectTransform)tGameO.transform.Find("Mask/MiniMapBackground/YouAreHere");
        GPSCoords tTabCoord = Config.Other.TabCoord;
        Vector2 tPosition = Vector2.zero;
        // Maps a coordinate linearly into the box: with xmin 0, xmax 1000 and longitude 250, x =
        // 0.25 * 200 = 50.
        tPosition.x = (tTabCoord.longitude - boundariesLambert.xmin) / (boundariesLambert.xmax - boundariesLambert.xmin) * minimapSize.x;
        tPosition.y = (tTabCoord.latitude - boundariesLambert.ymin) / (boundariesLambert.ymax - boundariesLambert.ymin) * minimapSize.y;
        tYouAreHere.anchoredPosition = tPosition;

        yield break;
    }

    public void UpdateModule() {
        GPSCoords tCenter = coordSys.WorldToGPS(cam.CamCenterOnMap());

        Vector2 tPosition = Vector2.zero;
        tPosition.x = (tCenter.longitude - boundariesLambert.xmin) / (boundariesLambert.xmax - boundariesLambert.xmin) * minimapSize.x;
        tPosition.y = (tCenter.latitude - boundariesLambert.ymin) / (boundariesLambert.ymax - boundariesLambert.ymin) * minimapSize.y;
        gpsView.anchoredPosition = tPosition;
        // Turns the marker by minus the camera's yaw, so a yaw of 90 degrees gives a z rotation of
        // -90.
        gpsView.eulerAngles = new Vector3(0, 0, -cam.transform.eulerAngles.y);
    }

    public void UpdateLanguage() { }

    void Update() {
        if (init)
            UpdateModule();
    }
}
