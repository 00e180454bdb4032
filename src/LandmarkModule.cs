/*
 * Loads the landmarks of each configured department, links them to their neighbours, and every
 * frame decides which ones fade in or out around the camera. Setup fetches the camera, coordinate
 * system and world manager. It then runs LoadLandmarks and CreateLandmarksGroup in sequence before
 * setting init, which gates UpdateModule. UpdateModule writes each landmark's alpha and isVisible,
 * then hands each department's array to the LandmarksGroup stored under the same key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using System.IO;
using System;



public class LandmarkModule : MonoBehaviour, IModule {

    private bool generateStructure = false;
    string[] selectedDepartement = null;
    const string cCoordsTag = "coords";
    const string cAltitudeTag = "altitude";
    const int cNeighboursDistance = 15000;

    /// <summary>
    /// Higher density shrinks the neighbour range lMaxDistance = radius / density, so neighbours
    /// hide fewer labels.
    /// </summary>
    [Range(0, 1)]
    public float density = 0.5f;

    CameraManager cam;
    ICoordinatesSystem coordSys;
    IWorldManager worldMng;
    private Dictionary<string, LandmarksGroup> mGrpByDpt = new Dictionary<string, LandmarksGroup>();

    /// <summary>
    /// Ground plane at height 0 that camera rays are intersected with.
    /// </summary>
    Plane mPlane = new Plane(Vector3.up, new Vector3(0f, 0f, 0f));
    KeyValuePair<string, Landmark[]>[] mLandmarksByDpt;

    public void Activate() {
        this.gameObject.SetActive(true);
    }

    public void Deactivate() {
        this.gameObject.SetActive(false);
    }

    bool init = false;
    public bool SetMode(int pMode) {
        return false;
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr") {
        cam = BaseApplication.GetInstance().CameraMgr;
        coordSys = BaseApplication.GetInstance().CoordSystem;
        worldMng = BaseApplication.GetInstance().WorldMng;
        yield return StartCoroutine(LoadInfos());
        init = true;
    }

    /// <summary>
    /// Map point the camera looks at. While the simulation module is playing this is the walker's
    /// position; otherwise it is where the camera's forward ray meets the height-0 plane.
    /// </summary>
    Vector3 CamCenterOnMap() {
        SimulationModule tSimu;
        if (BaseApplication.GetModule(out tSimu)) {
            if (tSimu.isPlaying) {
                return tSimu.walker.transform.position;
            }
        }

        Vector3 tForward = cam.transform.forward;
        Ray tRay = new Ray(cam.transform.position, tForward);
        float tDistFromPlane = 0;
        mPlane.Raycast(tRay, out tDistFromPlane);
        return cam.transform.position + tForward * tDistFromPlane;
    }

    float Radius() {
        // Left edge of the screen at mid-height. The distance from its ground hit to the view
        // centre is roughly half the visible span, which UpdateModule doubles.
        var tCenterOfScreen = new Vector3(0.0f, 0.5f * Screen.height, 0.0f);
        Ray tRay = cam.ScreenPointToRay(tCenterOfScreen);
        float tDist = 0;
        if (!mPlane.Raycast(tRay, out tDist)) {
            Debug.Log("Fail with Radius in LandmarkModule");
        }

        return Vector3.Distance(cam.transform.position + tRay.direction.normalized * tDist, CamCenterOnMap());
    }

    Vector3 lCamCenterOnMap;
    float lZoom;
    float lRadius;
    float lMaxDistance;
    float lZoomMax;
    float lZoomPercent;
    bool mShow;
    float lDist;

    public void UpdateModule() {
        if (!init) {
            return;
        }

        lCamCenterOnMap = CamCenterOnMap();
        // Zoom is the camera's distance to the view centre. Above 350 only alwaysVisible landmarks
        // are shown, and a zoom of 800 gives lZoomPercent 1.
        lZoom = Vector3.Distance(CamCenterOnMap(), cam.transform.position);

        lRadius = Radius() * 2;
        lMaxDistance = lRadius / density;

        lZoomMax = 800;
        lZoomPercent = lZoom / lZoomMax;

        for (int i = 0; i < mLandmarksByDpt.Length; i++) {
            for (int j = 0; j < mLandmarksByDpt[i].Value.Length; j++) {
                // Squared horizontal distance using x and z only, compared against the squared
                // radius so no square root is needed.
                lDist = (lCamCenterOnMap.x - mLandmarksByDpt[i].Value[j].worldPos.x) * (lCamCenterOnMap.x - mLandmarksByDpt[i].Value[j].worldPos.x)
                    + (lCamCenterOnMap.z - mLandmarksByDpt[i].Value[j].worldPos.z) * (lCamCenterOnMap.z - mLandmarksByDpt[i].Value[j].worldPos.z);


                if (lDist < lRadius * lRadius || mLandmarksByDpt[i].Value[j].alwaysVisible) {
                    mShow = true;
                    if (lZoom < 350) {
                        if (!mLandmarksByDpt[i].Value[j].alwaysVisible) {
                            // The neighbour range shrinks toward the view centre and when zoomed
                            // in. With radius 100, density 0.5 and zoom 200, lMaxDistance is 200
                            // and lZoomPercent 0.25. A landmark at distance 50 gives 2500/10000 =
                            // 0.25, so a neighbour nearer than 200 * 0.25 * 0.25 = 12.5 can hide
                            // it. The clamp keeps the factor at 0.1 or more near the centre.
                            var tNewMaxDistance = lMaxDistance * (Mathf.Clamp((lDist / (lRadius * lRadius)), 0.1f, 1f) * lZoomPercent);
                            for (int k = 0; k < mLandmarksByDpt[i].Value[j].Neighbours.Length; k++) {
                                var tNeighbour = mLandmarksByDpt[i].Value[j].Neighbours[k];
                                // A neighbour hides this landmark only if it is visible and at
                                // least as important. For neighbours earlier in the loop isVisible
                                // is this frame's value, and for later ones it is last frame's, so
                                // the result depends on array order.
                                if (tNeighbour.landmark.isVisible
                                &&
                                 tNeighbour.landmark.importance >= mLandmarksByDpt[i].Value[j].importance
                                && tNeighbour.distance < tNewMaxDistance) {
                                    mShow = false;
                                }
                            }
                        }
                    } else {
                        mShow = mLandmarksByDpt[i].Value[j].alwaysVisible;
                    }
                    if (mShow) {
                        // Alpha changes by one unit per second; with the clamp below, a full fade
                        // from -0.2 to 1 takes 1.2 seconds.
                        mLandmarksByDpt[i].Value[j].alpha += Time.deltaTime;
                    } else {
                        mLandmarksByDpt[i].Value[j].alpha -= Time.deltaTime;
                    }
                    mLandmarksByDpt[i].Value[j].isVisible = mShow;
                } else {
                    mLandmarksByDpt[i].Value[j].alpha -= Time.deltaTime;
                    mLandmarksByDpt[i].Value[j].isVisible = false;
                }
                mLandmarksByDpt[i].Value[j].alpha = Mathf.Clamp(mLandmarksByDpt[i].Value[j].alpha, -0.2f, 1f);
            }
            mGrpByDpt[mLandmarksByDpt[i].Key].UpdateLandmarks(mLandmarksByDpt[i].Value);
        }


    }

    void Update() {
        if (!generateStructure) {
            UpdateModule();
        }
    }

    IEnumerator LoadInfos() {
        selectedDepartement = Config.Modules.GetDptLandmarks();
        yield return StartCoroutine(LoadLandmarks());
        yield return StartCoroutine(CreateLandmarksGroup());

    }

    /// <summary>
    /// Reads one file per department, named "&lt;department&gt;_landmarks_infos.json". A missing
    /// file is logged, and that department gets no entry and no group. The id lookup spans all
    /// departments, so a later landmark with an existing id replaces the earlier one there.
    /// </summary>
    IEnumerator LoadLandmarks() {
        Dictionary<string, Landmark> tLandmarksById = new Dictionary<string, Landmark>();
        List<KeyValuePair<string, Landmark[]>> tLandmarks = new List<KeyValuePair<string, Landmark[]>>();
        for (int j = 0; j < selectedDepartement.Length; j++) {
            string path = selectedDepartement[j] + "_landmarks_infos.json";
            path = MediaManager.GetInstance().GetFile(path);
            if (File.Exists(path)) {
                var tNode = SimpleJSON.JSON.Parse(File.ReadAllText(path));
                Landmark[] tMarks = new Landmark[tNode.Count];
                for (int i = 0; i < tNode.Count; i++) {
                    tMarks[i] = LoadLandmark(tNode[i]);
                    tLandmarksById[tMarks[i].id] = tMarks[i];
                }
                tLandmarks.Add(new KeyValuePair<string, Landmark[]>(selectedDepartement[j], tMarks));
            } else {
                Debug.LogError("File not found : " + path);
            }
        }
        mLandmarksByDpt = tLandmarks.ToArray();

        // Neighbours are resolved only after every file is read, so links can cross departments.
        foreach (Landmark tMark in mLandmarksByDpt.SelectMany(tPair => tPair.Value)) {
            tMark.SetNeighbours(tLandmarksById);
        }


        yield return null;
    }

    Landmark LoadLandmark(JSONNode pNode) {
        // This position includes the altitude and is used for worldPos. The landmark's own gpsPos
        // from LoadFromJson has altitude 0.
        GPSCoords gpsPos = new GPSCoords(pNode[cCoordsTag][0].AsFloat, pNode[cAltitudeTag].AsFloat, pNode[cCoordsTag][1].AsFloat);
        // The coordinate system's Scale converts the stored neighbour distances.
        Landmark landmark = Landmark.LoadFromJson(pNode, BaseApplication.GetInstance().CoordSystem.Scale);

        landmark.worldPos = worldMng.VerticalProjectPositionsOnTerrain(coordSys.GPSToWorld(gpsPos));

        return landmark;
    }

    IEnumerator CreateLandmarksGroup() {
        mGrpByDpt = new Dictionary<string, LandmarksGroup>();
        foreach (var item in mLandmarksByDpt) {
            var tDepartement = LandmarksGroup.CreateLandmarksGroup(item.Key, item.Value);
            tDepartement.transform.parent = transform;
            mGrpByDpt.Add(item.Key, tDepartement);
            // One group is created per frame, spreading the work across frames.
            yield return null;
        }
    }

    public void UpdateLanguage() {

    }

}
