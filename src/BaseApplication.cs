/*
 * Starts the kiosk app in a fixed order inside the Start coroutine. It loads the configuration,
 * downloads content, loads styles and a language, builds the camera and terrain, and waits for the
 * terrain to be ready. It then places the camera over the kiosk position, sets up data and media,
 * lets the subclass build its interface, and creates the modules named in the configuration by
 * reflection. Only after StartApp does Update begin forwarding UpdateModule to modules that have
 * no Update of their own. Awake publishes the single instance that GetInstance and GetModule read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Racine de l'application : démarrage (paramètres, téléchargement du contenu et des styles, styles, langues, terrain
/// et caméra, données, médias, interface, modules)
/// puis accès global aux gestionnaires et aux modules.
/// </summary>
public abstract class BaseApplication : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so GetInstance returns null until an instance has woken, and the last one to
    /// wake after that.
    /// </summary>
    private static BaseApplication mInstance;

    /// <summary>
    /// Filled in configuration order by SetupModules; GetModule returns the first module of that
    /// order matching T.
    /// </summary>
    private readonly List<IModule> mModules = new List<IModule>();
    // Les modules sans Update propre (CamRotatorModule, LandmarkModule, MinimapModule en ont une, qui les met à jour).
    private readonly List<IModule> mUpdatedModules = new List<IModule>();
    /// <summary>
    /// Set only after StartApp finishes, so modules are never updated while setup is still running.
    /// </summary>
    private bool mStarted = false;

    public Canvas MainCanvas { get; protected set; }
    public MenuManager MenuMgr { get; protected set; }
    public CameraManager CameraMgr { get; protected set; }
    public Displayer3D Disp3D { get; protected set; }
    public IWorldManager WorldMng { get; protected set; }
    public ICoordinatesSystem CoordSystem { get; protected set; }
    public TouchManager TouchMng { get; protected set; }

    public List<IModule> Modules
    {
        get { return mModules; }
    }

    public static BaseApplication GetInstance()
    {
        return mInstance;
    }

    /// <summary>
    /// Le module de ce type s'il est activé par la configuration.
    /// </summary>
    public static bool GetModule<T>(out T pModule)
    {
        // Before Awake, or when no module is a T, pModule is default(T) and the result is false.
        if (mInstance != null)
        {
            foreach (IModule lModule in mInstance.mModules)
            {
                if (lModule is T)
                {
                    pModule = (T)lModule;
                    return true;
                }
            }
        }
        pModule = default(T);
        return false;
    }

    protected abstract void InitApp();

    protected abstract IEnumerator StartApp();

    protected virtual void Awake()
    {
        mInstance = this;
    }

    private IEnumerator Start()
    {
        Config.Load();
        yield return StartCoroutine(DataDownloader.Setup());
        Style.LoadStyles();
        // The first configured language wins; with none configured, the current language is kept.
        LanguageManager.Load(Config.Flux.GetLanguages().Count > 0 ? Config.Flux.GetLanguages()[0] : LanguageManager.CurrentLanguage);

        CameraMgr = new GameObject("CameraRig").AddComponent<CameraManager>();
        MonoBehaviour lWorld;
        if (Config.Terrain.manualWorld)
        {
            lWorld = new GameObject("World").AddComponent<ManualWorld>();
        }
        else
        {
            Terrain_AutoDDS.WorldModule lWorldModule = new GameObject("World").AddComponent<Terrain_AutoDDS.WorldModule>();
            lWorldModule.viewer = CameraMgr.transform;
            lWorld = lWorldModule;
        }
        // The world component must implement both interfaces, or these casts throw
        // InvalidCastException.
        WorldMng = (IWorldManager)lWorld;
        CoordSystem = (ICoordinatesSystem)lWorld;
        LoadingManager.SetInfo("Chargement du terrain");
        WorldMng.Setup(Style.GetStyle("WorldModule"));
        // Polls once per frame; nothing below runs until the terrain reports ready.
        while (!WorldMng.IsReady())
        {
            yield return null;
        }
        // The kiosk position is converted to world space, then dropped onto the terrain, and the
        // camera jumps there without animation.
        Vector3 lHere = WorldMng.VerticalProjectPositionsOnTerrain(CoordSystem.GPSToWorld(Config.Other.TabCoord));
        CameraMgr.GoTo(CameraMgr.CenteringCoordsOn(new Vector3[] { lHere }), false);

        yield return StartCoroutine(DataManager.GetInstance().Setup());
        yield return StartCoroutine(MediaManager.GetInstance().Setup());

        Disp3D = new GameObject("Displayer3D").AddComponent<Displayer3D>();
        TouchMng = gameObject.AddComponent<TouchManager>();
        // MenuMgr.Setup is called right after, so MenuMgr must be assigned by the time InitApp
        // returns.
        InitApp();
        MenuMgr.Setup();

        yield return StartCoroutine(SetupModules());

        yield return StartCoroutine(StartApp());
        LoadingManager.SetInfo("Application prête");
        mStarted = true;
        MenuMgr.NavigateTo("/");
    }

    /// <summary>
    /// Crée et prépare les modules que la configuration active, nommés par leur classe.
    /// </summary>
    private IEnumerator SetupModules()
    {
        List<DataNode> lNodes = DataManager.GetInstance().GetAllNode(LanguageManager.CurrentLanguage);
        foreach (KeyValuePair<string, bool> lActivation in Config.Modules.GetActivations())
        {
            // The key must name a type in this assembly that is both an IModule and a
            // MonoBehaviour; disabled, unknown or other types are skipped silently.
            Type lType = typeof(BaseApplication).Assembly.GetType(lActivation.Key);
            if (!lActivation.Value || lType == null || !typeof(IModule).IsAssignableFrom(lType) || !typeof(MonoBehaviour).IsAssignableFrom(lType))
            {
                continue;
            }
            IModule lModule = (IModule)new GameObject(lActivation.Key).AddComponent(lType);
            mModules.Add(lModule);
            // A module whose type has its own Update method is left to Unity; the rest are driven
            // by this class's Update.
            if (lType.GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
            {
                mUpdatedModules.Add(lModule);
            }
            LoadingManager.SetInfo("Chargement du module " + lActivation.Key);
            // Modules are set up one after another, each receiving the same node list in the
            // current language.
            yield return StartCoroutine(lModule.Setup(Style.GetStyle(lActivation.Key), lNodes, LanguageManager.CurrentLanguage));
        }
    }

    protected virtual void Update()
    {
        // Returns early during startup, so UpdateModule never runs before every module's Setup has
        // completed.
        if (!mStarted)
        {
            return;
        }
        foreach (IModule lModule in mUpdatedModules)
        {
            lModule.UpdateModule();
        }
    }
}
