/*
 * Runs a quadtree terrain as a Unity component. Each frame, Update advances a WorldModuleState
 * machine by one step. The first steps load the quadtree, the materials, the cache manager and the
 * GPU buffers. After that it loops: pick the visible node set around the viewer, have the
 * WorldCacheManager fetch and texture those nodes, then place one pooled patch object per node.
 * All tiles share the summer and winter materials; each tile's LOD and texture-array slot go
 * through one reused MaterialPropertyBlock. GetFinestTileNameAndUVUnder rebuilds tile names from
 * geometry, so altitude queries can read heightmap bytes without a raycast. GPS/world conversion
 * uses Offset and Scale: BaseInit sets Scale and SetLimits sets Offset during cache init, so
 * conversions only give placed results after that step.
 */
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Object = UnityEngine.Object;

namespace Terrain_AutoDDS
{
    /// <summary>
    /// Serves both as world manager and as coordinate system, so callers use this one object for
    /// tile queries, altitude lookups and GPS/world conversion.
    /// </summary>
    public class WorldModule : MonoBehaviour, IWorldManager, ICoordinatesSystem
    {
        /// <summary>
        /// Flipped by the 't' key in Update. While true, PageUp/PageDown change baserng and OnGUI
        /// draws the current value.
        /// </summary>
        public bool debugMode = false;
        /// <summary>
        /// Range for the finest level, copied into ranges[12] by UpdateRanges. BaseInit clamps it
        /// to 1..4 unless the config leaves it at 0, and the debug keys keep it in that range.
        /// </summary>
        float baserng = 2.0f;
        /// <summary>
        /// Factor between the ranges of neighbouring levels: each coarser level gets twice the
        /// range of the finer one.
        /// </summary>
        float steprng = 2.0f;
        /// <summary>
        /// Current step of the Update state machine. Each branch of Update returns the next value,
        /// so only one step runs per frame.
        /// </summary>
        WorldModuleState state;
        public GameObject patch;
        public Transform viewer;
        public int pool;
        /// <summary>
        /// One range per quadtree level 0..12, filled by UpdateRanges and read by
        /// BuildRenderSetOfNode_rec_opt to decide whether a node splits.
        /// </summary>
        public float[] ranges;
        private Texture2D m_NoDataTex;
        private Texture2D m_TreeTexSummer;
        private Texture2D m_TreeTexWinter;
        private Texture2D m_WaterNormal;
        private Cubemap m_CubeMap;
        
        /// <summary>
        /// Quadtree over a 5000 x 5000 area centred on the origin, depth 12, built in BaseInit. Its
        /// root node is named "0".
        /// </summary>
        public QuadTree Qt { get; set; }
        /// <summary>
        /// Pool of instantiated patch objects. Index l shows nodes[l] after UpdateMeshData; the
        /// pool only grows, and surplus entries are deactivated rather than destroyed.
        /// </summary>
        List<GameObject> tiles;
        /// <summary>
        /// List copy of nodeset, rebuilt on each node calculation and handed to the cache and to
        /// the listeners.
        /// </summary>
        List<string> nodes;
        /// <summary>
        /// Set that the recursive node selection fills. Compared with lastNodeset to detect whether
        /// the visible set changed.
        /// </summary>
        HashSet<string> nodeset;
        private int displayedTilesNb;
        /// <summary>
        /// Added to the GPS coordinates before scaling in GPSToWorld; set by SetLimits.
        /// </summary>
        public Vector2 Offset { get; set; }
        /// <summary>
        /// Number of world units per source unit. BaseInit sets it to 1/128, so 128 source units
        /// make one world unit.
        /// </summary>
        public float Scale { get; set; }
        public float noAltitudeValue { get; set; }
        public float fpskept = 1f;
        /// <summary>
        /// Holds the texture arrays, per-node static data and streamed elevation bytes. Created
        /// once in LaunchCacheInit; every altitude and tile query reads from it, so those calls
        /// need cache init to have run.
        /// </summary>
        private WorldCacheManager m_Cache;
        /// <summary>
        /// Chooses which material newly instantiated tiles receive in UpdateMeshData.
        /// </summary>
        private bool isWinter;
        /// <summary>
        /// Shared by every summer tile, so a property set here affects all of them at once.
        /// LaunchCacheInit fills it if it is still empty.
        /// </summary>
        public Material m_SummerMat;
        public Material m_WinterMat;
        /// <summary>
        /// Notified with the new node list only when the visible set changes or a forced update is
        /// pending.
        /// </summary>
        public List<INodeUpdateListener> nodeUpdtListeners;
        /// <summary>
        /// Holds 16000 four-float segments, bound as _Segments on both materials.
        /// </summary>
        private ComputeBuffer segmentsBuffer;
        /// <summary>
        /// Holds 8000 four-int headers, bound as _Headers on both materials.
        /// </summary>
        private ComputeBuffer headersBuffer;
        /// <summary>
        /// Set at the end of BaseInit and polled by WaitForBaseInit.
        /// </summary>
        private bool isQtReady = false;
        /// <summary>
        /// Turns true once the GPU buffers exist, the step before the first node calculation.
        /// </summary>
        private bool isReady = false;
        /// <summary>
        /// Reused for every tile: it is cleared before each tile so no tile inherits another's LOD
        /// or slot.
        /// </summary>
        private MaterialPropertyBlock propBlock;
        private MeshRenderer rendererHolder;
        /// <summary>
        /// Reused by RaycastOnTerrain: cleared at the start of each raycast, then filled with one
        /// entry per entry/exit pair found on a tile.
        /// </summary>
        private List<RaymarchingStruct> raymarchList;

        /// <summary>
        /// Copy of the previous nodeset, taken before the set is rebuilt.
        /// </summary>
        private HashSet<string> lastNodeset;

        #region terrain config
        /// <summary>
        /// Set by Setup and read by SetTree, so Setup must run before SetTree.
        /// </summary>
        private Style currentStyle;
        #endregion

