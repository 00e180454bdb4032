/*
 * Builds and runs a detail panel for a hiking route. Init fills the title, a description tab
 * (media, text, an icon grid of duration, distance, trip type, elevation and difficulty, and
 * PDF/GPX QR buttons) and a go-to tab (address, walk/cycle/car durations and a distance). It then
 * wires the buttons, elevation chart and simulation controls, applies styles, and lays everything
 * out with an instant Resize. The panel has a full width of 1000 scaled units and a narrow width
 * of 308, and Resize and the tab animations branch on the shared fullSize flag. Route journeys for
 * the three transport profiles are cached in fields, shown only while the go-to tab is current,
 * and destroyed in OnClose; when a simulation module exists it drives a play/pause/stop bar and a
 * chart pointer that Update moves every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ORS;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Init must run before any other member, because every later method reads RectTr, CurrentData and
/// the tab references that Init and its helpers store.
/// </summary>
public class DptFicheRando : MonoBehaviour, IMenu<DptFicheRandoStyle, DptFicheRandoData>, IResizable
{
    /////////////////////////////////////////////////////
    // IMenu
    public RectTransform RectTr { get; set; }  
    /// <summary>
    /// The node being shown: its ContentNode JSON supplies every text value, and its MapObject,
    /// when it is a Track, supplies the chart, the fallback distance and the fallback elevation.
    /// </summary>
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }


    /////////////////////
    // PRIVATE

    // ATTRIBUTES
    private Style currentStyle;

    // SET BACKGROUND
    private RectTransform DescriptionTab;
    /// <summary>
    /// Set by SetGoToTab and left inactive when the isochrone or journey module is missing;
    /// InitButtons reads its active state to decide whether the go-to button shows.
    /// </summary>
    private RectTransform GotoTab;

    /// <summary>
    /// Parent of the icon blocs; its childCount drives the grid column count and the narrow-layout
    /// height, so blocs without data are removed from it.
    /// </summary>
    private RectTransform Description_IconGrid;

    // TABS INFO
    private RectTransform leftBorder;
    /// <summary>
    /// Chain of border segments, each the first child of the one before, that together draw the
    /// outline around the selected tab button; NavigateToTab and Resize change their sizes.
    /// </summary>
    private RectTransform verticalLeftBorder;
    private RectTransform topBorder;
    private RectTransform verticalRightBorder;
    private RectTransform rightBorder;
    /// <summary>
    /// Number of visible tab buttons (0 to 2). NavigateToTab divides the 960-unit button row by it,
    /// so with both tabs each slot is 480 wide at scale 1.
    /// </summary>
    private int tabCount;
    private Button descriptionButton;
    private Button gotoButton;


    /// <summary>
    /// Cell size, spacing and column count for the icon grid; UpdateGridParameters refills it at
    /// the start of each Resize before the grid children are placed.
    /// </summary>
    private GridUtils.GridParameters infosGridParam;
    /// <summary>
    /// True when the panel is at its 1000-unit width. Init sets it from the parent's width, and
    /// Resize and GetAnimChangeSize_TabDescription recompute it from the target size.
    /// </summary>
    private bool fullSize;

    // GOTO
    JourneyModule.Journey walkJourney;
    /// <summary>
    /// The per-profile journeys come from the journey module's cache in SetGoToTab or from the
    /// route callbacks. The code tests gameObject against null to decide whether a profile already
    /// has one.
    /// </summary>
    JourneyModule.Journey cycleJourney;
    JourneyModule.Journey carJourney;
    Button walkButton = null;
    Button cycleButton = null;
    Button carButton = null;
    /// <summary>
    /// Journey of the last chosen transport; when the go-to tab is entered again, only the journey
    /// whose object matches this one is reactivated.
    /// </summary>
    JourneyModule.Journey selectedJourney;

    /// <summary>
    /// Tab shown now; NavigateToTab ignores a request for this same tab, and Resize keeps its
    /// button visible in narrow mode.
    /// </summary>
    private RectTransform currentTab;
    /// <summary>
    /// Guards NavigateToTab so that only one tab transition runs. SimMod_simulationEnded resets it,
    /// because StopAllCoroutines can cut a transition off before the transition clears the flag.
    /// </summary>
    private bool tabSwitching = false;
    bool descriptionAvailable = true;
    /// <summary>
    /// Cleared by SetGoToTab when a required module is missing; Resize then leaves the go-to
    /// button's alpha alone.
    /// </summary>
    bool gotoAvailable = true;

    // SIMULATION
    private RectTransform simuDecoBar;
    /// <summary>
    /// Parts of the simulation bar. SwitchSimulationPlay and SwitchSimulationStop animate the deco
    /// bar, the play/speed button and the texts between the stopped and playing layouts.
    /// </summary>
    private RectTransform simuDecoPlay;
    private RectTransform simuPlayAndSpeed;
    private RectTransform simuPause;
    private RectTransform simuStop;
    private Text simuSpeedText;
    private Text simuPlayText;
    private Text simuPauseText;
    private Text simuStopText;

    /// <summary>
    /// True while a play/stop layout animation runs; the play, pause and stop handlers return early
    /// while it is set.
    /// </summary>
    private bool simuAnimating = false;

    // GRAPH POINTER
    private Text simuAltiText;
    /// <summary>
    /// Labels on the chart pointer, updated each frame by SetGraphPointer with the current
    /// elevation and covered distance.
    /// </summary>
    private Text simuDistText;

    // Chart
    private Chart mChart;
    /// <summary>
    /// Marker placed on the chart curve at the simulation's progress; Update hides it when nothing
    /// is playing.
    /// </summary>
    private RectTransform mGraphPointer;

    //---------------------------------------------------------
    // Basic
    //---------------------------------------------------------

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        // Store the menu state and attach to the parent at its origin before any child lookups,
        // since every helper below finds children from RectTr.
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
        RectTr.anchoredPosition3D = Vector3.zero;

        currentStyle = pStyle;
        // The default layout target is full size, and the narrow size replaces it when the parent
        // is not exactly 1000 scaled units wide. For example, at scale 1 a 1000-wide parent keeps
        // 1000×1080 and a 308-wide parent gets 308×1080.
        Vector2 containerSize = new Vector2(1000, 1080) * DepartementalMenuManager.ScreenScale;

        fullSize = ((RectTransform)pParent).rect.size.x == 1000 * DepartementalMenuManager.ScreenScale;
        if (!fullSize)
        {
            containerSize = new Vector2(308, 1080) * DepartementalMenuManager.ScreenScale;
        }

        // Order matters. The two tab setups store DescriptionTab and GotoTab, which InitButtons
        // reads. InitSimulation stores the texts and the graph pointer that SetElevationProfil and
        // SetStyles then use.
        SetMainInfos();

        SetDescriptionTab();

        SetGoToTab();

        InitButtons();

        InitSimulation();

        SetLanguage();

        SetElevationProfil();

        SetStyles();

        // A duration of zero applies the layout for the chosen width at once instead of animating
        // it.
        StartCoroutine(Resize(containerSize, 0));
    }

    /// <summary>
    /// Finds the tab outline segments and the tab buttons, picks the opening tab, and attaches
    /// listeners to the go-to, transport and simulation buttons.
    /// </summary>
    private void InitButtons()
    {
        // GET TABS RECTTRANSFORM

        leftBorder = RectTr.Find("Tabs/Buttons/Borders/Left").GetComponent<RectTransform>();
        // The first-child walk depends on the prefab hierarchy order Left → VerticalLeft → Top →
        // VerticalRight → Right, the same paths SetStyles colours.
        verticalLeftBorder = leftBorder.GetChild(0).GetComponent<RectTransform>();
        topBorder = verticalLeftBorder.GetChild(0).GetComponent<RectTransform>();
        verticalRightBorder = topBorder.GetChild(0).GetComponent<RectTransform>();
        rightBorder = verticalRightBorder.GetChild(0).GetComponent<RectTransform>();


        descriptionButton = RectTr.Find("Tabs/Buttons/DescriptionButton").GetComponent<Button>();
        gotoButton = RectTr.Find("Tabs/Buttons/GotoButton").GetComponent<Button>();

        // A tab button is shown only if its tab survived setup, so a missing go-to tab also hides
        // its button.
        descriptionButton.gameObject.SetActive(DescriptionTab.gameObject.activeSelf);
        gotoButton.gameObject.SetActive(GotoTab.gameObject.activeSelf);

        // Counted after the activation above; NavigateToTab divides the button row width by this
        // value.
        tabCount = 0;
        tabCount += descriptionButton.gameObject.activeSelf ? 1 : 0;
        tabCount += gotoButton.gameObject.activeSelf ? 1 : 0;

        // Clicks animate with the default 0.3 s; the index is the button's slot position, used to
        // place the outline.
        descriptionButton.onClick.AddListener(delegate { StartCoroutine(NavigateToTab(DescriptionTab, 0)); });
        gotoButton.onClick.AddListener(delegate { StartCoroutine(NavigateToTab(GotoTab, 1)); });

        // The opening tab is the description when present and go-to otherwise; time 0 places the
        // outline at once.
        if (descriptionButton.gameObject.activeSelf)
        {
            StartCoroutine(NavigateToTab(DescriptionTab, 0, 0));
        }
        else
        {
            StartCoroutine(NavigateToTab(GotoTab, 1, 0));
        }


        // GOTO BUTTONS

        Button viewButton = GotoTab.Find("Viewport/GotoTabContent/ViewButton").GetComponent<Button>();
        // Opens the destination QR popup for this node.
        viewButton.onClick.AddListener(LaunchDestinationPopup);


        walkButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Walk").GetComponent<Button>();
        // Each transport button passes its routing profile and the callback that stores and
        // displays the result for that profile.
        walkButton.onClick.AddListener(delegate { GotoButtonClicked(ORS.TransportProfile.FootWalking, WalkCalculated); });

        cycleButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle").GetComponent<Button>();
        cycleButton.onClick.AddListener(delegate { GotoButtonClicked(ORS.TransportProfile.CyclingRegular, CycleCalculated); });

        carButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Car").GetComponent<Button>();
        carButton.onClick.AddListener(delegate { GotoButtonClicked(ORS.TransportProfile.DrivingCar, CarCalculated); });

        // GRAPH DRAW
        Transform bzone = RectTr.Find("ElevationProfil/ButtonZone");
        // The simulation controls share the ButtonZone that InitSimulation reads.
        bzone.Find("Play").GetComponent<Button>().onClick.AddListener(PlayClick);
        bzone.Find("Deco/Pause").GetComponent<Button>().onClick.AddListener(PauseClick);
        bzone.Find("Deco/Stop").GetComponent<Button>().onClick.AddListener(StopClick);
    }

    /// <summary>
    /// Handles a transport choice and does nothing when no journey module is registered. It reuses
    /// a journey already held for the profile by calling that profile's callback directly, and asks
    /// the module for a new route only when none exists yet.
    /// </summary>
    private void GotoButtonClicked(TransportProfile type, UnityAction<JourneyModule.Journey> action)
    {
        JourneyModule jMod;
        if (BaseApplication.GetModule(out jMod))
        {
            bool startJourney = true;

            // All three icons go back to the normal colour first, and the switch then recolours
            // only the chosen one, so exactly one icon is highlighted after a click.
            walkButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor);
            cycleButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor);
            carButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor);

            switch (type)
            {
                case TransportProfile.FootWalking:
                    walkButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor_selected);
                    // A journey object already present means a route was computed earlier or found
                    // in the module's cache, so it is shown again without a new request.
                    if (walkJourney.gameObject != null)
                    {
                        WalkCalculated(walkJourney);
                        startJourney = false;
                    }
                    break;
                case TransportProfile.CyclingRegular:
                    cycleButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor_selected);
                    if (cycleJourney.gameObject != null)
                    {
                        CycleCalculated(cycleJourney);
                        startJourney = false;
                    }
                    break;
                case TransportProfile.DrivingCar:
                    carButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor_selected);
                    if (carJourney.gameObject != null)
                    {
                        CarCalculated(carJourney);
                        startJourney = false;
                    }
                    break;
            }
            if (startJourney)
            {
                // The module computes a route from its default centre to the current node as a
                // coroutine and hands the journey to the callback when done.
                StartCoroutine(jMod.GetTrackFromDefaultCenter(CurrentData, type, action));
            }
        }
    }

    /// <summary>
    /// Callback for the walking route, also called directly for a cached one. It records the
    /// selection, writes the duration, shows only this journey's object, centres the camera on its
    /// points, and writes the distance in kilometres with one decimal, so 4567 metres gives 4.6km.
    /// </summary>
    private void WalkCalculated(JourneyModule.Journey lJourney)
    {
        selectedJourney = lJourney;

        Transform tab = GotoTab.Find("Viewport/GotoTabContent");
        tab.Find("Distances/Walk/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

        walkJourney = lJourney;
        // Hiding the other two keeps one route on the map; the ?. skips a profile that has no
        // journey object.
        walkJourney.gameObject.SetActive(true);
        cycleJourney.gameObject?.SetActive(false);
        carJourney.gameObject?.SetActive(false);

        CameraManager camMgr = BaseApplication.GetInstance().CameraMgr;
        // The camera manager derives a position that frames the route's points and moves there.
        Vector3 newPos = camMgr.CenteringCoordsOn(walkJourney.Points);
        camMgr.GoTo(newPos, true, CamMode.Basic, false);

        // InvariantCulture keeps a decimal point whatever the device locale.
        tab.Find("Distances/Distance/Value").GetComponent<Text>().text = ((lJourney.Distance / 1000.0f).ToString("0.0km", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Same steps as WalkCalculated for the cycling profile: store, show only this route, centre
    /// the camera, and write duration and distance.
    /// </summary>
    private void CycleCalculated(JourneyModule.Journey lJourney)
    {
        selectedJourney = lJourney;

        Transform tab = GotoTab.Find("Viewport/GotoTabContent");
        tab.Find("Distances/Cycle/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

        cycleJourney = lJourney;
        cycleJourney.gameObject.SetActive(true);
        walkJourney.gameObject?.SetActive(false);
        carJourney.gameObject?.SetActive(false);

        CameraManager camMgr = BaseApplication.GetInstance().CameraMgr;
        Vector3 newPos = camMgr.CenteringCoordsOn(cycleJourney.Points);
        camMgr.GoTo(newPos, true, CamMode.Basic, false);

        tab.Find("Distances/Distance/Value").GetComponent<Text>().text = ((lJourney.Distance / 1000.0f).ToString("0.0km", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Same steps as WalkCalculated for the driving profile.
    /// </summary>
    private void CarCalculated(JourneyModule.Journey lJourney)
    {
        selectedJourney = lJourney;

        Transform tab = GotoTab.Find("Viewport/GotoTabContent");
        tab.Find("Distances/Car/Value").GetComponent<Text>().text = (Utils.SecondDurationToString(lJourney.Duration));

        carJourney = lJourney;
        carJourney.gameObject?.SetActive(true);
        cycleJourney.gameObject?.SetActive(false);
        walkJourney.gameObject?.SetActive(false);

        CameraManager camMgr = BaseApplication.GetInstance().CameraMgr;
        Vector3 newPos = camMgr.CenteringCoordsOn(carJourney.Points);
        camMgr.GoTo(newPos, true, CamMode.Basic, false);

        tab.Find("Distances/Distance/Value").GetComponent<Text>().text = ((lJourney.Distance / 1000.0f).ToString("0.0km", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Shows a QR popup for the node's location, encoded by Conversion.GetGeoQRCode, titled with
    /// the node name.
    /// </summary>
    private void LaunchDestinationPopup()
    {
        DptQRPopup.CreatePopup(DptQRPopup.QRPopupType.destination, CurrentData.Name, Conversion.GetGeoQRCode(CurrentData));
    }


    /// <summary>
    /// Puts the node name in the panel title with the Fiche_Title text style.
    /// </summary>
    private void SetMainInfos()
    {
        RectTr.Find("Title").GetComponent<Text>().text = CurrentData.Name;
        Style.ApplyOnText("Fiche_Title", RectTr.Find("Title").GetComponent<Text>());
    }

    /// <summary>
    /// Fills the description tab from the node's JSON: media, description text, icon blocs and
    /// download buttons. Blocs whose data is missing are destroyed immediately, so the grid's child
    /// count, used later for columns and height, counts only blocs that were kept or that
    /// SetDifficulty hid.
    /// </summary>
    private void SetDescriptionTab()
    {
        // == TAB ==
        DescriptionTab = RectTr.Find("Tabs/DescriptionTab").GetComponent<RectTransform>();

        RectTransform tabcontent = DescriptionTab.Find("Viewport/DescriptionTabContent").GetComponent<RectTransform>();

        // == MEDIA VIEWER == 
        List<MediaInfo> mediaInfos = new List<MediaInfo>();
        // Each element of the media array becomes one MediaInfo, in array order.
        if (CurrentData.ContentNode[FicheServiceBaseData.Medias.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.Medias.Value].Count; ++i)
            {
                JSONNode jsonNode = CurrentData.ContentNode[FicheServiceBaseData.Medias.Value][i];
                mediaInfos.Add(new MediaInfo(jsonNode));
            }
        }

        GameObject mediaViewer = tabcontent.Find("MediaViewer").gameObject;
        // The viewer is shown only with at least one media item; the bool tells it whether the
        // panel is at full width now.
        if (mediaInfos.Count != 0)
        {
            mediaViewer.SetActive(true);
            mediaViewer.GetComponent<DptMediaViewer>().Init(mediaInfos, RectTr.rect.size.x== 1000 * DepartementalMenuManager.ScreenScale);
        }
        else
        {
            mediaViewer.SetActive(false);
        }
        
        // == DESCRIPTION ==
        tabcontent.Find("Description").GetComponent<Text>().text = CurrentData.ContentNode[DptFicheRandoData.DescriptionCard.Value];
        // The description text and the blocs below use the Fiche_Text style.
        Style.ApplyOnText("Fiche_Text", tabcontent.Find("Description").GetComponent<Text>());

        Description_IconGrid = tabcontent.Find("InfosLine/IconesGrid") as RectTransform;
        // Difficulty
        SetDifficulty(tabcontent.Find("InfosLine/IconesGrid/DifficultyBloc").GetComponent<DifficultyBloc>(), currentStyle);

        // others
        Color iconColor = currentStyle.GetColor(DptFicheRandoStyle.iconColor);

        // Each bloc is kept and filled only when IsAvailable finds a non-empty value for its key;
        // otherwise it is removed from the grid.
        RectTransform tr = tabcontent.Find("InfosLine/IconesGrid/Duration_ImageAndTextBloc") as RectTransform;
        if (IsAvailable(DptFicheRandoData.DurationStr, tr, out string data))
        {
            Sprite icon = currentStyle.GetSprite(DptFicheRandoStyle.Duration);
            tr.GetComponent<ImageAndTextBloc>().SetInfos(icon, data, iconColor, "Fiche_Text");
        }

        tr = tabcontent.Find("InfosLine/IconesGrid/Distance_ImageAndTextBloc") as RectTransform;
        if (IsAvailable(DptFicheRandoData.Distance, tr, out data))
        {
            Sprite icon = currentStyle.GetSprite(DptFicheRandoStyle.Distance);
            // FormatDistance may replace a "0" value with the track's own distance before display.
            data = FormatDistance(data);
            tr.GetComponent<ImageAndTextBloc>().SetInfos(icon, data, iconColor, "Fiche_Text");
        }

        tr = tabcontent.Find("InfosLine/IconesGrid/TrackType_ImageAndTextBloc") as RectTransform;
        if (IsAvailable(DptFicheRandoData.TripType, tr, out data))
        {
            // The trip-type icon is picked from the text value itself.
            Sprite icon = JourneyStyle.GetTripTypeSprite(data, this.currentStyle);
            tr.GetComponent<ImageAndTextBloc>().SetInfos(icon, data, iconColor, "Fiche_Text");
        }

        tr = tabcontent.Find("InfosLine/IconesGrid/Denivelation_ImageAndTextBloc") as RectTransform;
        if (IsAvailable(DptFicheRandoData.Elevation, tr, out data))
        {
            Sprite icon = currentStyle.GetSprite(DptFicheRandoStyle.Denivelation);
            // FormatDenivelation can fall back to the track's altitudes and can return an empty
            // string.
            data = FormatDenivelation(data);
            tr.GetComponent<ImageAndTextBloc>().SetInfos(icon, data, iconColor, "Fiche_Text");
        }

        
        // Without a PDF URL the button is destroyed; with one, a click opens a QR popup carrying
        // that URL. The GPX button below follows the same rule.
        Transform tr2 = tabcontent.Find("InfosLine/DownloadButtons/PDFButton");
        if (!string.IsNullOrEmpty(CurrentData.ContentNode[DptFicheRandoData.PDF.Value]))
        {
            tr2.GetComponent<Button>().onClick.AddListener(LaunchPDFPopup);

            Style.ApplyOnText("Fiche_ClickableButton", tr2.GetComponentInChildren<Text>());
        }
        else
        {
            GameObject.Destroy(tr2.gameObject);
        }

        tr2 = tabcontent.Find("InfosLine/DownloadButtons/GPXButton");
        if (!string.IsNullOrEmpty(CurrentData.ContentNode[DptFicheRandoData.GPX.Value]))
        {
            tr2.GetComponent<Button>().onClick.AddListener(LaunchGPXPopup);
            Style.ApplyOnText("Fiche_ClickableButton", tr2.GetComponentInChildren<Text>());
        }
        else
        {
            GameObject.Destroy(tr2.gameObject);
        }
        
    }

    /// <summary>
    /// Opens a QR popup for the node's PDF URL, titled with the node name.
    /// </summary>
    private void LaunchPDFPopup()
    {
        DptQRPopup.CreatePopup(DptQRPopup.QRPopupType.pdf, CurrentData.Name, CurrentData.ContentNode[DptFicheRandoData.PDF.Value]);
    }

    /// <summary>
    /// Opens a QR popup for the node's GPX URL, titled with the node name.
    /// </summary>
    private void LaunchGPXPopup()
    {
        DptQRPopup.CreatePopup(DptQRPopup.QRPopupType.gpx, CurrentData.Name, CurrentData.ContentNode[DptFicheRandoData.GPX.Value]);
    }

    /// <summary>
    /// Appends km to a distance string. An empty or "0" value falls back to the node's Track
    /// distance with one decimal, so 12.345 gives 12.3km. With no track, or a track distance of 0,
    /// the result is just km.
    /// </summary>
    private string FormatDistance(string lDistance)
    {
        if (String.IsNullOrEmpty(lDistance))
        {
            lDistance = "";
        }

        if (lDistance.Equals("0"))
        {
            lDistance = "";
        }

        // The fallback needs both a Track map object and a non-zero distance.
        if (String.IsNullOrEmpty(lDistance) && CurrentData.MapObject is Track && ((Track)CurrentData.MapObject).Distance != 0 )
        {
            lDistance = ((Track)CurrentData.MapObject).Distance.ToString("0.0", CultureInfo.InvariantCulture);
        }

        string distanceUnit = "km";

        return lDistance + distanceUnit;
    }

    /// <summary>
    /// Appends m to the elevation string. When the JSON value is blank after trimming and the node
    /// has a Track, it uses the track's altitude range instead, or the cumulative positive climb
    /// when Config.Other.UseCumulativeHeight is set. For example, a maximum of 812.6 and a minimum
    /// of 402.9 give about 409.7, which rounds to 410m.
    /// </summary>
    private string FormatDenivelation(string lDenivelation)
    {
        lDenivelation += "m";

        // The test trims the stored value, so a whitespace-only value that passed IsAvailable
        // still takes the track fallback.
        if (String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheRandoData.Elevation.Value].Value.Trim()) && CurrentData.MapObject != null && (CurrentData.MapObject as Track) != null)
        {
            float denivelation = (CurrentData.MapObject as Track).maxAltitude - (CurrentData.MapObject as Track).minAltitude;
            if (Config.Other.UseCumulativeHeight)
            {
                denivelation = (CurrentData.MapObject as Track).CumulatedHeight_Positive;
            }
            lDenivelation = Mathf.RoundToInt(denivelation) + "m";
        }

        // A result with no number, or with zero, becomes empty.
        if (lDenivelation == "m" || lDenivelation == "0m")
        {
            lDenivelation = "";
        }
        
        return lDenivelation;
    }

    /// <summary>
    /// Outputs the JSON string for a key and activates its bloc when the string is non-empty.
    /// Otherwise it outputs an empty string and destroys the bloc. DestroyImmediate matters here
    /// because UpdateGridParameters and the grid placement in Resize read childCount in the same
    /// frame.
    /// </summary>
    bool IsAvailable(DptFicheRandoData data, RectTransform lTR, out string value)
    {
        if (!string.IsNullOrEmpty(CurrentData.ContentNode[data.Value]))
        {
            lTR.gameObject.SetActive(true);
            value = CurrentData.ContentNode[data.Value];
            return true;
        }
        else
        {
            value = "";
            GameObject.DestroyImmediate(lTR.gameObject);
            return false;
        }
    }

    /// <summary>
    /// Fills the difficulty bloc from a nested JSON object: a title, a value and an optional
    /// maximum that defaults to 4, drawn with the on and off notation sprites. Missing data
    /// destroys the bloc. An exception while building it only deactivates the bloc, which then
    /// still counts as a grid child.
    /// </summary>
    private void SetDifficulty(DifficultyBloc lDiffBloc, Style pStyle)
    {
        JSONNode diffData = CurrentData.ContentNode[DptFicheRandoData.Difficulty.Value];
        if (diffData != null)
        {
            try
            {
                Sprite notationSprite = pStyle.GetSprite(DptFicheRandoStyle.Notation);
                Sprite notationOffSprite = pStyle.GetSprite(DptFicheRandoStyle.Notation_off);
                string title = diffData[DptFicheRandoData.DifficultyTitle.Value];
                int value = diffData[DptFicheRandoData.DifficultyValue.Value].AsInt;
                int maxValue = 4;
                if (diffData[DptFicheRandoData.DifficultyMaxValue.Value] != null)
                {
                    maxValue = diffData[DptFicheRandoData.DifficultyMaxValue.Value].AsInt;
                }
                lDiffBloc.SetInfos(title, notationSprite, notationOffSprite, value, pStyle.GetColor(FicheBaseStyle.FicheBackgroundColor), "Fiche_Text", maxValue);
            }
            catch
            {
                lDiffBloc.gameObject.SetActive(false);
            }
        }
        else
        {
            GameObject.DestroyImmediate(lDiffBloc.gameObject);
        }
    }

    /// <summary>
    /// Sets up the go-to tab: the address block, a duration per transport profile, and one
    /// distance. It stores any journeys the journey module already holds. Without both the
    /// isochrone and journey modules, the tab is deactivated and gotoAvailable is cleared.
    /// </summary>
    private void SetGoToTab()
    {
        GotoTab = RectTr.Find("Tabs/GotoTab").GetComponent<RectTransform>();

        IsochroneModule isoMod;
        JourneyModule jModule;
        // Early return leaves the tab's texts unset; InitButtons then hides the go-to button
        // because the tab is inactive.
        if(!BaseApplication.GetModule(out isoMod) || !BaseApplication.GetModule(out jModule))
        {
            GotoTab.gameObject.SetActive(false);
            gotoAvailable = false;
            return;
        }


        RectTransform tabcontent = GotoTab.Find("Viewport/GotoTabContent") as RectTransform;

        Text addressText = tabcontent.Find("Adresse/AddressText").GetComponent<Text>();
        Style.ApplyOnText("Fiche_Text2", addressText);
        Style.ApplyOnText("Fiche_Text2", tabcontent.Find("Adresse/IconAddress/Title").GetComponent<Text>());
        
        // The two-line form "address, newline, postal code and city" needs all three values;
        // otherwise the address is shown alone.
        if (!string.IsNullOrEmpty(CurrentData.ContentNode[DptFicheRandoData.city.Value]) && !string.IsNullOrEmpty(CurrentData.ContentNode[DptFicheRandoData.postal.Value]) && !string.IsNullOrEmpty(CurrentData.ContentNode[DptFicheRandoData.address.Value]))
        {
            addressText.text = CurrentData.ContentNode[DptFicheRandoData.address.Value] + "\n" + CurrentData.ContentNode[DptFicheRandoData.postal.Value] + " " + CurrentData.ContentNode[DptFicheRandoData.city.Value];
        }
        else
        {
            if (!string.IsNullOrEmpty(CurrentData.ContentNode[DptFicheRandoData.address.Value]))
            {
                addressText.text = CurrentData.ContentNode[DptFicheRandoData.address.Value];
            }
            else
            {
                // With no address at all, the whole address block (the text's parent) is hidden.
                addressText.transform.parent.gameObject.SetActive(false);
            }
        }

        string duration;
        // For each profile, a journey cached by the journey module gives an exact duration and is
        // stored in its field. Otherwise the isochrone module's smallest-zone time string for this
        // node and profile is shown.
        if (jModule.JourneyAlreadyCalculated(CurrentData, TransportProfile.FootWalking, out walkJourney))
        {
            duration = Utils.SecondDurationToString(walkJourney.Duration);
        }
        else
        {
            duration = isoMod.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.FootWalking, true);
        }
        tabcontent.Find("Distances/Walk/Value").GetComponent<Text>().text = duration;

        if (jModule.JourneyAlreadyCalculated(CurrentData, TransportProfile.CyclingRegular, out cycleJourney))
        {
            duration = Utils.SecondDurationToString(cycleJourney.Duration);
        }
        else
        {
            duration = isoMod.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.CyclingRegular, true);
        }
        tabcontent.Find("Distances/Cycle/Value").GetComponent<Text>().text = duration;

        if (jModule.JourneyAlreadyCalculated(CurrentData, TransportProfile.DrivingCar, out carJourney))
        {
            duration = Utils.SecondDurationToString(carJourney.Duration);
        }
        else
        {
            duration = isoMod.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.DrivingCar, true);
        }
        tabcontent.Find("Distances/Car/Value").GetComponent<Text>().text = duration;

        // The distance comes from the first stored journey in the order car, cycle, walk, and
        // otherwise from the isochrone module's driving distance string.
        if (carJourney.gameObject != null)
        {
            // Formats with the current culture and then turns a comma into a point, so 12345
            // metres shows 12.3 km under either decimal convention.
            duration = ((carJourney.Distance / 1000.0f).ToString("0.0 km").Replace(',','.'));
        }
        else
        {
            if (cycleJourney.gameObject != null)
            {
                duration = ((cycleJourney.Distance / 1000.0f).ToString("0.0 km").Replace(',', '.'));
            }
            else
            {
                if (walkJourney.gameObject != null)
                {
                    duration = ((walkJourney.Distance / 1000.0f).ToString("0.0 km").Replace(',', '.'));
                }
                else
                {
                    duration = isoMod.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Distance, TransportProfile.DrivingCar, true);
                }
            }
        }
        tabcontent.Find("Distances/Distance/Value").GetComponent<Text>().text = duration;
    }

    /////////////////////////////////////////////////////
    // IMenu
    public IEnumerator OnOpen()
    {
        // Fades the panel's alpha to 1 over 0.3 s.
        UIAnimation fadeIn = new UIAnim_ChangeAlphaGroup(0.3f, RectTr, 1, false);
        yield return fadeIn.DoAnimation();
    }

    /// <summary>
    /// Waits while the camera is in AlignWithTrack mode. Then it unsubscribes from the simulation
    /// end event, clears this node's track from the simulation module, and destroys the three
    /// journey objects and the panel. Exceptions from the destroys are caught and ignored.
    /// </summary>
    public IEnumerator OnClose()
    {
        SimulationModuleV2 simMod;
        if (BaseApplication.GetModule(out simMod))
        {
            // Polls once per frame until the camera leaves track alignment.
            while (BaseApplication.GetInstance().CameraMgr.Mode == CamMode.AlignWithTrack)
            {
                yield return null;
            }
            simMod.simulationEnded -= SimMod_simulationEnded;
            simMod.UnsetTrack(CurrentData);
        }
        try
        {
            Destroy(walkJourney.gameObject);
            Destroy(carJourney.gameObject);
            Destroy(cycleJourney.gameObject);
            Destroy(gameObject);
        }
        catch { }
    }

    public void Select(DataNode pNode)
    {

    }

    public void Deselect(DataNode pNode)
    {

    }

    /////////////////////////////////////////////////////
    // PRIVATE

    private void SetStyles()
    {
        // Colours the separators and the tab outline chain with the style's main and second
        // colours, sets the go-to and download icons and backgrounds, then applies the simulation
        // and tab-text styles. Each path is looked up with Find and used directly, so the prefab
        // hierarchy must contain it.
        Color mainColor = currentStyle.GetColor(DptFicheRandoStyle.mainColor);
        Color secondColor = currentStyle.GetColor(DptFicheRandoStyle.secondColor);
        Color iconsColor = currentStyle.GetColor(DptFicheRandoStyle.iconColor);
        Color gotoColor = currentStyle.GetColor(DptFicheGotoStyle.gotoColor);

        // DescriptionTab
        string descTabPath = "Tabs/DescriptionTab/Viewport/DescriptionTabContent/";
        string gotoTabPath = "Tabs/GotoTab/Viewport/GotoTabContent/";

        // Separator
        SetImageColorAndSprite("Separator", secondColor);

        // PathLine
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left", mainColor);
        // The outline segments are coloured along the same nested chain that InitButtons walks.
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft", mainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top", mainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top/VerticalRight", mainColor);
        SetImageColorAndSprite("Tabs/Buttons/Borders/Left/VerticalLeft/Top/VerticalRight/Right", mainColor);

        // Separator lines
        SetImageColorAndSprite(gotoTabPath + "Distances/SeparatorLeft", mainColor);
        SetImageColorAndSprite(gotoTabPath + "Distances/SeparatorRight", mainColor);

        SetImageColorAndSprite(gotoTabPath + "Distances/Separator2", mainColor);
        SetImageColorAndSprite(gotoTabPath + "Distances/Separator3", mainColor);
        SetImageColorAndSprite(gotoTabPath + "Distances/Separator4", mainColor);

        SetImageColorAndSprite(descTabPath + "InfosLine/Separator", mainColor);

        // GOTO
        SetImageColorAndSprite(gotoTabPath + "Adresse/IconAddress", iconsColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_addressIcon));

        // Transport and distance icons start in the normal go-to colour; GotoButtonClicked later
        // switches the chosen one to the selected colour.
        SetImageColorAndSprite(gotoTabPath + "Distances/Distance/Icon", gotoColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_distanceIcon));
        SetImageColorAndSprite(gotoTabPath + "Distances/Walk/Icon", gotoColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_walkIcon));
        SetImageColorAndSprite(gotoTabPath + "Distances/Cycle/Icon", gotoColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_cycleIcon));
        SetImageColorAndSprite(gotoTabPath + "Distances/Car/Icon", gotoColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_carIcon));

        // Download
        SetImageColorAndSprite(gotoTabPath + "ViewButton/Icon", Color.white, currentStyle.GetSprite(DptFicheGotoStyle.goto_QRIcon));
        SetImageColorAndSprite(gotoTabPath + "ViewButton/Image", mainColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_QRbg));
        
        // The PDF and GPX paths still resolve here even when SetDescriptionTab removed those
        // buttons, because Destroy takes effect only at the end of the frame.
        SetImageColorAndSprite(descTabPath + "InfosLine/DownloadButtons/PDFButton/Image", mainColor, currentStyle.GetSprite(DptFicheRandoStyle.pdfBgButton));
        SetImageColorAndSprite(descTabPath + "InfosLine/DownloadButtons/GPXButton/Image", mainColor, currentStyle.GetSprite(DptFicheRandoStyle.pdfBgButton));
        SetImageColorAndSprite(descTabPath + "InfosLine/DownloadButtons/PDFButton/Icon", Color.white, currentStyle.GetSprite(DptFicheRandoStyle.pdfIcon));
        SetImageColorAndSprite(descTabPath + "InfosLine/DownloadButtons/GPXButton/Icon", Color.white, currentStyle.GetSprite(DptFicheRandoStyle.gpxIcon));

        // SIMULATION
        SetSimulationStyles();

        //Text
        ApplyTextStyles();
    }

    /// <summary>
    /// Applies the selected tab-button text style to both tab labels.
    /// </summary>
    private void ApplyTextStyles()
    {
        Style.ApplyOnText("Fiche_TabButtonSelected", RectTr.Find("Tabs/Buttons/DescriptionButton/Text").GetComponent<Text>());
        Style.ApplyOnText("Fiche_TabButtonSelected", RectTr.Find("Tabs/Buttons/GotoButton/Text").GetComponent<Text>());
    }

    /// <summary>
    /// Writes the localized labels of the go-to tab and the tab buttons and styles them. The three
    /// transport rows share the duration label, and the tab button labels are upper-cased.
    /// </summary>
    private void SetLanguage()
    {
        GotoTab.Find("Viewport/GotoTabContent/ViewButton/Image/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Itinerary");

        GotoTab.Find("Viewport/GotoTabContent/Distances/Distance/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Distance");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Walk/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Duration");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Duration");
        GotoTab.Find("Viewport/GotoTabContent/Distances/Car/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Duration");

        GotoTab.Find("Viewport/GotoTabContent/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_GotoDesc");

        Style.ApplyOnText("Fiche_ClickableButton", GotoTab.Find("Viewport/GotoTabContent/ViewButton/Image/Text").GetComponent<Text>());
        Style.ApplyOnText("Fiche_Text", GotoTab.Find("Viewport/GotoTabContent/Distances/Distance/Text").GetComponent<Text>());
        Style.ApplyOnText("Fiche_Text", GotoTab.Find("Viewport/GotoTabContent/Distances/Walk/Text").GetComponent<Text>());
        Style.ApplyOnText("Fiche_Text", GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle/Text").GetComponent<Text>());
        Style.ApplyOnText("Fiche_Text", GotoTab.Find("Viewport/GotoTabContent/Distances/Car/Text").GetComponent<Text>());
        Style.ApplyOnText("Fiche_Text", GotoTab.Find("Viewport/GotoTabContent/Text").GetComponent<Text>());

        Style.ApplyOnText("Fiche_GotoValue", GotoTab.Find("Viewport/GotoTabContent/Distances/Distance/Value").GetComponent<Text>());
        Style.ApplyOnText("Fiche_GotoValue", GotoTab.Find("Viewport/GotoTabContent/Distances/Walk/Value").GetComponent<Text>());
        Style.ApplyOnText("Fiche_GotoValue", GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle/Value").GetComponent<Text>());
        Style.ApplyOnText("Fiche_GotoValue", GotoTab.Find("Viewport/GotoTabContent/Distances/Car/Value").GetComponent<Text>());

        RectTr.Find("Tabs/Buttons/DescriptionButton/Text").GetComponent<Text>().text = (LanguageManager.GetValue("Dpt_FicheService_Description")).ToUpper();
        RectTr.Find("Tabs/Buttons/GotoButton/Text").GetComponent<Text>().text = (LanguageManager.GetValue("Dpt_FicheService_Goto")).ToUpper();

        Style.ApplyOnText("Fiche_TabButtonSelected", RectTr.Find("Tabs/Buttons/DescriptionButton/Text").GetComponent<Text>());
        Style.ApplyOnText("Fiche_TabButtonSelected", RectTr.Find("Tabs/Buttons/GotoButton/Text").GetComponent<Text>());
    }

    /////////////////////////////////////////////////////

    private void SetImageColorAndSprite(string path, Color pColor, Sprite pSprite = null)
    {
        // The colour is always set; the sprite is replaced only when one is passed, so the default
        // null keeps the prefab's sprite.
        Image img = this.RectTr.Find(path).GetComponent<Image>();
        img.color = pColor;
        if (pSprite != null)
        {
            img.sprite = pSprite;
        }
    }

    /////////////////////////////////////////////////////
    // RESIZING / NAVIGATION

    private void UpdateGridParameters(bool isFull)
    {
        // Starts from three columns of 195×150 cells and reduces them. Four blocs in full width
        // give two columns (a 2×2 grid), three blocs keep three columns, and narrow width always
        // uses one column.
        infosGridParam.cellSize = new Vector2(195, 150);
        infosGridParam.spacing = new Vector2(45, 10);
        infosGridParam.columnCount = 3;

        if (Description_IconGrid.childCount == 4)
        {
            infosGridParam.columnCount = 2;
        }

        if (!isFull)
        {
            infosGridParam.columnCount = 1;
        }
    }

    /// <summary>
    /// Switches the visible tab with a cross-fade and moves the outline to the button at index. A
    /// time equal to float.MinValue stands for the default 0.3 s; a request for the current tab, or
    /// one made while a switch is running, is ignored.
    /// </summary>
    private IEnumerator NavigateToTab(RectTransform tab, int index, float time = float.MinValue)
    {
        if (tabSwitching || tab == currentTab)
        {
            yield break;
        }

        // Set before any yield and cleared after the animation, so clicks during a transition are
        // dropped.
        tabSwitching = true;

        // Leaving the go-to tab hides every route. Entering it reactivates only the journey whose
        // object matches selectedJourney.
        if (GotoTab != null)
        {
            if (GotoTab != tab)
            {
                carJourney.gameObject?.SetActive(false);
                cycleJourney.gameObject?.SetActive(false);
                walkJourney.gameObject?.SetActive(false);
            }
            else
            {
                carJourney.gameObject?.SetActive(selectedJourney.gameObject == carJourney.gameObject);
                cycleJourney.gameObject?.SetActive(selectedJourney.gameObject == cycleJourney.gameObject);
                walkJourney.gameObject?.SetActive(selectedJourney.gameObject == walkJourney.gameObject);
            }
        }

        currentTab = tab;

        UIAnim_Group mainGroup = new UIAnim_Group();
        // float.MinValue works as a "no time given" marker, so the caller in Init can still ask
        // for an instant switch with 0.
        float animTime = time;
        if (animTime == float.MinValue)
        {
            animTime = 0.3f;
        }

        // Both tabs are faded in one group, bringing the target to alpha 1 and the other to 0.
        mainGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animTime, DescriptionTab, DescriptionTab == tab ? 1f : 0f));
        mainGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animTime, GotoTab, GotoTab == tab ? 1f : 0f));

        RectTransform buttonContainer = RectTr.Find("Tabs/Buttons") as RectTransform;
        float scale = DepartementalMenuManager.ScreenScale;
        // Width of one button slot. At scale 1 with two tabs this is round(960 / 2) = 480.
        int buttonSize = Mathf.RoundToInt(960 * scale / tabCount);

        UIAnim_Sequence finalAnim = new UIAnim_Sequence();

        // PathLine1
        UIAnim_Group pathLineAnim1 = new UIAnim_Group();
        // The outline moves in three steps in sequence. The vertical segments first collapse to
        // height 0 over a third of the time. The horizontal segments then jump (duration 0) to
        // frame the chosen slot. Finally the vertical segments grow back to 44 in full width, or
        // stay at 0 in narrow width.
        pathLineAnim1.AddAnimation(new UIAnim_ChangeSize(animTime / 3, verticalLeftBorder, new Vector2(1, 0)));
        pathLineAnim1.AddAnimation(new UIAnim_ChangeSize(animTime / 3, verticalRightBorder, new Vector2(1, 0)));
        finalAnim.AddAnimation(pathLineAnim1);

        // PathLine2
        UIAnim_Group pathLineAnim2 = new UIAnim_Group();
        pathLineAnim2.AddAnimation(new UIAnim_ChangeSize(0, topBorder, new Vector2(buttonSize, 1)));
        pathLineAnim2.AddAnimation(new UIAnim_ChangeSize(0, leftBorder, new Vector2(buttonSize * index, 1)));
        // The right segment fills the rest of the row. In a 960-wide row with 480 slots, index 0
        // gives a left of 0 and a right of 480, and index 1 gives a left of 480 and a right of 0.
        pathLineAnim2.AddAnimation(new UIAnim_ChangeSize(0, rightBorder, new Vector2(buttonContainer.rect.size.x - buttonSize * (index + 1), 1)));

        finalAnim.AddAnimation(pathLineAnim2);

        // PathLine3
        UIAnim_Group pathLineAnim3 = new UIAnim_Group();
        pathLineAnim3.AddAnimation(new UIAnim_ChangeSize(animTime / 3, verticalLeftBorder, new Vector2(1, fullSize ? 44 : 0)));
        pathLineAnim3.AddAnimation(new UIAnim_ChangeSize(animTime / 3, verticalRightBorder, new Vector2(1, fullSize ? 44 : 0)));
        finalAnim.AddAnimation(pathLineAnim3);

        // The outline sequence runs in parallel with the tab fades.
        mainGroup.AddAnimation(finalAnim);

        yield return mainGroup.DoAnimation();
        tabSwitching = false;
    }

    /// <summary>
    /// Builds one animation group that moves and resizes every region to the full (1000) or narrow
    /// (308) layout over animDuration and runs it. The target width alone decides the layout, and
    /// fullSize is updated from it. After the group ends it waits a frame and forces layout
    /// rebuilds of the description content, the go-to tab and the panel.
    /// </summary>
    public IEnumerator Resize(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group mainGroup = new UIAnim_Group();

        // An active media viewer resizes through its own coroutine, run in parallel inside the
        // same group.
        Transform medViewer = (DescriptionTab.Find("Viewport/DescriptionTabContent")).Find("MediaViewer");
        GameObject mediaViewer = medViewer.gameObject;
        if (mediaViewer.activeSelf)
        {
            DptMediaViewer mv = mediaViewer.GetComponent<DptMediaViewer>();
            mainGroup.AddAnimation(new UIAnim_CallCoroutine(mv.Resize(targetSize, animDuration)));
        }


        float scaleFactor = DepartementalMenuManager.ScreenScale;
        fullSize = targetSize.x == 1000 * DepartementalMenuManager.ScreenScale;

        // Must come before the grid positions below, which read the parameters it fills.
        UpdateGridParameters(fullSize);

        RectTransform tabs = RectTr.Find("Tabs") as RectTransform;
        RectTransform title = RectTr.Find("Title") as RectTransform;
        RectTransform profil = RectTr.Find("ElevationProfil") as RectTransform;

        #region IF ELEVATION PROFIL
        // In full width the profile sits at y 0, the panel is 1000×840, and the tabs are 1000×560
        // at y 210. In narrow width the profile moves to y -210, the panel is 308×840, and the
        // tabs are 308×770 at y 0. All values are multiplied by ScreenScale, so at scale 0.5 the
        // full panel is 500×420.
        if (fullSize)
        {
            mainGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, profil, new Vector2(0, 0) * scaleFactor));
            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr, new Vector2(1000, 840) * scaleFactor));

            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, title, new Vector2(940, 48) * scaleFactor));

            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, tabs, new Vector2(1000, 560) * scaleFactor));
            mainGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, tabs, new Vector2(0, 210) * scaleFactor));

            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, DescriptionTab, new Vector2(980, 515) * scaleFactor));
            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, GotoTab, new Vector2(980, 515) * scaleFactor));

            // In full width both available tab buttons fade back to alpha 1 in half the duration.
            if (descriptionAvailable)
            {
                mainGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, descriptionButton.GetComponent<RectTransform>(), 1f));
            }
            if (gotoAvailable)
            {
                mainGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, gotoButton.GetComponent<RectTransform>(), 1f));
            }

            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalLeftBorder, new Vector2(1, 44) * scaleFactor));
            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalRightBorder, new Vector2(1, 44) * scaleFactor));
        }
        else
        {
            mainGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, profil, new Vector2(0, -210) * scaleFactor));
            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr, new Vector2(308, 840) * scaleFactor));

            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, title, new Vector2(298, 48) * scaleFactor));

            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, tabs, new Vector2(308, 770) * scaleFactor));
            mainGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, tabs, new Vector2(0, 0) * scaleFactor));

            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, DescriptionTab, new Vector2(300, 725) * scaleFactor));
            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, GotoTab, new Vector2(300, 725) * scaleFactor));

            // In narrow width only the current tab's button stays visible; the other available
            // button fades to 0.
            if (descriptionAvailable && currentTab != DescriptionTab)
            {
                mainGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, descriptionButton.GetComponent<RectTransform>(), 0));
            }
            if (gotoAvailable && currentTab != GotoTab)
            {
                mainGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, gotoButton.GetComponent<RectTransform>(), 0));
            }

            // The vertical outline segments flatten to 0 in narrow width and stand at 44 scaled
            // units in full width.
            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalLeftBorder, new Vector2(1, 0) * scaleFactor));
            mainGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalRightBorder, new Vector2(1, 0) * scaleFactor));
        }
        #endregion IF ELEVATION PROFIL

        // The per-tab content animations join the same group, so every region moves together.
        mainGroup.AddAnimation(GetAnimChangeSize_TabDescription(targetSize, animDuration));
        mainGroup.AddAnimation(GetAnimChangeSize_TabGoto(targetSize, animDuration));
        
        // Grid
        List<Vector2> icondPosition = GridUtils.GetPositionForItems(Description_IconGrid.childCount, infosGridParam);

        // Each grid child moves to its slot, computed from the child count and the grid parameters
        // set above.
        for (int i = 0; i < Description_IconGrid.childCount; ++i)
        {
            mainGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, Description_IconGrid.GetChild(i) as RectTransform, icondPosition[i]));
        }

        yield return mainGroup.DoAnimation();
        
        // Waits one frame so the forced rebuilds run on the frame after the last animation step.
        yield return null;

        LayoutRebuilder.ForceRebuildLayoutImmediate(DescriptionTab.Find("Viewport/DescriptionTabContent") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate(GotoTab);
        LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);
    }

    /// <summary>
    /// Returns, without running, the animations that size the description text, the info line and
    /// the download-button block for the target width. It also updates fullSize.
    /// </summary>
    private UIAnimation GetAnimChangeSize_TabDescription(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group animGroup = new UIAnim_Group();

        Transform tabcontent = (DescriptionTab.Find("Viewport/DescriptionTabContent")).GetComponent<RectTransform>();
        float scaleFactor = DepartementalMenuManager.ScreenScale;

        RectTransform description = (RectTransform)tabcontent.Find("Description");
        RectTransform infosLine = (RectTransform)tabcontent.Find("InfosLine");
        

        RectTransform dlButtonParents = (RectTransform)infosLine.Find("DownloadButtons");

        fullSize = targetSize.x == 1000 * scaleFactor;
        if (fullSize)
        {
            // In full width the text is 960 wide and the download buttons sit to the right of the
            // grid at x 345.
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, description, new Vector2(960, 0) * scaleFactor, InterpolationType.Lerp, 0, true, false));
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, infosLine, new Vector2(960, 320) * scaleFactor, InterpolationType.Lerp, 0, true, true));

            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, dlButtonParents, new Vector2(260, 270) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dlButtonParents, new Vector2(345, 0) * scaleFactor));
        }
        else
        {
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, description, new Vector2(280, 0) * scaleFactor, InterpolationType.Lerp, 0, true, false));
            // The narrow height has one row per grid child. Three blocs give (150 + 10) × 3 = 480,
            // so the info line becomes 195×750 and the buttons move to y -240, before scaling.
            float heightIconGrid = (infosGridParam.cellSize.y + infosGridParam.spacing.y) * infosLine.Find("IconesGrid").childCount;
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, infosLine, new Vector2(195, heightIconGrid + 270) * scaleFactor, InterpolationType.Lerp, 0, true, true));

            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, dlButtonParents, new Vector2(260, 270) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dlButtonParents, new Vector2(0, -heightIconGrid / 2) * scaleFactor));
        }

        return animGroup;
    }

    /// <summary>
    /// Returns the go-to tab animations. In full width the four distance cells sit side by side at
    /// x 180, 480, 680 and 880, divided by two vertical separators 172 tall. In narrow width they
    /// stack at y 0, -210, -420 and -630, divided by horizontal separators 230 wide.
    /// </summary>
    private UIAnimation GetAnimChangeSize_TabGoto(Vector2 targetSize, float animDuration)
    {
        UIAnim_Group animGroup = new UIAnim_Group();

        float scaleFactor = DepartementalMenuManager.ScreenScale;

        Transform tabcontent = GotoTab.Find("Viewport/GotoTabContent");
        RectTransform text = (RectTransform)tabcontent.Find("Text");

        RectTransform addressIcon = (RectTransform)tabcontent.Find("Adresse/IconAddress");
        RectTransform addressText = (RectTransform)tabcontent.Find("Adresse/AddressText");

        RectTransform distances = (RectTransform)tabcontent.Find("Distances");
        RectTransform dist_separatorLeft = (RectTransform)distances.Find("SeparatorLeft");
        RectTransform dist_separatorRight = (RectTransform)distances.Find("SeparatorRight");
        RectTransform dist_separator2 = (RectTransform)distances.Find("Separator2");
        RectTransform dist_separator3 = (RectTransform)distances.Find("Separator3");
        RectTransform dist_separator4 = (RectTransform)distances.Find("Separator4");
        RectTransform dist_distance = (RectTransform)distances.Find("Distance");
        RectTransform dist_walk = (RectTransform)distances.Find("Walk");
        RectTransform dist_cycle = (RectTransform)distances.Find("Cycle");
        RectTransform dist_car = (RectTransform)distances.Find("Car");

        if (targetSize.x == 1000 * scaleFactor)
        {
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, text, new Vector2(960, 170) * scaleFactor, InterpolationType.Lerp, 0, true, false));

            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, addressIcon, new Vector2(334, -20) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, addressText, new Vector2(460, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, addressText, new Vector2(460, 250) * scaleFactor));

            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, distances, new Vector2(960, 170) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration / 2, dist_separatorLeft, new Vector2(35, -85) * scaleFactor));
            // Each outer separator first shrinks to 1×1 and then grows to its new shape, each half
            // in half the duration, so it turns between vertical and horizontal through a dot.
            UIAnim_Sequence seq1 = new UIAnim_Sequence();
            seq1.AddAnimation(new UIAnim_ChangeSize(animDuration/2, dist_separatorLeft, new Vector2(1, 1) * scaleFactor));
            seq1.AddAnimation(new UIAnim_ChangeSize(animDuration/2, dist_separatorLeft, new Vector2(1, 172) * scaleFactor));
            animGroup.AddAnimation(seq1);
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separatorRight, new Vector2(330, -85) * scaleFactor));
            UIAnim_Sequence seq2 = new UIAnim_Sequence();
            seq2.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, dist_separatorRight, new Vector2(1, 1) * scaleFactor));
            seq2.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, dist_separatorRight, new Vector2(1, 172) * scaleFactor));
            animGroup.AddAnimation(seq2);
            // The inner separators 2 to 4 collapse to 0 in full width and appear only as
            // horizontal lines at y 430, 220 and 0 in narrow width.
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, dist_separator2, new Vector2(0, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separator2, new Vector2(0, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, dist_separator3, new Vector2(0, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separator3, new Vector2(0, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, dist_separator4, new Vector2(0, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separator4, new Vector2(0, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_distance, new Vector2(180, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_walk, new Vector2(480, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_cycle, new Vector2(680, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_car, new Vector2(880, 0) * scaleFactor));
        }
        else
        {
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, text, new Vector2(260, 170) * scaleFactor, InterpolationType.Lerp, 0, true, false));

            // In narrow width the address icon and text move to the right (x 360 and 390) and the
            // text narrows to 231.
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, addressIcon, new Vector2(360, -20) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, addressText, new Vector2(390, -30) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, addressText, new Vector2(231, 250) * scaleFactor));

            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, distances, new Vector2(300, 820) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separatorLeft, new Vector2(150, 20) * scaleFactor));
            UIAnim_Sequence seq1 = new UIAnim_Sequence();
            seq1.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, dist_separatorLeft, new Vector2(1, 1) * scaleFactor));
            seq1.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, dist_separatorLeft, new Vector2(230, 1) * scaleFactor));
            animGroup.AddAnimation(seq1);
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separatorRight, new Vector2(150, -190) * scaleFactor));
            UIAnim_Sequence seq2 = new UIAnim_Sequence();
            seq2.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, dist_separatorRight, new Vector2(1, 1) * scaleFactor));
            seq2.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, dist_separatorRight, new Vector2(230, 1) * scaleFactor));
            animGroup.AddAnimation(seq2);
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, dist_separator2, new Vector2(230, 1) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separator2, new Vector2(35, 430) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, dist_separator3, new Vector2(230, 1) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separator3, new Vector2(35, 220) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, dist_separator4, new Vector2(230, 1) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_separator4, new Vector2(35, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_distance, new Vector2(150, 0) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_walk, new Vector2(150, -210) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_cycle, new Vector2(150, -420) * scaleFactor));
            animGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, dist_car, new Vector2(150, -630) * scaleFactor));
        }

        return animGroup;
    }

    int GetTextHeight(Text txt, float width)
    {
        TextGenerator txtGen = new TextGenerator();
        Vector2 txtArea = txt.rectTransform.rect.size;
        txtArea.x = width;
        TextGenerationSettings txtGenSettings = txt.GetGenerationSettings(txtArea);
        return Mathf.CeilToInt(txtGen.GetPreferredHeight(txt.text, txtGenSettings));
    }

    float GetFirstInfoHeight(bool fullWidth)
    {
        float scale = DepartementalMenuManager.ScreenScale;
        RectTransform firstInfosTr = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos");

        if (fullWidth)
        {
            float column1Height = 110 * scale;
            float column2Height = 50 * scale + GetTextHeight(firstInfosTr.Find("Column2/OpeningText").GetComponent<Text>(), 480 * scale);
            return Mathf.Max(column1Height, column2Height);
        }
        else
        {
            float subTitle = 110 * scale;
            float openingBloc = 50 * scale + GetTextHeight(firstInfosTr.Find("Column2/OpeningText").GetComponent<Text>(), 280 * scale);
            float addressBloc = 70 * scale;
            return subTitle + openingBloc + addressBloc;
        }
    }

    float GetSecondInfoHeight(bool fullWidth)
    {
        float scale = DepartementalMenuManager.ScreenScale;
        RectTransform secondInfosTr = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent/SecondInfos");

        if (fullWidth)
        {
            float column1Height = 120 * scale + GetTextHeight(secondInfosTr.Find("Column1/PricesText").GetComponent<Text>(), 400 * scale);
            float column2Height = 120 * scale + GetTextHeight(secondInfosTr.Find("Column2/LanguageValue").GetComponent<Text>(), 420 * scale);

            return Mathf.Max(column1Height, column2Height);
        }
        else
        {
            float priceHeight = 120 * scale + GetTextHeight(secondInfosTr.Find("Column1/PricesText").GetComponent<Text>(), 230 * scale);
            float languageHeight = 120 * scale + GetTextHeight(secondInfosTr.Find("Column2/LanguageValue").GetComponent<Text>(), 230 * scale);
            float descriptionHeight = 60 * scale;

            return priceHeight + languageHeight + descriptionHeight;
        }
    }

    #region SIMULATION

    /// <summary>
    /// Stores references to the simulation bar parts and the chart pointer texts, and sets the
    /// localized play, pause and stop labels. It must run before SetElevationProfil and SetStyles,
    /// which use these fields.
    /// </summary>
    private void InitSimulation()
    {
        Transform bzone = RectTr.Find("ElevationProfil/ButtonZone");
        simuDecoBar = bzone.Find("Deco") as RectTransform;
        simuDecoPlay = bzone.Find("DecoPlay") as RectTransform;
        simuPlayAndSpeed = bzone.Find("Play") as RectTransform;
        simuPause = bzone.Find("Deco/Pause") as RectTransform;
        simuStop = bzone.Find("Deco/Stop") as RectTransform;
        simuSpeedText = bzone.Find("SpeedText").GetComponent<Text>();
        simuPlayText = bzone.Find("Play/PlayText").GetComponent<Text>();
        simuPauseText = bzone.Find("Deco/PauseText").GetComponent<Text>();
        simuStopText = bzone.Find("Deco/StopText").GetComponent<Text>();
        simuPlayText.text = LanguageManager.GetValue("Profil_Start");
        simuPauseText.text = LanguageManager.GetValue("Simulation_pause");
        simuStopText.text = LanguageManager.GetValue("Simulation_stop");

        // The pointer and its altitude and distance labels are updated by SetGraphPointer.
        mGraphPointer = RectTr.Find("ElevationProfil/GraphZone/GraphPointer") as RectTransform;
        simuAltiText = mGraphPointer.Find("Altitude").GetComponent<Text>();
        simuDistText = mGraphPointer.Find("Distance").GetComponent<Text>();
    }


    private void SetElevationProfil()
    {
        Transform profil = RectTr.Find("ElevationProfil");

        // The condition reduces to "MapObject is not a Track", null included; such nodes get no
        // profile and no simulation controls.
        if (CurrentData.MapObject != null && !(CurrentData.MapObject is Track) || CurrentData.MapObject == null)
        {
            profil.gameObject.SetActive(false);
            RectTr.Find("ElevationProfil/ButtonZone").gameObject.SetActive(false);

            return;
        }

        mChart = profil.Find("Chart").GetComponent<Chart>();
        // The chart is drawn from the track's points, passed through TrackUtils, with the current
        // style.
        TrackUtils utils = new TrackUtils((CurrentData.MapObject as Track).Points);
        mChart.SetProfile(currentStyle, utils.track);

        SimulationModuleV2 simMod;
        if (BaseApplication.GetModule(out simMod))
        {
            simMod.SetTrack(CurrentData);
            // Subscribed here and unsubscribed in OnClose. The speed label shows the whole part of
            // the factor, so 2.0 gives x2.
            simMod.simulationEnded += SimMod_simulationEnded;
            simuSpeedText.text = "x" + ((int)simMod.speedFactor).ToString("0");
        }
    }

    private void SimMod_simulationEnded(object sender, EventArgs e)
    {
        // Stops every coroutine of this panel, including any tab switch, so tabSwitching is reset
        // by hand before the bar returns to its stopped layout.
        StopAllCoroutines();
        tabSwitching = false;
        StartCoroutine(SwitchSimulationStop());
    }

    private void PlayClick()
    {
        SimulationModuleV2 simMod;
        if (BaseApplication.GetModule(out simMod))
        {
            // Input is ignored while the bar animates or while the camera is still aligning to the
            // track.
            if (simuAnimating)
                return;

            if (!BaseApplication.GetInstance().CameraMgr.alignmentCompleted)
                return;

            // A stopped or paused simulation starts or resumes and the bar opens. A click while
            // playing doubles the speed instead.
            if (!simMod.isPlaying || simMod.Paused)
            {
                StartCoroutine(SwitchSimulationPlay());
                simMod.Play();
                simuSpeedText.text = "x" + ((int)simMod.speedFactor).ToString("0");
            }
            else
            {
                float newSpeedFactor = simMod.speedFactor * 2;
                // The speed cycles 1, 2, 4, 8, 16 and then back to 1: for example 16 × 2 = 32 is
                // above 16 and resets to 1, while 8 × 2 = 16 is kept.
                if ((int)newSpeedFactor > 16)
                {
                    newSpeedFactor = 1;
                }
                simMod.SetSpeedFactor(newSpeedFactor);
                simuSpeedText.text = "x" + ((int)simMod.speedFactor).ToString("0");

            }
        }
    }

    private void StopClick()
    {
        // Same guards as PlayClick; a stop closes the bar and stops the simulation.
        if (simuAnimating)
            return;

        if (!BaseApplication.GetInstance().CameraMgr.alignmentCompleted)
            return;


        SimulationModuleV2 simMod;
        if (BaseApplication.GetModule(out simMod))
        {
            StartCoroutine(SwitchSimulationStop());
            simMod.Stop();
        }
    }

    /// <summary>
    /// Toggles pause without changing the bar layout; it uses the same guards as PlayClick.
    /// </summary>
    private void PauseClick()
    {
        if (simuAnimating)
            return;

        if (!BaseApplication.GetInstance().CameraMgr.alignmentCompleted)
            return;


        SimulationModuleV2 simMod;
        if (BaseApplication.GetModule(out simMod))
        {
            if (simMod.Paused)
            {
                simMod.Play();
            }
            else
            {
                simMod.Pause();
            }
        }
    }

    /// <summary>
    /// Every frame, when a simulation module, a chart and a Track all exist, the pointer follows
    /// the simulation while it plays and the camera is aligned; otherwise the pointer is hidden.
    /// </summary>
    void Update()
    {
        SimulationModuleV2 simMod;
        if (
            BaseApplication.GetModule(out simMod))
        {
            if (mChart != null)
            {
                if (CurrentData.MapObject != null && (CurrentData.MapObject as Track) != null)
                {
                    bool alignementCompleted = BaseApplication.GetInstance().CameraMgr.alignmentCompleted;

                    if (simMod.isPlaying && alignementCompleted)
                    {
                        SetGraphPointer(simMod);
                    }
                    else
                    {
                        mGraphPointer.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    private void SetGraphPointer(SimulationModuleV2 simMod)
    {
        // The chart maps the simulation's progress fraction to a point on its curve. A zero vector
        // hides the pointer.
        Vector2 graphPointPos = mChart.GetPointPositionOnCurve(simMod.animationFrac);
        mGraphPointer.gameObject.SetActive(graphPointPos != Vector2.zero);
        mGraphPointer.anchoredPosition3D = graphPointPos;

        // Elevation shows as a whole number of metres (412.7 gives "413 m"), and distance shows
        // with one decimal and a point (3.46 gives "3.5 km").
        simuAltiText.text = simMod.CurrentElevation.ToString("0 m");
        simuDistText.text = simMod.CoveredDistanceInKilometers.ToString("0.0 km", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Applies the three simulation colours from the style. The third colours only the deco bar
    /// background; the first colours the icons, the pointer and the profile separator.
    /// </summary>
    void SetSimulationStyles()
    {
        Color df_color = currentStyle.GetColor(DptFicheRandoStyle.simu_color1);
        Color f_color = currentStyle.GetColor(DptFicheRandoStyle.simu_color2);
        Color bg_color = currentStyle.GetColor(DptFicheRandoStyle.simu_color3);

        simuDecoBar.GetComponent<Image>().color = bg_color;

        simuDecoPlay.GetComponent<Image>().sprite = currentStyle.GetSprite(DptFicheRandoStyle.simu_decoIcon);
        simuDecoPlay.GetComponent<Image>().color = df_color;
        simuPlayAndSpeed.GetComponent<Image>().sprite = currentStyle.GetSprite(DptFicheRandoStyle.simu_playIcon);
        simuPlayAndSpeed.GetComponent<Image>().color = df_color;

        simuPause.GetComponent<Image>().sprite = currentStyle.GetSprite(DptFicheRandoStyle.simu_pauseIcon);
        simuPause.GetComponent<Image>().color = df_color;
        simuStop.GetComponent<Image>().sprite = currentStyle.GetSprite(DptFicheRandoStyle.simu_stopIcon);
        simuStop.GetComponent<Image>().color = df_color;

        mGraphPointer.GetComponent<Image>().sprite = currentStyle.GetSprite(DptFicheRandoStyle.simu_graphPointer);
        mGraphPointer.GetComponent<Image>().color = df_color;
        RectTr.Find("ElevationProfil/Separator").GetComponent<Image>().color = df_color;

    }

    /// <summary>
    /// Opens the bar for playing: the deco bar widens to 490 scaled units and fades in, the play
    /// label fades out, the speed label fades in, and the play/speed button moves to x -255, all
    /// over 0.3 s.
    /// </summary>
    private IEnumerator SwitchSimulationPlay()
    {
        simuAnimating = true;

        float time = 0.3f;
        float scale = DepartementalMenuManager.ScreenScale;

        UIAnim_Group group = new UIAnim_Group();

        group.AddAnimation(new UIAnim_ChangeSize(time, simuDecoBar, new Vector2(490, 0) * scale, InterpolationType.Lerp, 0, true, false));
        group.AddAnimation(new UIAnim_ChangeAlphaGroup(time, simuDecoBar, 1));
        group.AddAnimation(new UIAnim_ChangeAlphaGroup(time, simuPlayText.rectTransform, 0));
        group.AddAnimation(new UIAnim_ChangeAlphaGroup(time, simuSpeedText.rectTransform, 1));
        group.AddAnimation(new UIAnim_GoToPosition(time, simuPlayAndSpeed, new Vector2(-255, 0)));

        // simuAnimating stays set until the group finishes, which blocks the button handlers for
        // the 0.3 s.
        yield return group.DoAnimation();
        simuAnimating = false;
    }

    /// <summary>
    /// Reverses SwitchSimulationPlay: the bar shrinks to 0 and fades out, the play label returns,
    /// the speed label hides, and the button moves back to x -275.
    /// </summary>
    private IEnumerator SwitchSimulationStop()
    {
        simuAnimating = true;

        float time = 0.3f;
        float scale = DepartementalMenuManager.ScreenScale;

        UIAnim_Group group = new UIAnim_Group();

        group.AddAnimation(new UIAnim_ChangeSize(time, simuDecoBar, new Vector2(0, 0) * scale, InterpolationType.Lerp, 0, true, false));
        group.AddAnimation(new UIAnim_ChangeAlphaGroup(time, simuDecoBar, 0));
        group.AddAnimation(new UIAnim_ChangeAlphaGroup(time, simuPlayText.rectTransform, 1));
        group.AddAnimation(new UIAnim_ChangeAlphaGroup(time, simuSpeedText.rectTransform, 0));
        group.AddAnimation(new UIAnim_GoToPosition(time, simuPlayAndSpeed, new Vector2(-275, 0)));

        yield return group.DoAnimation();
        simuAnimating = false;
    }

    #endregion
}