        #region SetNoDataTile
        /// <summary>
        /// Resolves the no-data texture in order: an explicit argument wins, otherwise the current
        /// one is kept, otherwise it is loaded from the "WorldModule" style. Any exception is
        /// swallowed and the materials are left as they were.
        /// </summary>
        public void SetNoDataTile(Texture2D tex = null)
        {
            try
            {
                if (tex != null)
                {
                    m_NoDataTex = tex;
                }

                if (m_NoDataTex == null)
                {
                    m_NoDataTex = Style.GetStyle("WorldModule").GetTexture2D( WorldModuleStyle.NoDataTile,  FilterMode.Trilinear, TextureWrapMode.Clamp);
                }

                if (m_NoDataTex != null)
                {
                    // The texture is loaded with Clamp but switched to Repeat, so it tiles when
                    // sampled outside 0..1.
                    m_NoDataTex.wrapMode = TextureWrapMode.Repeat;

                    if (m_SummerMat && m_SummerMat.HasProperty("_NoDataTex"))
                    {
                        m_SummerMat.SetTexture("_NoDataTex", m_NoDataTex);
                    }
                    if (m_WinterMat && m_WinterMat.HasProperty("_NoDataTex"))
                    {
                        m_WinterMat.SetTexture("_NoDataTex", m_NoDataTex);
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #region SetTree
        /// <summary>
        /// Loads the summer and winter tree textures from currentStyle and binds them as _Tree,
        /// only on materials that declare that property. A missing texture is logged; a null style
        /// throws and the empty catch leaves both materials untouched.
        /// </summary>
        public void SetTree()
        {
            try
            {
                if (m_SummerMat && m_SummerMat.HasProperty("_Tree"))
                {
                        m_TreeTexSummer = currentStyle.GetTexture2D(WorldModuleStyle.tree_summer,  FilterMode.Trilinear, TextureWrapMode.Clamp);
                    if (m_TreeTexSummer != null)
                    {
                        // Repeat replaces the Clamp requested at load, so the tree texture can
                        // tile across the terrain.
                        m_TreeTexSummer.wrapMode = TextureWrapMode.Repeat;
                        m_SummerMat.SetTexture("_Tree", m_TreeTexSummer);


                    }
                    else
                    {
                        Debug.LogError ("La texture «m_TreeTexSummer» est nulle.");
                    }
                }

                if (m_WinterMat && m_WinterMat.HasProperty("_Tree"))
                {
                    m_TreeTexWinter = currentStyle.GetTexture2D(WorldModuleStyle.tree_winter, FilterMode.Trilinear, TextureWrapMode.Clamp);
                    if (m_TreeTexWinter != null)
                    {
                        m_TreeTexWinter.wrapMode = TextureWrapMode.Repeat;
                        m_WinterMat.SetTexture("_Tree", m_TreeTexWinter);
                    }
                    else
                    {
                        Debug.LogError("La texture «m_TreeTexWinter» est nulle.");
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Loads one water normal map from Resources, only if at least one material declares
        /// _BumpMap. The same texture object is bound to both materials, and exceptions are
        /// swallowed.
        /// </summary>
        public void SetWater()
        {
            try
            {
                bool hasSummerBump = m_SummerMat && m_SummerMat.HasProperty("_BumpMap");
                bool hasWinterBump = m_WinterMat && m_WinterMat.HasProperty("_BumpMap");

                if (hasSummerBump || hasWinterBump)
                {
                    // Charger la texture en utilisant Resources.Load
                    m_WaterNormal = Resources.Load("WaterBasicNormals") as Texture2D;

                    if (m_WaterNormal != null)
                    {
                        m_WaterNormal.wrapMode = TextureWrapMode.Repeat;

                        if (hasSummerBump)
                        {
                            m_SummerMat.SetTexture("_BumpMap", m_WaterNormal);
                        }

                        if (hasWinterBump)
                        {
                            m_WinterMat.SetTexture("_BumpMap", m_WaterNormal);
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Renders the scene into a 1024-pixel cubemap and binds it as _CubeTex. It returns at once
        /// when neither material declares that property. Rendering always uses a temporary camera
        /// object, which is destroyed at the end.
        /// </summary>
        public void SetCubeMap()
        {

            if( !m_SummerMat.HasProperty("_CubeTex") && !m_WinterMat.HasProperty("_CubeTex"))
                return;

            if (!m_CubeMap)
            {
                // The cubemap is created on the first call only; later calls render over the same
                // object.
                m_CubeMap = new Cubemap(1024, TextureFormat.ARGB32, true);
                m_CubeMap.filterMode = FilterMode.Trilinear;
            }

            //  delegate to get camera infos
            Camera pCamera = BaseApplication.GetInstance().CameraMgr.GetCamera();
            GameObject pTempGO = null;
            // No application camera: a fresh camera is configured by hand and placed 30 units
            // above the origin.
            if (!pCamera)
            {
                pTempGO = new GameObject("Camera Cube Map tmp");
                pCamera = pTempGO.AddComponent<Camera>();

                pCamera.clearFlags = CameraClearFlags.Skybox;
                pCamera.backgroundColor = new Color(0.1921569f, 0.3019608f, 0.4745098f, 0f);
                pCamera.fieldOfView = 60f;
                pCamera.usePhysicalProperties = false;
                pCamera.nearClipPlane = 0.3f;
                pCamera.farClipPlane = 5000f;
                pCamera.rect = new Rect(Vector2.zero, Vector2.one);
                pCamera.depth = 0f;
                pCamera.renderingPath = RenderingPath.UsePlayerSettings;
                pCamera.useOcclusionCulling = true;
                pCamera.allowDynamicResolution = false;

                pCamera.transform.position = new Vector3(0f, 30f, 0f);
            }
            else
            {
                // An application camera exists: a temporary copy is made, so changing the culling
                // mask below does not alter the real camera.
                pTempGO = new GameObject("Camera Cube Map tmp");
                Camera pTempC = pTempGO.AddComponent<Camera>();
                pTempC.CopyFrom(pCamera);
                pCamera = pTempC;
            }

            // The mask starts with only layer 0 (Default); the Water, Terrain and UI bits are then
            // cleared from it before rendering.
            pCamera.cullingMask = 1;
            pCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Water"));
            pCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("Terrain"));
            pCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("UI"));

            if (pCamera)
            {
                pCamera.transform.position = pCamera.transform.position;
                pCamera.RenderToCubemap(m_CubeMap);
            }

            if (m_CubeMap)
            {
                if (m_SummerMat && m_SummerMat.HasProperty("_CubeTex"))
                {
                    m_SummerMat.SetTexture("_CubeTex", m_CubeMap);
                }
                if (m_WinterMat.HasProperty("_CubeTex"))
                {
                    m_WinterMat.SetTexture("_CubeTex", m_CubeMap);
                }
            }

            // pTempGO is assigned in both branches above, so the temporary camera object is always
            // destroyed here.
            if (pTempGO)
            {
                DestroyImmediate(pTempGO);
            }
        }

        /// <summary>
        /// Return whether the heightmap manager is ready
        /// </summary>
        /// <returns></returns>
        public bool IsReady()
        {
            return isReady;
        }

        private bool forceUpdate = false;
        /// <summary>
        /// Force tile visibility calculation, normally used when quadtree changes (local tile download for example) but the camera
        /// did not move.
        /// </summary>
        public void ForceUpdateTile()
        {
            // Consumed by the next LaunchRenderSetOfNodeCalculation, which notifies the listeners
            // even if the node set did not change.
            forceUpdate = true;
        }

        /// <summary>
        /// When true, the ThreadsReady step skips launching cache threads and jumps straight to
        /// RequestedDataRetrieved.
        /// </summary>
        public bool doNoMore = false;

        /// <summary>
        /// Latest zone arrays passed to RefreshZoneBuffer, kept until the next SetGPUBuffers
        /// uploads them and clears these fields.
        /// </summary>
        private int[] mHeadersBufferFromZoneModule;
        private float[] mDataBufferFromZoneModule;
        /// <summary>
        /// Fixed-size staging arrays (32000 ints, 64000 floats), sized to match the compute buffers
        /// exactly.
        /// </summary>
        private int[] mSaveHeaders;
        private float[] mSaveData;
        public bool setbuffbool = false;

        /// <summary>
        /// Markers that BaseInit creates as children. RaycastOnTerrain moves the entry and exit
        /// dummies to a tile's entry and exit points, and the collision marker to the raymarched
        /// hit.
        /// </summary>
        public Transform selectionEntryDummy;
        public Transform selectionExitDummy;
        public Transform raymarchedCollision;

        #region img stuff

        /// <summary>
        /// Parses a key=value text file into TerrainBoundaries. Unknown keys are ignored, and a
        /// value that is not an integer is logged and set to 0. A non-blank line without exactly
        /// one '=' is logged as a syntax error. Any exception, such as a missing file, returns
        /// null, which makes SetLimits fall back to the config values.
        /// </summary>
        public static TerrainBoundaries? ReadTerrainBoundariesData(string fpath)
        {
            TerrainBoundaries tb = new TerrainBoundaries();
            try
            {
                 using (StreamReader reader = new StreamReader(fpath))
                    {
                         // Splitting on '\n' leaves a trailing '\r' on CRLF files; the Trim calls
                         // below remove it.
                         string[] lines = reader.ReadToEnd().Split('\n');
                         for (int l = 0; l < lines.Length; ++l)
                        {
                                 // "a=b=c" yields three parts and is treated as a syntax error
                                 // rather than taking the first '='.
                                 string[] keyVal = lines[l].Trim().Split('=');
                                 if (keyVal.Length == 2)
                                 {
                                     int v;
                                     switch (keyVal[0].Trim())
                                     {
                                         case "realworld_visible_xmin": if (int.TryParse(keyVal[1].Trim(), out v)) { tb.xmin = v; } else { Debug.LogError("In " + fpath + ": 'realworld_visible_xmin' field could not be parsed"); tb.xmin = 0; } break;
                                         case "realworld_visible_xmax": if (int.TryParse(keyVal[1].Trim(), out v)) { tb.xmax = v; } else { Debug.LogError("In " + fpath + ": 'realworld_visible_xmax' field could not be parsed"); tb.xmax = 0; } break;
                                         case "realworld_visible_ymin": if (int.TryParse(keyVal[1].Trim(), out v)) { tb.ymin = v; } else { Debug.LogError("In " + fpath + ": 'realworld_visible_ymin' field could not be parsed"); tb.ymin = 0; } break;
                                         case "realworld_visible_ymax": if (int.TryParse(keyVal[1].Trim(), out v)) { tb.ymax = v; } else { Debug.LogError("In " + fpath + ": 'realworld_visible_ymax' field could not be parsed"); tb.ymax = 0; } break;
                                         case "fullpyramid_topleft_realworld_xcoord": if (int.TryParse(keyVal[1].Trim(), out v)) { tb.xTopLeft = v; } else { Debug.LogError("In StreamingA" + fpath + " 'fullpyramid_topleft_realworld_xcoord' field could not be parsed"); tb.xTopLeft = 0; } break;
                                         case "fullpyramid_topleft_realworld_ycoord": if (int.TryParse(keyVal[1].Trim(), out v)) { tb.yTopLeft = v; } else { Debug.LogError("In StreamingA" + fpath + " 'fullpyramid_topleft_realworld_ycoord' field could not be parsed"); tb.yTopLeft = 0; } break;
                                         default: break;
                                     }
                                 }
                                 else if (!string.IsNullOrEmpty(lines[l].Trim()))
                                 {
                                     Debug.LogError("Syntax error in boundariesData file : " + lines[l]);
                                 }
                       }
                     }
              }
              catch (Exception e)
              {
                  Debug.LogWarning("boundariesData could not be read:" + e.Message);
                  return null;
              }
              
            return tb;
        }

        #endregion

        /// <summary>
        /// Sets the finest range, then doubles it for each coarser level. With baserng 2:
        /// ranges[12]=2, ranges[11]=4, and so on up to ranges[0]=2·2^12=8192. With baserng 4,
        /// ranges[0]=16384.
        /// </summary>
        private void UpdateRanges() {
            ranges[12] = baserng;
            for (var i = 12 - 1; i >= 0; i--)
                ranges[i] = ranges[i + 1] * steprng;
        }

        #region WorldModuleUnityMethods
        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }
        /// <summary>
        /// The only shown way out of NotInitialized. Update starts the init chain on the next
        /// frame, and the style stored here is what SetTree reads.
        /// </summary>
        public void Setup( Style pStyle)
        {

            state = WorldModuleState.Initializing;
            currentStyle = pStyle;
        }
        public List<string> GetActiveTiles() {
            return nodes;
        }
        /// <summary>
        /// Parks the state machine in NotInitialized until Setup is called. DontDestroyOnLoad keeps
        /// the terrain object across scene loads.
        /// </summary>
        public void Awake()
        {
            state = WorldModuleState.NotInitialized;
            DontDestroyOnLoad(gameObject);
        }




        /// <summary>
        /// Advances the state machine by one step per frame. Init runs once: base init, cache init,
        /// then GPU buffers. The steady loop runs from node selection through cache requests,
        /// threads and texture building to tile placement, which returns to node selection on the
        /// next frame.
        /// </summary>
        public void Update()
        {
            if (state == WorldModuleState.Initializing)
            {
                state = LaunchBaseInit();
            }
            else if (state == WorldModuleState.BaseInitLaunched || state == WorldModuleState.WaitingForBaseInit)
            {
                state = WaitForBaseInit();
            }
            else if (state == WorldModuleState.BaseInitialized)
            {
                state = LaunchCacheInit();
            }
            else if (state == WorldModuleState.CacheInitLaunched || state == WorldModuleState.WaitingForCacheInit)
            {
                state = WaitForCacheInit();
            }
            else if (state == WorldModuleState.CacheInitialized)
            {
                state = InitGPUBuffers();
            }
            else if (state == WorldModuleState.GPUBuffertsInitialized)
            {
                state = WorldModuleState.JustInitialized;
                isReady = true;
            }
            else if (state == WorldModuleState.JustInitialized || state == WorldModuleState.MeshDataJustUpdated)
            {
                state = LaunchRenderSetOfNodeCalculation();
            }
            else if (state == WorldModuleState.NodeListJustComputed)
            {

                // The cache plans its requests from the freshly computed node list, so tiles are
                // only fetched for nodes that are currently visible.
                state = m_Cache.PrepareRequests(nodes);
            }
            else if (state == WorldModuleState.ReadyToRequest)
            {

                state = m_Cache.PrepareThreads();
            }
            else if (state == WorldModuleState.ThreadsReady)
            {
                if (!doNoMore)
                {
                    state = m_Cache.LaunchThreads(1);
                }
                else
                {
                    state = WorldModuleState.RequestedDataRetrieved;
                }
            }
            else if (state == WorldModuleState.ThreadsLaunched || state == WorldModuleState.WaitingForRequestedData)
            {
                state = m_Cache.WaitForRequestedData();
            }
            else if (state == WorldModuleState.RequestedDataRetrieved)
            {
                // Texture creation is capped per frame by maxTileNbrToLoadPerFrame. The cache
                // returns a state that either repeats this step or moves on to TexturesReady.
                state = m_Cache.MakeTexturesFromRetrievedData(Config.Terrain.maxTileNbrToLoadPerFrame);
            }
            else if (state == WorldModuleState.TexturesReady)
            {
                // Order matters: the texture array is updated first, so the texture-array slots
                // UpdateMeshData writes into each tile's property block are already filled.
                // Pending zone buffers are uploaded in between.
                m_Cache.UpdateTextureArray();
                    SetGPUBuffers();
                state = UpdateMeshData();
                state = WorldModuleState.MeshDataJustUpdated;
            }

            // Checked every frame, whatever the state, so debug mode can be toggled at any time.
            if (Input.GetKeyUp("t"))
            {
                debugMode = !debugMode;
            }

            if (debugMode)
            {
                if (Input.GetKeyUp(KeyCode.PageUp))
                {
                    // Steps the finest range up by 1, capped at 4, and rebuilds all levels. For
                    // example 2 becomes 3, which makes ranges[0]=3·4096=12288.
                    baserng = Mathf.Min(baserng + 1f, 4f);
                    UpdateRanges();
                }
                else if (Input.GetKeyUp(KeyCode.PageDown))
                {
                    baserng = Mathf.Max(baserng - 1f, 1f);
                    UpdateRanges();
                }
            }

        }
        #endregion

        #region WorldModuleState

        /// <summary>
        /// StartCoroutine runs this body synchronously up to its single yield. So isQtReady is
        /// already true when LaunchBaseInit returns, and the next frame's WaitForBaseInit advances
        /// at once.
        /// </summary>
        IEnumerator BaseInit()
        {
            propBlock = new MaterialPropertyBlock();
            raymarchList = new List<RaymarchingStruct>();

            // Default no-data texture from StreamingAssets; SetNoDataTile can replace it later.
            m_NoDataTex = TexturesUtils.TextureFromFile(Path.Combine(Application.streamingAssetsPath, "noData.png"), FilterMode.Trilinear, TextureWrapMode.Clamp);
            m_NoDataTex.wrapMode = TextureWrapMode.Repeat;


           


            selectionEntryDummy = new GameObject("SelectionEntryDummy").transform;
            selectionEntryDummy.SetParent(this.transform);
            selectionExitDummy = new GameObject("SelectionExitDummy").transform;
            selectionExitDummy.SetParent(this.transform);
            raymarchedCollision = new GameObject("RaymarchedCollision").transform;
            raymarchedCollision.SetParent(this.transform);

            // A non-empty data file path selects the two-plane patch prefab; otherwise the
            // single-plane one is used.
            if (Config.Terrain.dataFilePath.Length != 0)
            {
                patch = Resources.Load<GameObject>("patch64_10b_2planes");
            }
            else
            {
                patch = Resources.Load<GameObject>("patch64_10b");
            }


            Scale = 1f / 128f;
            
            nodeset = new HashSet<string>();
            nodes = new List<string>();
            tiles = new List<GameObject>(512);

            // The root node extends 2500 from the origin in x and z. This matches rootNodeSize in
            // GetFinestTileNameAndUVUnder and the ±2500 used in SetLimits.
            var bounds = new Bounds(Vector3.zero, new Vector3(5000, 1f, 5000));
            var maxdepth = 12;
            var maxactnodes = 1000;
            Qt = new QuadTree(bounds, maxdepth, maxactnodes);
            // maxdepth + 1 entries, one per level from 0 to 12, which is why UpdateRanges starts
            // at index 12.
            ranges = new float[maxdepth + 1];
            // A config value of 0 means "use the default" of 2; any other value is clamped into
            // 1..4.
            if (Config.Terrain.rangeForFinestLOD == 0)
                baserng = 2.0f;
            else
                baserng = Mathf.Clamp(Config.Terrain.rangeForFinestLOD, 1f, 4f);
            UpdateRanges();

            nodeUpdtListeners = new List<INodeUpdateListener>();
            isQtReady = true;
            yield return null;
        }

        WorldModuleState LaunchBaseInit()
        {
            StartCoroutine(BaseInit());
            return WorldModuleState.BaseInitLaunched;
        }


        /// <summary>
        /// Returns WaitingForBaseInit until BaseInit has built the quadtree, then BaseInitialized.
        /// </summary>
        public WorldModuleState WaitForBaseInit()
        {
            if (!isQtReady)
            {
                return WorldModuleState.WaitingForBaseInit;
            }
            return WorldModuleState.BaseInitialized; // just base init done
        }

        /// <summary>
        /// Copies the forest texture scale/offset and the tessellation factor from ReadForestConfig
        /// onto whichever materials declare those properties.
        /// </summary>
        private void SetupForestConfig() {
            ForestConfig conf = ReadForestConfig();
            if ( m_SummerMat.HasProperty( "_TillingOffsetData" ) ) {
                    m_SummerMat.SetVector("_TillingOffsetData", conf.m_ScaleOffset);
            }
            if ( m_WinterMat.HasProperty( "_TillingOffsetData" ) ) {
                    m_WinterMat.SetVector("_TillingOffsetData", conf.m_ScaleOffset);
            }

            if ( m_SummerMat.HasProperty( "_Tess" ) ) {
                    m_SummerMat.SetFloat("_Tess", conf.m_Tess);
            }
            if ( m_WinterMat.HasProperty( "_Tess" ) ) {
                    m_WinterMat.SetFloat("_Tess", conf.m_Tess);
            }
        }

        /// <summary>
        /// Copies the parsed water settings onto both materials. Each lambda checks that a property
        /// exists before setting it, so shader variants without water properties are left alone.
        /// </summary>
        private void SetupWaterConfig() {
            WaterConfig conf = ReadWaterConfig();
            Action<Material> TrySetF = (Material material) => {
                if ( material.HasProperty( "_TillingOffsetData" ) ) {
                        material.SetVector("_TillingOffsetData", conf.m_ScaleOffset);
                }
                if ( material.HasProperty( "_WaveCenterAX" ) ) {
                        material.SetFloat("_WaveCenterAX", conf.m_WaveCenterA.x);
                }
                if ( material.HasProperty( "_WaveCenterAY" ) ) {
                        material.SetFloat("_WaveCenterAY", conf.m_WaveCenterA.y);
                }
                if ( material.HasProperty( "_WaveCenterBX" ) ) {
                        material.SetFloat("_WaveCenterBX", conf.m_WaveCenterB.x);
                }
                if ( material.HasProperty( "_WaveCenterBY" ) ) {
                        material.SetFloat("_WaveCenterBY", conf.m_WaveCenterB.y);
                }
                if ( material.HasProperty( "_WaveCenterCX" ) ) {
                        material.SetFloat("_WaveCenterCX", conf.m_WaveCenterC.x);
                }
                if ( material.HasProperty( "_WaveCenterCY" ) ) {
                        material.SetFloat("_WaveCenterCY", conf.m_WaveCenterC.y);
                }
            };
            TrySetF(m_SummerMat);
            TrySetF(m_WinterMat);

            Action<Material> TrySetSeaManager = (Material material) => {
                if ( material.HasProperty( "_Depth" ) ) {
                    material.SetFloat("_Depth", conf.m_SeaDepth);
                }
                if ( material.HasProperty( "_horizonColor" ) ) {
                    material.SetColor("_horizonColor", conf.m_SeaColor);
                }
                // The depth colour map and its factor are only set when the texture actually
                // loaded, so a missing file keeps the shader's defaults for both.
                if ( material.HasProperty("_Texture_BeauFond") && conf.m_SeaDepthColorMap != null ) {
                    material.SetTexture("_Texture_BeauFond", conf.m_SeaDepthColorMap);
                }
                if ( material.HasProperty("_Factor_BeauFond") && conf.m_SeaDepthColorMap != null ) {
                    material.SetFloat("_Factor_BeauFond", conf.m_SeaDepthColorMapFactor);
                }
            };
            TrySetSeaManager(m_SummerMat);
            TrySetSeaManager(m_WinterMat);

            Action<Material> TrySetSeaColorManager = (Material material) => {
                // With no waves, wave start is pinned to 1 and wavelength to 0.0001. Otherwise the
                // configured wavelength and start are used; speed and the other beach values are
                // set either way.
                if ( conf.m_NoWave && material.HasProperty( "_BeachWaveStart" ) && material.HasProperty( "_WaveLenght" ) ) {
                        material.SetFloat("_BeachWaveStart", 1.0f);
                        material.SetFloat("_WaveLenght", 0.0001f);
                }

                    if ( !conf.m_NoWave && material.HasProperty( "_WaveLenght" ) ) {
                        material.SetFloat("_WaveLenght", conf.m_WaveLenght);
                    }
                    if ( material.HasProperty( "_BeachWaveSpeed" ) ) {
                        material.SetFloat("_BeachWaveSpeed", conf.m_BeachWaveSpeed);
                    }
                    if ( !conf.m_NoWave && material.HasProperty( "_BeachWaveStart" ) ) {
                        material.SetFloat("_BeachWaveStart", conf.m_BeachWaveStart);
                    }
                    if ( material.HasProperty( "_BeachOrientationPerturbation" ) ) {
                        material.SetFloat("_BeachOrientationPerturbation", conf.m_BeachOrientationPerturbation);
                    }
                    if ( material.HasProperty( "_BeachWaveCenterMaxDistance" ) ) {
                        material.SetFloat("_BeachWaveCenterMaxDistance", conf.m_BeachWaveCenterMaxDistance);
                    }
                    if ( material.HasProperty( "_BeachMaxSizeWaveCenter" ) ) {
                        material.SetInt("_BeachMaxSizeWaveCenter", conf.m_BeachMaxSizeWaveCenter);
                    }
            };
            TrySetSeaColorManager(m_SummerMat);
            TrySetSeaColorManager(m_WinterMat);

            Action<Material> TrySetSeaLevelManager = (Material material) => {
                if ( material.HasProperty( "_DeltaLittoralSeaLevel" ) ) {
                    material.SetFloat("_DeltaLittoralSeaLevel", conf.m_DeltaLittoralSeaLevel);
                }
            };
            TrySetSeaLevelManager(m_SummerMat);
            TrySetSeaLevelManager(m_WinterMat);
        }

        /// <summary>
        /// Creates the cache on the first call and chooses the summer and winter shaders. Bigger
        /// heightmaps (side 67) get forest/water variants when the cache has a data texture;
        /// otherwise plain 67 shaders are used, and legacy 65 terrain always gets the legacy pair.
        /// It then binds the cache's textures, reads the boundaries to set Offset and _Limits, and
        /// starts the cache's static-data coroutine.
        /// </summary>
        WorldModuleState LaunchCacheInit()
        {
            if (m_Cache == null)
            {
                m_Cache = new WorldCacheManager(Config.Terrain.minmaxfilepath,
                                                Config.Terrain.mntDataPath,
                                                Config.Terrain.rgbDataPath,
                                                Config.Terrain.tagDataPath,
                                                Config.Terrain.mntNodataFilePath,
                                                Config.Terrain.rgbNodataFilePath,
                                                Config.Terrain.dataFilePath
                                                );
            }

            TerrainBoundaries? tBounds = null;
            // A heightmap side of 67 is the newer terrain format; anything else takes the legacy
            // branch.
            if (m_Cache.mntSideSize == 67) // new terrain
            {
                // here depending on the configuration we choose the summer and winter shaders
                BaseApplication pApp = BaseApplication.GetInstance();
                bool hasForest = pApp.WorldMng.HasForest();
                bool hasWater  = pApp.WorldMng.HasWater();
                
                // Materials already assigned are kept. If Shader.Find finds nothing, the material
                // stays empty and the plain fallback below fills it.
                if(hasForest && hasWater && m_Cache.dataText != null)
                {
                    if (!m_SummerMat)
                    {
                        Shader summerShader = Shader.Find("Unlit/height_67x67_forest_water");
                        if (summerShader)
                            m_SummerMat = new Material(summerShader);
                    }

                    if (!m_WinterMat)
                    {
                        Shader winterShader = Shader.Find("Unlit/height_snowy_67x67_forest_water");
                        if (winterShader)
                            m_WinterMat = new Material(winterShader);
                    }
                }
                else
                if(hasWater && m_Cache.dataText != null)
                {
                    if (!m_SummerMat)
                    {
                        Shader summerShader = Shader.Find("Unlit/height_67x67_water");
                        if (summerShader)
                            m_SummerMat = new Material(summerShader);
                    }

                    if (!m_WinterMat)
                    {
                        Shader winterShader = Shader.Find("Unlit/height_snowy_67x67_water");
                        if (winterShader)
                            m_WinterMat = new Material(winterShader);
                    }
                }
                else
                if(hasForest && m_Cache.dataText != null)
                {
                    if (!m_SummerMat)
                    {
                        Shader summerShader = Shader.Find("Unlit/height_67x67_forest");
                        if (summerShader)
                            m_SummerMat = new Material(summerShader);
                    }

                    if (!m_WinterMat)
                    {
                        Shader winterShader = Shader.Find("Unlit/height_snowy_67x67_forest");
                        if (winterShader)
                            m_WinterMat = new Material(winterShader);
                    }
                }

                // Fallback for every case above that left a material empty, including terrain with
                // no forest or water.
                if (!m_SummerMat)
                {
                    Shader summerShader = Shader.Find("Unlit/height_67x67");
                    if (summerShader)
                        m_SummerMat = new Material(summerShader);
                }

                if (!m_WinterMat)
                {
                    Shader winterShader = Shader.Find("Unlit/height_snowy_67x67");
                    if (winterShader) {
                        m_WinterMat = new Material(winterShader);
                        // Hack in shader variant to avoid shader variant multiple compilation
                        if ( !Directory.Exists( Config.Terrain.tagDataPath ) ) {
                            m_WinterMat.SetInt( "_HasClassif", 0 );
                        }
                        else {
                            m_WinterMat.SetInt( "_HasClassif", 1 );
                        }
                    }
                }

                // Each snow value is optional; a null leaves the shader's own default for that
                // property.
                if ( m_WinterMat != null ) {
                    var snowGradientLength = Config.Terrain.GetSnowGradientLength();
                    var snowHeightThreshold = Config.Terrain.GetSnowHeightThreshold();
                    var snowDarkness = Config.Terrain.GetSnowDarkness();
                    if (snowGradientLength != null ) {
                        m_WinterMat.SetFloat( "_SnowGradientLength", (float) snowGradientLength );
                    }
                    if (snowHeightThreshold != null ) {
                        m_WinterMat.SetFloat( "_SnowHeightThreshold", (float) snowHeightThreshold );
                    }
                    if (snowDarkness != null ) {
                        m_WinterMat.SetFloat( "_SnowDarkness", (float) snowDarkness );
                    }
                }
            }
            else // legacy terrain
            {
                // The legacy branch always creates new materials, replacing any that were assigned
                // in the inspector.
                m_SummerMat = new Material(Shader.Find("Unlit/height_legacy_65x65"));
                m_WinterMat = new Material(Shader.Find("Unlit/height_snowy_65x65"));
            }

            m_SummerMat.enableInstancing = false;
            m_WinterMat.enableInstancing = false;

            // Each cache texture is bound only when the cache built it and the material declares
            // the property. The tag texture goes to the winter material only.
            if (m_Cache.rgbTextureArray != null)
            {
                if (m_SummerMat.HasProperty("_MainTex"))
                {
                    m_SummerMat.SetTexture("_MainTex", m_Cache.rgbTextureArray);
                }

                if (m_WinterMat.HasProperty("_MainTex"))
                {
                    m_WinterMat.SetTexture("_MainTex", m_Cache.rgbTextureArray);
                }
            }
            
            if (m_Cache.tagTextureArray != null && m_WinterMat.HasProperty("_TagTex"))
            {
                m_WinterMat.SetTexture("_TagTex", m_Cache.tagTextureArray);
            }
            
            if (m_Cache.heightmapTextureArray != null)
            {
                if (m_SummerMat.HasProperty("_HTextures"))
                {
                    m_SummerMat.SetTexture("_HTextures", m_Cache.heightmapTextureArray);
                }

                if (m_WinterMat.HasProperty("_HTextures"))
                {
                    m_WinterMat.SetTexture("_HTextures", m_Cache.heightmapTextureArray);
                }
            }


            if (m_NoDataTex != null)
            {
                if (m_SummerMat.HasProperty("_NoDataTex"))
                {
                    m_SummerMat.SetTexture("_NoDataTex", m_NoDataTex);
                }

                if (m_WinterMat.HasProperty("_NoDataTex"))
                {
                    m_WinterMat.SetTexture("_NoDataTex", m_NoDataTex);
                }
            }




            // The data texture is what triggers reading the forest and water config; both readers
            // fall back to defaults when their path is empty.
            if ( m_Cache.dataText != null ) {
                if (m_SummerMat.HasProperty("_Data"))
                {
                    m_SummerMat.SetTexture("_Data", m_Cache.dataText);
                }

                if (m_WinterMat.HasProperty("_Data"))
                {
                    m_WinterMat.SetTexture("_Data", m_Cache.dataText);
                }
                
                SetupForestConfig();
                SetupWaterConfig();
            }


            // Boundaries are read after the materials exist, because SetLimits writes _Limits into
            // both of them.
            tBounds = ReadTerrainBoundariesData(Config.Terrain.boundariesFilePath);
            SetLimits(tBounds);

            // Static data is built as a coroutine; WaitForCacheInit polls m_Cache.isReady until it
            // finishes.
            StartCoroutine(m_Cache.BuildStaticData());

            return WorldModuleState.CacheInitLaunched;
        }

        /// <summary>
        /// Derives Offset so that the boundaries' top-left coordinate maps to world (-2500, 2500),
        /// the quadtree's minimum-x, maximum-z corner. Example: top-left (100000, 200000); dimTmp =
        /// (-320000, 320000); Offset = (-420000, 120000). GPSToWorld then gives
        /// x=(100000-420000)/128=-2500 and z=(200000+120000)/128=2500. _Limits is set as (xmin,
        /// xmax, zmin, zmax) in world units.
        /// </summary>
        public void SetLimits(TerrainBoundaries? tBounds ) {
            if (tBounds != null)
            {
                Vector2 limTopLeft = new Vector2(((TerrainBoundaries)tBounds).xTopLeft, ((TerrainBoundaries)tBounds).yTopLeft);
                Vector2 dimTmp = new Vector2(-2500, 2500) / Scale;
                Offset = (limTopLeft - dimTmp) * -1;

                // conversion en coordonnées worlds
                Vector3 mi = GPSToWorld(new GPSCoords(((TerrainBoundaries)tBounds).xmin, ((TerrainBoundaries)tBounds).ymin));
                
                Vector3 ma = GPSToWorld(new GPSCoords(((TerrainBoundaries)tBounds).xmax , ((TerrainBoundaries)tBounds).ymax));
                
                Vector4 limits = new Vector4(mi.x, ma.x, mi.z, ma.z);

                m_SummerMat.SetVector("_Limits", limits);
                m_WinterMat.SetVector("_Limits", limits);
            }
            else
            {
                // With no boundaries file, the offset comes from the config top-left, and the
                // limits are taken from the config as they are.
                Vector2 topLeft = Config.Terrain.TerrainOffset;
                Vector2 dimTmp = new Vector2(-2500, 2500) / Scale;
                Offset = (topLeft - dimTmp) * -1;
                Vector4 limits = Config.Terrain.TerrainLimits;
                m_SummerMat.SetVector("_Limits", limits);
                m_WinterMat.SetVector("_Limits", limits);
            }
        }

        /// <summary>
        /// Returns WaitingForCacheInit until the cache reports ready, then CacheInitialized.
        /// </summary>
        public WorldModuleState WaitForCacheInit()
        {
            if (!m_Cache.isReady) //if tree and tex2Darray have been generated
            {
                return WorldModuleState.WaitingForCacheInit;
            }
            return WorldModuleState.CacheInitialized;
        }
        

        #endregion

        #region Render Stuff
        
        /// <summary>
        /// Rebuilds the visible node set from the root, starting with the root's diagonal
        /// half-extent: extents 2500 give sqrt(2·2500²)≈3535.5. Listeners receive the new list only
        /// when the set differs from the previous one or a forced update is pending.
        /// </summary>
        WorldModuleState LaunchRenderSetOfNodeCalculation()
        {
            if (Qt != null)
            {
                // The old set is copied before clearing, because nodeset is reused and the change
                // test below needs the previous contents.
                lastNodeset = new HashSet<string>(nodeset);
                nodeset.Clear();
                var len = Qt.GetAABB("0").extents.x;
                var diagLength = Mathf.Sqrt(2f * (len * len));
                var lvl = 0;
                BuildRenderSetOfNode_rec_opt("0", lvl, diagLength, viewer.position, viewer.forward);
            }
            else
            {
                Debug.LogError("BuildRenderSetOfNode: Null QuadTree Error");
            }

            nodes = new List<string>(nodeset);
            
            if(!nodeset.SetEquals(lastNodeset) || forceUpdate)
            {
                forceUpdate = false;
                // update raymarching structures
                for (int i = 0; i < nodeUpdtListeners.Count; i++)
                {
                    nodeUpdtListeners[i].UpdateActiveNodes(nodes);
                }
            }

            return WorldModuleState.NodeListJustComputed;
        }

        /// <summary>
        /// Staging arrays and compute buffers are sized to match: 16000 float4 hold 64000 floats
        /// and 8000 int4 hold 32000 ints. Both buffers are bound to both materials.
        /// </summary>
        WorldModuleState InitGPUBuffers()
        {
            mSaveData = new float[64000];
            mSaveHeaders = new int[32000];

            segmentsBuffer = new ComputeBuffer(16000, sizeof(float) * 4);
            headersBuffer = new ComputeBuffer(8000, sizeof(int) * 4);
            
            m_WinterMat.SetBuffer("_Segments", segmentsBuffer);
            m_WinterMat.SetBuffer("_Headers", headersBuffer);
            m_SummerMat.SetBuffer("_Segments", segmentsBuffer);
            m_SummerMat.SetBuffer("_Headers", headersBuffer);

            return WorldModuleState.GPUBuffertsInitialized;
        }

        /// <summary>
        /// Copies pending zone arrays into the staging arrays and uploads them. An incoming array
        /// longer than 64000 floats or 32000 ints makes Array.Copy throw. Staging entries past the
        /// incoming length keep their previous values. Clearing the fields afterwards makes each
        /// RefreshZoneBuffer upload only once.
        /// </summary>
        WorldModuleState SetGPUBuffers()
        {
            if(mHeadersBufferFromZoneModule != null && mDataBufferFromZoneModule != null)
            {
                Array.Copy(mDataBufferFromZoneModule, mSaveData, mDataBufferFromZoneModule.Length); 
                Array.Copy(mHeadersBufferFromZoneModule, mSaveHeaders, mHeadersBufferFromZoneModule.Length);
                
                headersBuffer.SetData(mSaveHeaders);
                segmentsBuffer.SetData(mSaveData);


                mHeadersBufferFromZoneModule = null;
                mDataBufferFromZoneModule = null;
            }
            return WorldModuleState.GPUBuffertsJustSet;
        }

        WorldModuleState WorldModuleStateUpdateMeshData()
        {
            return WorldModuleState.MeshDataJustUpdated;
        }

        /// <summary>
        /// Stores references only; the upload happens at the next TexturesReady step through
        /// SetGPUBuffers.
        /// </summary>
        public void RefreshZoneBuffer(int[] pHeaderBuffer, float[] pDataBuffer)
        {
            mHeadersBufferFromZoneModule = pHeaderBuffer;
            mDataBufferFromZoneModule = pDataBuffer;
        }

        /// <summary>
        /// Fits the tile's BoxCollider vertically to the node's altitude range, converted to world
        /// units by dividing by 128. Example: min 1280 and max 2560 give a centre 15 above the tile
        /// and a height of 10. When the node has no static data or no heightmap on disk, the
        /// collider keeps whatever the pooled tile had.
        /// </summary>
        void SetTileAABB(GameObject tile, string nodeIdent) {
            Vector3 boundsCenter = Vector3.zero;
            Vector3 boundsSize = new Vector3(10.0f, 0.0f, 10.0f);
            if (m_Cache.nodeStaticDataDict.ContainsKey(nodeIdent))
            {
                var stat = m_Cache.nodeStaticDataDict[nodeIdent];
                if (stat.heightmapExistsOnDisk)
                {
                    boundsCenter = tile.transform.InverseTransformPoint(tile.transform.position + new Vector3(0f, (float)stat.maxAltitude / 128f + (float)stat.minAltitude / 128f, 0f) / 2f);
                    boundsSize = new Vector3(boundsSize.x, (float)stat.maxAltitude / 128f - (float)stat.minAltitude / 128f, boundsSize.z);
                    if (boundsSize.x < 0 || boundsSize.y < 0 || boundsSize.z < 0)
                    {
                        boundsSize = Vector3.zero;
                        Debug.LogError("Error : bad minmax values for : " + nodeIdent + " (" + stat.minAltitude + ", " + stat.maxAltitude + "). Setting bounds to zero");
                    }

                    // An unknown maximum altitude gets 20 extra units of height, so the box is
                    // never flat.
                    if (stat.maxAltitude == NodeStaticData.cUnknownAltitude)
                    {   // avoid zero bounds size on not-processed nodes, to no trigger huge framerate drop 
                        boundsSize += Vector3.up * 20;
                    }

                    tile.GetComponent<BoxCollider>().center = boundsCenter;
                    tile.GetComponent<BoxCollider>().size = boundsSize;
                }
            }
        }

        
        /// <summary>
        /// Gives node l the pooled tile l: position at the node centre, horizontal scale a tenth of
        /// the node size, LOD level and texture-array slot in the property block, collider fitted
        /// to altitude. Tiles beyond the node count are deactivated, so the number of active tiles
        /// equals nodes.Count.
        /// </summary>
        WorldModuleState UpdateMeshData()
        {
            displayedTilesNb = 0;

            int l = 0;
            for (; l < nodes.Count; l++)
            {
                propBlock.Clear();
                Bounds bounds = Qt.GetAABB(nodes[l]);
                int level = Qt.GetLevel(nodes[l]);
                
                if (tiles.Count <= l) {
                    tiles.Add(Instantiate(patch, bounds.center, Quaternion.identity));
					// Layer 8 is the layer RaycastOnTerrain filters on when picking tile hits.
					tiles[l].layer = 8;
					tiles[l].transform.SetParent(transform);
                    if (isWinter){ 
                        tiles[l].GetComponent<MeshRenderer>().material = m_WinterMat;
                    }
                    else{
                        tiles[l].GetComponent<MeshRenderer>().material = m_SummerMat;
                    }
                }

                tiles[l].SetActive(value: true);
                tiles[l].transform.position = bounds.center;
                // A tenth of the node size pairs with the 10-unit footprint SetTileAABB gives the
                // collider. For example, a node 39.0625 wide gets scale 3.90625.
                tiles[l].transform.localScale = new Vector3(bounds.size.x * 0.1f, 1f, bounds.size.z * 0.1f);
                propBlock.SetFloat("_TrueLOD", (float)level);
                // The node ident becomes the object name; GetTileNameUnder and RaycastOnTerrain
                // rely on this to identify tiles.
                tiles[l].name = nodes[l];
                SetTileAABB(tiles[l], nodes[l]);
                if (m_Cache.ident2texarrayMapper.ContainsKey(nodes[l]))
                {
                    propBlock.SetFloat("_TexArrayIdx", (float)m_Cache.ident2texarrayMapper[nodes[l]]);
                }
                else
                {
                    // A node the cache has not mapped yet samples slot 0 of the texture array.
                    propBlock.SetFloat("_TexArrayIdx", 0);
                }
                ++displayedTilesNb;

                tiles[l].GetComponent<MeshRenderer>().SetPropertyBlock(propBlock);
            }

            for (int j = l; j < tiles.Count; j++)
            {
                tiles[j].SetActive(false);
            }

            return WorldModuleState.MeshDataJustUpdated; // Done
        }

        /// <summary>
        /// Lowers the viewer by the node's maximum altitude in world units, then asks the quadtree
        /// for the squared distance. A node without static data uses -1000, which lifts the viewer
        /// by 1000 and so makes the node count as farther away.
        /// </summary>
        float SqrCameraNodeDistance_opt(string node, Vector3 viewPos)
        {
            float node_max_y = -1000;
            if (m_Cache.nodeStaticDataDict.ContainsKey(node))
            {
                node_max_y = (float)m_Cache.nodeStaticDataDict[node].maxAltitude / 128f;
            }
            var vp = viewPos - (Vector3.up * node_max_y);
            return Qt.SqrDistance(node, vp);
        }

        /// <summary>
        /// Adds a node whole to the render set, or recurses into its four children. A node is kept
        /// whole when it is a leaf, when its centre lies at least one diagonal behind the viewer,
        /// or when the viewer is outside the next level's range. Each node ends up either in
        /// nodeset or replaced by its children.
        /// </summary>
        void BuildRenderSetOfNode_rec_opt(string node, int nodeLvl, float diagLength, Vector3 viewPos, Vector3 viewForward)
        {
            var ab = Qt.GetAABB(node);
            var sqrDist = SqrCameraNodeDistance_opt(node, viewPos);

            // Transform.forward is unit length, so the dot product is the node centre's signed
            // distance along the view. At the root, a centre 4000 behind gives -4000 ≤ -3535.5,
            // and the root is kept unsplit.
            if (Qt.IsLeaf(node) || Vector3.Dot(ab.center - viewPos, viewForward) <= -diagLength)
            {
                nodeset.Add(node);
                return;
            }

            // The current level's range is checked first, then the next level's range, which is
            // half as large, decides the split. With baserng 2, a level-0 node splits within 4096
            // and a level-11 node only within 2.
            float r = ranges[nodeLvl];
            if (sqrDist <= r * r)
            {
                var nextLvl = nodeLvl + 1;
                var nextR = ranges[nextLvl];
                if (sqrDist <= nextR * nextR)
                {
                    // Each child spans half the parent's extent, so its diagonal is half as long
                    // too.
                    var hDiagLenth = diagLength * 0.5f;
                    for (var i = 0; i < 4; i++)
                        BuildRenderSetOfNode_rec_opt(Qt.GetChild(node, i), nextLvl, hDiagLenth, viewPos, viewForward);
                }
                else
                    nodeset.Add(node);
            }
            else
                nodeset.Add(node);
        }

        public void RegisterForActiveTilesNotification(INodeUpdateListener listener)
        {
            nodeUpdtListeners.Add(listener);
        }
        #endregion
        #region Cartography
        /// <summary>
        /// Casts straight down from 10000 above on the Terrain layer and returns the name of the
        /// collider hit, which for a tile is its node ident. Returns "" when nothing is hit.
        /// </summary>
        public string GetTileNameUnder(Vector3 pos)
        {
            RaycastHit vHitRef;
            int groundLayer = LayerMask.GetMask("Terrain");

            if (Physics.Raycast(pos + Vector3.up * 10000, -Vector3.up, out vHitRef, Mathf.Infinity, groundLayer))
            {
                return vHitRef.collider.name;
            }

            return "";
        }

        /// <summary>
        /// Find the finest leaf under pos and compute its uv texture coordinates
        /// </summary>
        /// <returns></returns>
        public TileNameAndUV GetFinestTileNameAndUVUnder(Vector3 pos)
        {
            // Walks down from the root by comparing the point with each node centre, without
            // touching colliders. There are 11 halvings from 2500 down to 5000/2048=2.44140625, so
            // the 12-character name has root '0' followed by 11 quadrant digits. Digits: 0 =
            // west-north, 1 = west-south, 2 = east-north, 3 = east-south; north means greater z,
            // and a point on a centre line goes east or south. The UV is the point's position
            // inside the last chosen child, measured from that child's minimum corner.
            var finestNode = 5000.0f / 2048.0f;
            var nTileName = new StringBuilder("000000000000", 12);
            float localX = pos.x;
            float localY = pos.z;

            float nodeCenterX = 0;
            float nodeCenterY = 0;
            float rootNodeSize = 2500.0f;
            var nodeSize = rootNodeSize;
            var prevNodeSize = 2 * rootNodeSize;
            var lvl = 0;
            var xy = new float[2];

            var parentNodeCornerX = 0f;
            var parentNodeCornerY = 0f;

            while (nodeSize >= finestNode)
            {
                ++lvl;
                prevNodeSize = nodeSize;
                nodeSize *= 0.5f;
                // Example: point (1000, -1000) at the root goes east and south, digit '3'. The
                // child's minimum corner is (0, -2500), so the UV at this level is (1000/2500,
                // 1500/2500) = (0.4, 0.6).
                if (localX < nodeCenterX)
                {   // West
                    parentNodeCornerX = nodeCenterX - prevNodeSize;
                    if (localY > nodeCenterY)
                    {   // North
                        parentNodeCornerY = nodeCenterY;
                        nTileName[lvl] = '0';
                        nodeCenterY += nodeSize;
                    }
                    else
                    {   // South
                        parentNodeCornerY = nodeCenterY - prevNodeSize;
                        nTileName[lvl] = '1';
                        nodeCenterY -= nodeSize;
                    }
                    nodeCenterX -= nodeSize;
                }
                else
                {   // East
                    parentNodeCornerX = nodeCenterX;
                    if (localY > nodeCenterY)
                    {   // North
                        parentNodeCornerY = nodeCenterY;
                        nTileName[lvl] = '2';
                        nodeCenterY += nodeSize;
                    }
                    else
                    {   // South
                        parentNodeCornerY = nodeCenterY - prevNodeSize;
                        nTileName[lvl] = '3';
                        nodeCenterY -= nodeSize;
                    }
                    nodeCenterX += nodeSize;
                }
                // The UV is recomputed at every level, so only the finest child's coordinates
                // survive the loop.
                xy[0] = (localX - parentNodeCornerX) / prevNodeSize;
                xy[1] = (localY - parentNodeCornerY) / prevNodeSize;
            }
            return new TileNameAndUV(nTileName.ToString(), xy[0], xy[1]);
        }

        /// <summary>
        /// Returns the finest-level name for each point, always at full depth whatever LOD is
        /// currently displayed.
        /// </summary>
        public string[] GetNonLODTileNameUnder(List<Vector3> pos)
        {
            string[] nTileName = new string[pos.Count];

            for (var p = 0; p < nTileName.Length; ++p)
            {
                nTileName[p] = GetFinestTileNameAndUVUnder(pos[p]).name;
            }

            return nTileName;
        }

        /// <summary>
        /// The raycast hit is turned into 0..1 coordinates across the hit tile's collider
        /// footprint. Example: tile at x=100 with a 39.0625-wide box and a hit at x=100 gives
        /// 19.53/39.06 = 0.5. Returns (0,0) when nothing is hit.
        /// </summary>
        public Vector2 GetTileTexCoordsUnder(Vector3 pos)
        {   // Returns the pos texture coordinates under which tile, on a scale from 0 to 1 


            RaycastHit vHitRef;
            int groundLayer = LayerMask.GetMask("Terrain");

            if (Physics.Raycast(pos + Vector3.up * 10000, -Vector3.up, out vHitRef, Mathf.Infinity, groundLayer))
            {
                Transform tile = vHitRef.transform;
                Vector3 colliderSize = vHitRef.collider.gameObject.GetComponent<BoxCollider>().size;
                Vector3 boxDims = new Vector3(colliderSize.x * tile.localScale.x, colliderSize.y * tile.localScale.y, colliderSize.z * tile.localScale.z);
                Vector3 localPos = vHitRef.point - tile.position + (boxDims * 0.5f);

                Vector2 retval = new Vector2(localPos.x / boxDims.x, localPos.z / boxDims.z);
                return retval;
            }

            return Vector2.zero;
        }

        /// <summary>
        /// When nothing is hit, the default RaycastHit is returned as it is, so callers must check
        /// its collider.
        /// </summary>
        public RaycastHit GetRaycastHitFromTileUnder(Vector3 pos)
        {
            RaycastHit vHitRef;
            int groundLayer = LayerMask.GetMask("Terrain");
            Physics.Raycast(pos + Vector3.up * 10000, -Vector3.up, out vHitRef, Mathf.Infinity, groundLayer);

            return vHitRef;
        }

        /// <summary>
        /// Same result as GetAltitudeFromGround on each point, using the raycast-based single-point
        /// version one point at a time.
        /// </summary>
        public float[] GetAltitudeFromGround_deprec(Vector3[] pos)
        {
            float[] alts = new float[pos.Length];
            for (var i = 0; i < pos.Length; i++)
            {
                alts[i] = GetAltitudeFromGround(pos[i]);
            }

            return alts;
        }

        /// <summary>
        /// Height of each point above the terrain, using VerticalProjectPositionsOnTerrain, which
        /// reads heightmap files instead of raycasting.
        /// </summary>
        public float[] GetAltitudeFromGround(Vector3[] pos)
        {
            float[] alts = new float[pos.Length];
            var terrainHitPoints = VerticalProjectPositionsOnTerrain(pos);
            for (var i = 0; i < pos.Length; ++i)
            {
                alts[i] = (pos[i].y - terrainHitPoints[i].y);
            }

            return alts;
        }

        /// <summary>
        /// Finds the tile and UV by raycast, then reads one 16-bit sample from the cache's streamed
        /// elevation bytes. Returns pos.y unchanged, as if the ground were at 0, when the tile or
        /// its data is missing.
        /// </summary>
        public float GetAltitudeFromGround(Vector3 pos)
        {


            Vector2 tileTexCoord = GetTileTexCoordsUnder(pos);
            var node = GetTileNameUnder(pos);
            if (m_Cache.nodeStaticDataDict.ContainsKey(node) && m_Cache.nodeStreamedElevationDataDict.ContainsKey(node))
            {
                var heightsByteArray = m_Cache.nodeStreamedElevationDataDict[node];
                if (m_Cache.mntSideSize == 67)
                {
                    // The 67-wide grid skips a one-sample border. Example: UV (0.5, 0.5) gives row
                    // 33, column 33, index 33·67+33=2244, byte offset 4488. A raw value of 12000
                    // gives 12000/6-1000=1000, and /128 = 7.8125 world units.
                    var ix = ((int)(64f - (tileTexCoord.y * 64f) + 1)) * 67 + (int)((tileTexCoord.x * 64f) + 1);
                    return pos.y - ((System.BitConverter.ToUInt16(heightsByteArray, ix * 2) / 6f - 1000f) / 128f);
                }
                else
                {
                    // Legacy 65-wide grid with no border and no /6 step: raw 1128 gives
                    // (1128-1000)/128 = 1 world unit. Rows count down from the top as v grows.
                    var ix = ((int)(64f - (tileTexCoord.y * 64f)) * 65) + (int)(tileTexCoord.x * 64f);
                    return pos.y - ((System.BitConverter.ToUInt16(heightsByteArray, ix * 2) - 1000f) / 128f);
                }
            }
            return pos.y;
        }

        /// <summary>
        /// Altitude of the terrain under each point, divided by the application coordinate system's
        /// Scale.
        /// </summary>
        public float[] GetTerrainAltitudeUnder(Vector3[] pos)
        {
            float[] alts = new float[pos.Length];
            var terrainHitPoints = VerticalProjectPositionsOnTerrain(pos);
            for (var i = 0; i < pos.Length; ++i)
            {
                alts[i] = terrainHitPoints[i].y / BaseApplication.GetInstance().CoordSystem.Scale;
            }

            return alts;

        }
        /// <summary>
        /// Same sampling as GetAltitudeFromGround, but returns the ground height itself. Negative
        /// heights are clamped to 0, and a missing tile or missing data gives 0.
        /// </summary>
        public float GetTerrainAltitudeUnder(Vector3 pos)
        {
            Vector2 tileTexCoord = GetTileTexCoordsUnder(pos);
    
            var node = GetTileNameUnder(pos);
            float terrainAlt = 0;
            if (m_Cache.nodeStaticDataDict.ContainsKey(node) && m_Cache.nodeStreamedElevationDataDict.ContainsKey(node))
            {
                var heightsByteArray = m_Cache.nodeStreamedElevationDataDict[node];
                if (m_Cache.mntSideSize == 67)
                {
                    var ix = ((int)(64f - (tileTexCoord.y * 64f) + 1)) * 67 + (int)((tileTexCoord.x * 64f) + 1);
                    terrainAlt =((System.BitConverter.ToUInt16(heightsByteArray, ix * 2) / 6f - 1000f) / 128f);
                }
                else
                {
                    var ix = ((int)(64f - (tileTexCoord.y * 64f)) * 65) + (int)(tileTexCoord.x * 64f);
                    terrainAlt = ((System.BitConverter.ToUInt16(heightsByteArray, ix * 2) - 1000f) / 128f);
                }

                if (terrainAlt < 0)
                {
                    terrainAlt = 0;
                }
            }

            return terrainAlt;
        }

        public float GetMaxAltitude() {
            return m_Cache.maxAltitude;
        }

        public float GetMinAltitude() {
            return m_Cache.minAltitude;
        }
        
        
        /// <summary>
        /// Returns the raw static maximum of the tile under pos (not divided by 128), or
        /// cUnknownAltitude when no tile with static data is found.
        /// </summary>
        public int GetTerrainMaxAltitudeUnder(Vector3 pos)
        {


            var node = GetTileNameUnder(pos);
            var terrainMaxAlt = NodeStaticData.cUnknownAltitude;
            if (m_Cache.nodeStaticDataDict.ContainsKey(node))
                terrainMaxAlt = m_Cache.nodeStaticDataDict[node].maxAltitude;

            return terrainMaxAlt;
        }

        /// <summary>
        /// Projects every point onto the terrain by finest-level tile name and UV, reading
        /// heightmap files from disk. The dictionary keeps each file's bytes for the length of the
        /// call, so points sharing a tile read it only once. Heights below 0, and tiles without
        /// data or without a file on disk, give y = 0.
        /// </summary>
        public Vector3[] VerticalProjectPositionsOnTerrain(Vector3[] pos)
        {

            Dictionary<string, byte[]> dict = new Dictionary<string, byte[]>();
            Vector3[] retval = new Vector3[pos.Length];
            for (var i = 0; i < pos.Length; i++)
            {
                var nameAndUV = GetFinestTileNameAndUVUnder(pos[i]);
                string name = nameAndUV.name;
                int index;
                if (m_Cache.mntSideSize == 67)
                {
                    index = ((int)(64f - (nameAndUV.uv[1] * 64f) + 1)) * 67 + (int)((nameAndUV.uv[0] * 64f) + 1);
                }
                else
                {
                    index = ((int)(64f - nameAndUV.uv[1] * 64f)) * 65 + (int)((nameAndUV.uv[0] * 64f));
                }
                if (dict.ContainsKey(name)) // the node file has already been read
                {
                    if (m_Cache.mntSideSize == 67)
                    {
                        retval[i] = new Vector3(pos[i].x, (System.BitConverter.ToUInt16(dict[name], index * 2) / 6f - 1000f) / 128f, pos[i].z); //in meters
                    }
                    else
                    {
                        retval[i] = new Vector3(pos[i].x, (System.BitConverter.ToUInt16(dict[name], index * 2) - 1000f) / 128f, pos[i].z); //in meters
                    }

                    if (retval[i].y < 0)
                    {
                        retval[i] = new Vector3(retval[i].x, 0, retval[i].z);
                    }
                }
                else if (m_Cache.nodeStaticDataDict.ContainsKey(name))
                {   // if the node file was not present in Config.Terrain.mntDataPath, this test will fail.
                    if (m_Cache.nodeStaticDataDict[name].heightmapExistsOnDisk)
                    {
                        string pth = m_Cache.nodeStaticDataDict[name].hPath;
                        dict.Add(name, File.ReadAllBytes(pth));
                        if (m_Cache.mntSideSize == 67)
                        {
                            retval[i] = new Vector3(pos[i].x, (System.BitConverter.ToUInt16(dict[name], index * 2) / 6f - 1000f) / 128f, pos[i].z); //in meters
                        }
                        else
                        {
                            retval[i] = new Vector3(pos[i].x, (System.BitConverter.ToUInt16(dict[name], index * 2) - 1000f) / 128f, pos[i].z); //in meters
                        }
                        if (retval[i].y < 0)
                        {
                            retval[i] = new Vector3(retval[i].x, 0, retval[i].z);
                        }
                    }
                    else
                    {
                      retval[i] = new Vector3(pos[i].x, 0, pos[i].z); //in meters
                    }

                }
                else
                {
                    retval[i] = new Vector3(pos[i].x, 0, pos[i].z); //in meters
                }
            }
            return retval;
        }

        /// <summary>
        /// Single-point version of the projection above; it reads the tile's heightmap file on
        /// every call, with no caching.
        /// </summary>
        public Vector3 VerticalProjectPositionsOnTerrain(Vector3 pos)
        {

            Vector3 retval;

            var nameAndUV = GetFinestTileNameAndUVUnder(pos);
            string name = nameAndUV.name;
            int index;
            if (m_Cache.mntSideSize == 67)
            {
                index = ((int)(64f - (nameAndUV.uv[1] * 64f) + 1)) * 67 + (int)((nameAndUV.uv[0] * 64f) + 1);
            }
            else
            {
                index = ((int)(64f - nameAndUV.uv[1] * 64f)) * 65 + (int)((nameAndUV.uv[0] * 64f));
            }

            if (m_Cache.nodeStaticDataDict.ContainsKey(name))
            {   // if the node file was not present in Config.Terrain.mntDataPath, this test will fail.
                if (m_Cache.nodeStaticDataDict[name].heightmapExistsOnDisk)
                {
                    string pth = m_Cache.nodeStaticDataDict[name].hPath;
                    
                    byte[] currentHeightsByteArray = File.ReadAllBytes(pth);
                    if (m_Cache.mntSideSize == 67) {
                            retval = new Vector3(pos.x, (System.BitConverter.ToUInt16(currentHeightsByteArray, index * 2)/6f - 1000f) / 128f, pos.z); //in meters
                    }else{
                            retval = new Vector3(pos.x, (System.BitConverter.ToUInt16(currentHeightsByteArray, index * 2) - 1000f) / 128f, pos.z); //in meters
                    }
                    if (retval.y < 0)
                    {
                        retval = new Vector3(retval.x, 0, retval.z);
                    }
                }
                else
                {
                    retval = new Vector3(pos.x, 0, pos.z); //in meters
                }

            }
            else
            {
                retval = new Vector3(pos.x, 0, pos.z); //in meters
            }

            return retval;
        }
        #endregion
        #region Imports
        #region Tranformations
        public Vector2 GetOffset()
        {
            return Offset;
        }

        public float GetScale()
        {
            return Scale;
        }

        /*
         * Apparently this method is used to convert in world coordinates the GPS coordinates of objects belonging to ALL layers from Geoserver
         * for plugins, AFAIK
         */
        public Vector3 GPSToWorld(GPSCoords gpsCoords)
        {
            // Longitude maps to x and latitude to z. Altitude is scaled too, so 128 source units
            // of altitude become 1 world unit.
            Vector3 v3 = Vector3.zero;
            v3.x = gpsCoords.longitude + Offset.x;
            v3.y = gpsCoords.altitude;
            v3.z = gpsCoords.latitude + Offset.y;
            return v3 * Scale;
        }

        public Vector3[] GPSToWorld(GPSCoords[] gpsCoordsArray)
        {
            Vector3[] v3array = new Vector3[gpsCoordsArray.Length];
            for (var i = 0; i < gpsCoordsArray.Length; i++)
            {
                v3array[i] = GPSToWorld(gpsCoordsArray[i]);
            }
            return v3array;
        }

        /// <summary>
        /// Inverse of GPSToWorld: divides by Scale, then subtracts Offset from x and z.
        /// </summary>
        public GPSCoords WorldToGPS(Vector3 worldPosition)
        {
            return new GPSCoords(worldPosition.x / Scale - Offset.x, worldPosition.y / Scale, worldPosition.z / Scale - Offset.y);
        }

        public GPSCoords[] WorldToGPS(Vector3[] worldPositions)
        {
            GPSCoords[] gpsCoordsArray = new GPSCoords[worldPositions.Length];
            for (var i = 0; i < worldPositions.Length; i++)
            {
                gpsCoordsArray[i] = WorldToGPS(worldPositions[i]);
            }
            return gpsCoordsArray;
        }

        /// <summary>
        /// The int is cast to WorldMode, and values that match no case do nothing.
        /// </summary>
        public void SetMode(int pMode)
        {
            switch ((WorldMode)pMode)
            {
                case WorldMode.Active:
                    // Default
                    Activate();
                    break;

                case WorldMode.Desactive:
                    Deactivate();
                    break;

                case WorldMode.Summer:
                    SetSummerMode();
                    break;


                case WorldMode.Winter:
                    SetWinterMode();
                    break;


            }
        }

        #endregion

        #region Winter
        /// <summary>
        /// Sets the snow altitude and smoothing on the winter material and assigns it to every
        /// pooled tile, active or not. isWinter makes tiles created later start in winter as well.
        /// </summary>
        public void SetWinterCover(float altitude, float smooth)
        {
            m_WinterMat.SetFloat("_SnowCover", altitude);
            m_WinterMat.SetFloat("_SnowCoverSmooth", smooth);
       
            for (var i = 0; i < tiles.Count; i++) {
                tiles[i].GetComponent<MeshRenderer>().material = m_WinterMat;
            }
            isWinter = true;
        }

        /// <summary>
        /// Does nothing when already in winter; otherwise swaps every pooled tile to the winter
        /// material.
        /// </summary>
        public void SetWinterMode()
        {
            if (!isWinter)
            {
                for (var i = 0; i < tiles.Count; i++)
                {
                    tiles[i].GetComponent<MeshRenderer>().material = m_WinterMat;         
                }
              
                isWinter = true;
                Debug.Log("winter is coming");
            }
        }

        /// <summary>
        /// Always reassigns the summer material to every pooled tile, even when already in summer.
        /// </summary>
        public void SetSummerMode()
        {
            isWinter = false;
            for (var i = 0; i < tiles.Count; i++) {
                tiles[i].GetComponent<MeshRenderer>().material = m_SummerMat;
            }
            
        }
        #endregion


        /// <summary>
        /// Returns the live pool itself, including deactivated tiles beyond the current node count.
        /// </summary>
        public List<GameObject> GetTiles()
        {
            return tiles;
        }

        /// <summary>
        /// Walks the segments in order and samples stepNumber points from each start toward its
        /// end, excluding the end. The first point less than epsilon above ground is returned,
        /// moved back half a step. Example: length 8 and 40 steps give a step of 0.2; a hit at step
        /// 10 (2.0 along) returns the point 1.9 along. With no hit, the last segment's end and tile
        /// are returned.
        /// </summary>
        public RaymarchingResultStruct RaymarchTiles(List<RaymarchingStruct> tilesToRaymarch, float epsilon, int stepNumber)
        {
            for(int i = 0; i < tilesToRaymarch.Count; ++i )
            {
                RaymarchingStruct segment = tilesToRaymarch[i];
                string tileName = segment.tileGameObject.name;
                Vector3 start = segment.start;
                Vector3 dir = segment.end - start;
                Vector3 direction = dir.normalized;
                float localStep = dir.magnitude / stepNumber;

                float startAlt = GetAltitudeFromGround(start);
                // A start point already at or below the threshold is returned as is, with no
                // marching.
                if (startAlt < epsilon)
                {
                    return new RaymarchingResultStruct(tilesToRaymarch[i].tileGameObject,start);
                }

                for (int stepIt = 0; stepIt < stepNumber; ++stepIt)
                {
                    Vector3 probePoint = start + direction * stepIt * localStep;
                    if (GetAltitudeFromGround(probePoint) < epsilon)
                    {
                        return new RaymarchingResultStruct(tilesToRaymarch[i].tileGameObject,probePoint+direction*localStep*-0.5f);
                    }
                }
            }

            if(tilesToRaymarch.Count>0)
                return new RaymarchingResultStruct(tilesToRaymarch[tilesToRaymarch.Count-1].tileGameObject, tilesToRaymarch[tilesToRaymarch.Count - 1].end);

            return new RaymarchingResultStruct();
        }

        /// <summary>
        /// Both compute buffers are released on quit; they are created in InitGPUBuffers.
        /// </summary>
        private void OnApplicationQuit()
        {
            segmentsBuffer.Release();
            headersBuffer.Release();
        }


        /// <summary>
        /// Same as the three-argument overload, discarding the tile that was hit.
        /// </summary>
        public bool RaycastOnTerrain(Ray ray, out Vector3 collisionPoint)
        {
            return RaycastOnTerrain(ray, out collisionPoint, out GameObject tmp);
        }

        /// <summary>
        /// Finds where the ray enters each layer-8 tile box, sorted from nearest to farthest. A
        /// reverse ray cast from 10000 along the direction finds the same-named tile's exit point.
        /// Each entry/exit pair becomes a segment, and raymarching the segments with epsilon 0 and
        /// 40 steps finds the surface. Segments are only built while selectionExitDummy exists.
        /// </summary>
        public bool RaycastOnTerrain(Ray ray, out Vector3 collisionPoint, out GameObject tile)
        {
            Vector3 entryPoint = ray.origin;

            int layerMask = LayerMask.GetMask("Terrain");
            {
                RaycastHit[] hits = Physics.RaycastAll(ray, 10000, layerMask, QueryTriggerInteraction.Ignore);
                System.Array.Sort<RaycastHit>(hits, CompareHits);
                raymarchList.Clear();

                for (int i = 0; i < hits.Length; ++i)
                {
                    if (hits[i].transform.gameObject.layer == 8)
                    {
                        if (selectionEntryDummy != null)
                        {
                            selectionEntryDummy.position = hits[i].point;
                        }

                        if (selectionExitDummy != null)
                        {
                            Vector3 startPoint = ray.GetPoint(10000);
                            Vector3 dir = ray.direction * (-1);

                            RaycastHit[] inhits = Physics.RaycastAll(new Ray(startPoint, dir), 10000, layerMask, QueryTriggerInteraction.Ignore);
                            if (inhits.Length != 0)
                            {
                                for (int k = 0; k < inhits.Length; ++k)
                                {
                                    // Tiles are matched by name, so every reverse hit on the same
                                    // tile adds its own segment.
                                    if (inhits[k].transform.gameObject.name == hits[i].transform.gameObject.name)
                                    {
                                        selectionExitDummy.position = inhits[k].point;
                                        raymarchList.Add(new RaymarchingStruct(hits[i].transform.gameObject, hits[i].point, inhits[k].point));
                                    }
                                }
                            }
                        }
                    }
                }

                // raymarch terrain

                RaymarchingResultStruct rrs = RaymarchTiles(raymarchList, 0f, 40);

                collisionPoint = Vector3.zero;
                tile = null;
                if (rrs.tileGameObject != null)
                {
                    raymarchedCollision.position = rrs.point;
                    collisionPoint = rrs.point;
                    tile = rrs.tileGameObject;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Sorts hits by ascending distance, so RaycastOnTerrain raymarches the nearest tile first.
        /// </summary>
        public int CompareHits(RaycastHit x, RaycastHit y)
        {
            return x.distance.CompareTo(y.distance);
		}

        /// <summary>
        /// Starts from a tessellation of 4 and overrides the scale, offset and tessellation from
        /// key=value lines. Lines starting with '#' are comments. A missing file is logged and
        /// Debug.Break pauses the editor; the reader then throws, the catch logs it, and the
        /// defaults are returned.
        /// </summary>
        private ForestConfig ReadForestConfig() {
                float tesselation = 4.0f;

                ForestConfig retval = new ForestConfig(tesselation);

            if (Config.Terrain.forestConfigPath != "")
            {
                string filepath = Path.Combine(new string[] { Config.Terrain.forestConfigPath });
                try { 
                    if (!File.Exists(filepath)){
                        Debug.LogError("No ConfigurationManager.forestConfigPath defined ! ");
                        Debug.Break();
                    }

                    using (StreamReader reader = new StreamReader(filepath))
                    {
                        string[] lines = reader.ReadToEnd().Split('\n');

                        for (int l = 0; l < lines.Length; ++l)
                        {
                            string[] keyVal = lines[l].Trim().Split('=');
                            if (keyVal.Length == 2)
                            {
                                float v = 0.0f;
                                // The '.' is swapped for the current culture's decimal separator,
                                // so "1.5" still parses as 1.5 under a culture that uses a comma.
                                string f = keyVal[1].Trim().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                                switch (keyVal[0].Trim())
                                {
                                    case "forest_scale_x": if (float.TryParse(f, out v)) { retval.m_ScaleOffset.x = v; } else { Debug.LogError(filepath + ": 'forest_scale_x' field could not be parsed"); } break;
                                    case "forest_scale_y": if (float.TryParse(f, out v)) { retval.m_ScaleOffset.y = v; } else { Debug.LogError(filepath + ": 'forest_scale_y' field could not be parsed"); } break;
                                    case "forest_offset_x": if (float.TryParse(f, out v)) { retval.m_ScaleOffset.z = v; } else { Debug.LogError(filepath + ": 'forest_offset_x' field could not be parsed"); } break;
                                    case "forest_offset_y": if (float.TryParse(f, out v)) { retval.m_ScaleOffset.w = v; } else { Debug.LogError(filepath + ": 'forest_offset_y' field could not be parsed"); } break;
                                    case "tesselation": if (float.TryParse(f, out v)) { retval.m_Tess = v; } else { Debug.LogError(filepath + ": 'tesselation' field could not be parsed"); } break;
                                    default: break;
                                }
                            }
                            else
                            {
                                string tmp = lines[l].Trim();
                                if (!string.IsNullOrEmpty(tmp) && tmp[0] != '#')
                                {
                                    Debug.LogError("Syntax error in " + filepath + ": " + lines[l]);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(filepath + " could not be read:");
                    Debug.LogError(e.Message);
                }
            }

            return retval;
        }
        /// <summary>
        /// Uses the path as given when the file exists; otherwise it resolves the path against the
        /// terrain folder.
        /// </summary>
        private string GetTerranFilePath( string path ) {
            string filePath = path;
            if ( !File.Exists( filePath ) ) {
                filePath = new FileInfo( Path.Combine( Config.Terrain.GetFolderPath(), filePath ) ).FullName;
            }
            return filePath;
        }

        /// <summary>
        /// Reads water settings over defaults built with defaultOcean. Floats go through the
        /// culture-adjusted string, while the colour and file path use the raw value. Comment and
        /// blank handling match ReadForestConfig.
        /// </summary>
        private WaterConfig ReadWaterConfig()
        {
                WaterConfig retval = new WaterConfig(defaultOcean: true);

                if (Config.Terrain.waterConfigPath != "")
                {
                    string filepath = Path.Combine(new string[] { Config.Terrain.waterConfigPath });
                    try { 
                        if (!File.Exists(filepath)){
                            Debug.LogError("ConfigurationManager.waterConfigPath n'est pas défini!");
                            Debug.Break();
                        }

                        using (StreamReader reader = new StreamReader(filepath))
                        {
                            string[] lines = reader.ReadToEnd().Split('\n');

                            for (int l = 0; l < lines.Length; ++l)
                            {
                                string[] keyVal = lines[l].Trim().Split('=');
                                if (keyVal.Length == 2)
                                {
                                    float v = 0.0f;
                                    string f = keyVal[1].Trim().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
                                    string r = keyVal[1].Trim();
                                    switch (keyVal[0].Trim())
                                    {
                                        case "scale_x": if (float.TryParse(f, out v)) { retval.m_ScaleOffset.x = v; } else { Debug.LogError(filepath + ": 'scale_x' ce champ n'a peu être parsé."); } break;
                                        case "scale_y": if (float.TryParse(f, out v)) { retval.m_ScaleOffset.y = v; } else { Debug.LogError(filepath + ": 'scale_y' ce champ n'a peu être parsé."); } break;
                                        case "offset_x": if (float.TryParse(f, out v)) { retval.m_ScaleOffset.z = v; } else { Debug.LogError(filepath + ": 'offset_x' ce champ n'a peu être parsé."); } break;
                                        case "offset_y": if (float.TryParse(f, out v)) { retval.m_ScaleOffset.w = v; } else { Debug.LogError(filepath + ": 'offset_y' ce champ n'a peu être parsé."); } break;
                                        case "_WaveCenterAX": if (float.TryParse(f, out v)) { retval.m_WaveCenterA.x = v; } else { Debug.LogError(filepath + ": '_WaveCenterAX' ce champ n'a peu être parsé."); } break;
                                        case "_WaveCenterAY": if (float.TryParse(f, out v)) { retval.m_WaveCenterA.y = v; } else { Debug.LogError(filepath + ": '_WaveCenterAY' ce champ n'a peu être parsé."); } break;
                                        case "_WaveCenterBX": if (float.TryParse(f, out v)) { retval.m_WaveCenterB.x = v; } else { Debug.LogError(filepath + ": '_WaveCenterBX' ce champ n'a peu être parsé."); } break;
                                        case "_WaveCenterBY": if (float.TryParse(f, out v)) { retval.m_WaveCenterB.y = v; } else { Debug.LogError(filepath + ": '_WaveCenterBY' ce champ n'a peu être parsé."); } break;
                                        case "_WaveCenterCX": if (float.TryParse(f, out v)) { retval.m_WaveCenterC.x = v; } else { Debug.LogError(filepath + ": '_WaveCenterCX' ce champ n'a peu être parsé."); } break;
                                        case "_WaveCenterCY": if (float.TryParse(f, out v)) { retval.m_WaveCenterC.y = v; } else { Debug.LogError(filepath + ": '_WaveCenterCY' ce champ n'a peu être parsé."); } break;
                                        case "_NoWave": 
                                            if (float.TryParse(f, out v)) {
                                                // A value above 0.5 turns waves off. The max
                                                // wave-centre size is zeroed here, and the
                                                // _BeachMaxSizeWaveCenter case also zeroes it, so
                                                // either key order ends at 0.
                                                retval.m_NoWave = ( v > 0.5f );
                                                // If there is no waves, ignore _BeachMaxSizeWaveCenter
                                                if ( retval.m_NoWave ) {
                                                    retval.m_BeachMaxSizeWaveCenter = 0;
                                                }
                                            } else { 
                                                Debug.LogError(filepath + ": '_NoWave' ce champ n'a peu être parsé."); 
                                            } 
                                            break;
                                        case "_SeaDepth": if (float.TryParse(f, out v)) { retval.m_SeaDepth = v; } else { Debug.LogError(filepath + ": '_SeaDepth' ce champ n'a peu être parsé."); } break;
                                        case "_SeaColor": 
                                            Color c;
                                            // The alpha is always forced to 73/255, both for a
                                            // parsed colour and for the fixed fallback used when
                                            // parsing fails.
                                            if ( ColorUtility.TryParseHtmlString( r, out c ) ) {
                                                retval.m_SeaColor = c; 
                                                // Hack from MapEditor15 to hide white rendering
                                                retval.m_SeaColor.a = 73.0f / 255.0f;
                                            }
                                            else { 
                                                retval.m_SeaColor = new Color( 0.09f, 0.169f, 0.239f, 73.0f / 255.0f );
                                            } 
                                            break;
                                        case "_SeaDepthColorMap":
                                            // A relative path is tried against the terrain folder;
                                            // a missing file is logged and the colour map stays
                                            // unset.
                                            string f2 = GetTerranFilePath( r );
                                            if ( File.Exists( f2 ) ) {
                                                retval.m_SeaDepthColorMap = TexturesUtils.TextureFromFile( f2, FilterMode.Trilinear, TextureWrapMode.Clamp );
                                            } else {
                                                Debug.LogError(filepath + ": '" + f2 + "' le fichier n'existe pas.");
                                            } 
                                            break;
                                        case "_SeaDepthColorMapFactor": if (float.TryParse(f, out v)) { retval.m_SeaDepthColorMapFactor = v; } else { Debug.LogError(filepath + ": '_SeaDepthColorMapFactor' ce champ n'a peu être parsé."); } break;
                                        case "_WaveLenght": if (float.TryParse(f, out v)) { retval.m_WaveLenght = v; } else { Debug.LogError(filepath + ": '_WaveLenght' ce champ n'a peu être parsé."); } break;
                                        case "_BeachWaveStart": if (float.TryParse(f, out v)) { retval.m_BeachWaveStart = v; } else { Debug.LogError(filepath + ": '_BeachWaveStart' ce champ n'a peu être parsé."); } break;
                                        case "_BeachWaveSpeed": if (float.TryParse(f, out v)) { retval.m_BeachWaveSpeed = v; } else { Debug.LogError(filepath + ": '_BeachWaveSpeed' ce champ n'a peu être parsé."); } break;
                                        case "_BeachOrientationPerturbation": if (float.TryParse(f, out v)) { retval.m_BeachOrientationPerturbation = v; } else { Debug.LogError(filepath + ": '_BeachOrientationPerturbation' ce champ n'a peu être parsé."); } break;
                                        case "_BeachWaveCenterMaxDistance": if (float.TryParse(f, out v)) { retval.m_BeachWaveCenterMaxDistance = v; } else { Debug.LogError(filepath + ": '_BeachWaveCenterMaxDistance' ce champ n'a peu être parsé."); } break;
                                        case "_BeachMaxSizeWaveCenter": 
                                            if ( retval.m_NoWave ) {
                                                retval.m_BeachMaxSizeWaveCenter = 0;
                                            }
                                            else {
                                                // Rounded up to an int: 2.1 becomes 3.
                                                if (float.TryParse(f, out v)) { retval.m_BeachMaxSizeWaveCenter = (int) Math.Ceiling( v ); } else { Debug.LogError(filepath + ": '_BeachMaxSizeWaveCenter' ce champ n'a peu être parsé."); }
                                            }
                                            break;
                                        case "_DeltaLittoralSeaLevel": if (float.TryParse(f, out v)) { retval.m_DeltaLittoralSeaLevel = v; } else { Debug.LogError(filepath + ": '_DeltaLittoralSeaLevel' ce champ n'a peu être parsé."); } break;
                                        default: break;
                                    }
                                }
                                else
                                {
                                    string tmp = lines[l].Trim();
                                    if (!string.IsNullOrEmpty(tmp) && tmp[0] != '#')
                                    {
                                        Debug.LogError("Erreur de syntaxe dans le fichier " + filepath + " à la ligne " + lines[l] + ".");
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(filepath + " ne peut être lu:");
                        Debug.LogError(e.Message);
                    }
                }
                return retval;
        }

        /// <summary>
        /// True only when the cache has a data texture and the forest config path is non-empty and
        /// points to an existing file.
        /// </summary>
        public bool HasForest() {
            var path = Path.Combine(new string[] { Config.Terrain.forestConfigPath });
            return m_Cache.dataText != null && path.Length != 0 && File.Exists( path );
        }

        /// <summary>
        /// Same test as HasForest, applied to the water config path.
        /// </summary>
        public bool HasWater() {
            var path = Path.Combine(new string[] { Config.Terrain.waterConfigPath });
            return m_Cache.dataText != null && path.Length != 0 && File.Exists( path );
        }

        /// <summary>
        /// In debug mode, draws a box near the right edge of the screen showing the current
        /// baserng.
        /// </summary>
        private void OnGUI()
        {
            if (debugMode)
            {
                GUI.Box(new Rect(Screen.width - 320, 510, 300, 50), "Terrain debug");
                GUI.Label(new Rect(Screen.width - 300, 530, 200, 40), "baserng (PgUp/PgDwn)= " + baserng.ToString());
            }

        }
        #endregion
    }
}
