/*
 * Builds a ski-area detail panel from one DataNode and keeps its list, its filter panel and a 3D
 * display group in step. Init sorts the node's children into slopes (by colour or ski-lift type)
 * and stations, then fills the header, opening counts and distances, and builds the filter
 * buttons. CreateAllItems runs as a coroutine that creates one list cell per child and sets
 * mItemCreated when it is done; SeeAllClicked waits for that flag before it swaps the domain view
 * for the list and filter views. Station, activity and toggle choices live in static dictionaries,
 * so they carry over to the next instance when OnClose finds the menu URL still inside this node
 * (saveInfos); otherwise OnClose clears them. Every show and hide in 3D goes through a group named
 * after CurrentData.Name.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UITemplateUsageCustom;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Acts as both the panel and its list owner: the base list class supplies sorting, packing, item
/// creation and filtering hooks, and this class overrides FilterNodes.
/// </summary>
public class FicheDomaine : BaseListBehavior, IMenu<FicheDomaineStyle, FicheDomaineData>
{
	public Text Title;
    public Text City;
    public GameObject CityIcon;

    public Text Opening;
    public Image OpeningIcon;
    public GameObject OpeningBloc;

    public TitleAndTextBloc Informations;
  

    //weather
    public GameObject SnowWeatherInfos;
    public GameObject SnowDown;
    public GameObject SnowTop;
  
    //slopes
    public GameObject SkiLift;
    public GameObject Slope;
    public GameObject SlopeInfoBloc;
    public Text SlopeTitle;
    public Text SlopSubTitle;
    public GameObject GreenSlopeBloc;
    public GameObject BlueSlopeBloc;
    public GameObject RedSlopeBloc;
    public GameObject BlackSlopeBloc;
    public UnityEngine.UI.Button SeeSlopesButton;
    public Text SeeSlopesText;

    //List
    private Style currentStyle;
    public RectTransform ListPart;
    public GameObject DomainPart;
    public GameObject FiltersPart;

    public GameObject FiltersStationsBloc;
    public GameObject FiltersStationsParent;

    public GameObject FiltersActivityBloc;
    public GameObject FiltersActivityParent;

    public UnityEngine.UI.Toggle greenToggle;
    public UnityEngine.UI.Toggle blueToggle;
    public UnityEngine.UI.Toggle redToggle;
    public UnityEngine.UI.Toggle blackToggle;
    public UnityEngine.UI.Toggle openToggle;

    public ContentFitterRefresh[] contentFitter;
    public UnityEngine.UI.Button pdfButton;

    /// <summary>
    /// Colour keywords are compared whole against the lowercased slopeColor or slope_color value,
    /// so "Piste Verte" becomes "piste verte" and counts as green, while "vert foncé" matches none
    /// of these lists.
    /// </summary>
    private static List<string> greenKeyword = new List<string>() { "green", "vert", "verte", "piste verte" };
    private static List<string> blueKeyword = new List<string>() { "blue", "bleu", "bleue", "piste bleue" };
    private static List<string> redKeyword = new List<string>() { "red", "rouge", "piste rouge" };
    private static List<string> blackKeyword = new List<string>() { "black", "noir", "noire", "piste noire" };
    /// <summary>
    /// Matched against the lowercased "type" value, not the colour, and tested before any colour,
    /// so a ski lift that also has a colour is counted only as SkiLift.
    /// </summary>
    private static List<string> skiLiftKeyword = new List<string>() { "skilift", "remontee", "remontees", "remontée", "remontées" };
    /// <summary>
    /// Keyed by the toggle's GameObject name; being static, it outlives this panel and lets a new
    /// instance restore toggles until OnClose clears it.
    /// </summary>
    private static Dictionary<string, bool> activationByToggleName = new Dictionary<string, bool>();
    /// <summary>
    /// True means the station is selected; once any entry is true, FilterNodes keeps only slopes
    /// whose "secteur" equals a selected station's Id.
    /// </summary>
    private static Dictionary<DataNode, bool> stationsFilterOn = new Dictionary<DataNode, bool>();
    /// <summary>
    /// Keyed by the raw "type" string as it appears in the content, not lowercased; a new activity
    /// starts as true, meaning shown.
    /// </summary>
    private static Dictionary<string, bool> activityFilterOn = new Dictionary<string, bool>();
    protected List<IMenu<InfosEnum, InfosEnum>> mCurrentItems = new List<IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// One list cell per child node, used by UpdateFilters to show or hide cells and by Select and
    /// Deselect; a node seen twice is logged and keeps its first cell.
    /// </summary>
    protected Dictionary<DataNode, IMenu<InfosEnum, InfosEnum>> mCurrentItemsByData = new Dictionary<DataNode, IMenu<InfosEnum, InfosEnum>>();
    /// <summary>
    /// Set true only at the very end of CreateAllItems; SeeAllClicked and SwitchAtInit depend on
    /// it.
    /// </summary>
    protected bool mItemCreated = false;

    private Dictionary<DataNode, GameObject> stationsGameObject = new Dictionary<DataNode, GameObject>();
    private Dictionary<string, GameObject> activityGameObject = new Dictionary<string, GameObject>();

    /// <summary>
    /// Keys come from GetValuePack of each pack key, and UpdateFilters looks the same keys up in
    /// activityFilterOn to hide a separator whose activity is switched off.
    /// </summary>
    private Dictionary<string, GameObject> separatorByType = new Dictionary<string, GameObject>();
    private Dictionary<string, List<DataNode>> nodesByPack = new Dictionary<string, List<DataNode>>();
    /// <summary>
    /// Fold state per pack that has a separator; false, the starting value, means that pack's list
    /// cells stay hidden.
    /// </summary>
    private Dictionary<string, bool> showMenuItemByPack = new Dictionary<string, bool>();

    /// <summary>
    /// Running sums built in AddSlope from rounded Track.Distance of non-lift track slopes: all of
    /// them for the max, open ones only for this field.
    /// </summary>
    private int openSlopesDistance = 0;
    private int maxOpenSlopesDistance = 0;
    private Dictionary<SlopeType, List<DataNode>> slopesByColor = new Dictionary<SlopeType, List<DataNode>>();
    private List<DataNode> stations = new List<DataNode>();
    /// <summary>
    /// Every classified type starts at zero so AddSlope can increment without a key check; Other
    /// has no entry and is never passed to AddSlope.
    /// </summary>
    private Dictionary<SlopeType, int> openSlopesCount = new Dictionary<SlopeType, int>{
        {SlopeType.SkiLift, 0},
        {SlopeType.Green, 0},
        {SlopeType.Blue, 0},
        {SlopeType.Red, 0},
        {SlopeType.Black, 0}
    };
    private Displayer3D disp3D;
    /// <summary>
    /// Static so the next instance can tell whether the previous one closed while navigating inside
    /// this node; OnClose sets it.
    /// </summary>
    private static bool saveInfos = false;
    /// <summary>
    /// Invisible full-click button created on the main canvas; it is shown only in list view and
    /// returns to the domain view.
    /// </summary>
    private GameObject FakeBack;
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }

    public bool IsSelected { get; set; }
    public bool IsPopup { get { return false; } }
    
    public enum SlopeType
    {
        Green,
        Blue,
        Red,
        Black,
        SkiLift,
        Other
    }
    /// <summary>
    /// The order of steps matters: InitAllData must fill slopesByColor, stations and
    /// stationsFilterOn before SetSlopesInfo and SetFilters read them, and CreateFakeBack must run
    /// before anything can show FakeBack.
    /// </summary>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;

        disp3D = BaseApplication.GetInstance().Disp3D;
        // Registers the group under the domain's name; every later ShowData, HideData and the
        // final RemoveGroup use this same name.
        disp3D.AddGroup(CurrentData.Name, DataManager.GetInstance().GetNodeAndChildren(CurrentData.Url));

        RectTr.SetParent(pParent);
        currentStyle = pStyle;

        InitAllData();
        CreateFakeBack();

        SetMainInfo();
        SetSlopesInfo();
        SetFilters();

        // Item creation is spread over many frames, so the domain view is shown meanwhile and the
        // list and filters stay hidden.
        StartCoroutine(CreateAllItems());
        FiltersPart.SetActive(false);
        ListPart.gameObject.SetActive(false);
        DomainPart.SetActive(true);

        SeeSlopesButton.onClick.AddListener(SeeAllClicked);

        // The listener is attached before any saved value is restored, so restoring a value that
        // differs from the current one runs ToggleChanged and UpdateFilters.
        SetToggle(greenToggle);
        SetToggle(blueToggle);
        SetToggle(redToggle);
        SetToggle(blackToggle);
        SetToggle(openToggle);

        SetPDF();

        // On a fresh open only the domain itself and its stations are drawn in 3D; the children
        // appear once the list view applies the filters.
        if (!saveInfos)
        {
            disp3D.HideData(CurrentData.Children, CurrentData.Name);
            disp3D.ShowData(CurrentData, false, false, CurrentData.Name);
            disp3D.ShowData(stations, CurrentData.Name);
        }

        StartCoroutine(Refresh());
      
        if (saveInfos)
        {
            // When state was saved, the panel waits for the items and then reopens directly in
            // list view.
            StartCoroutine(SwitchAtInit());
        }

        StartCoroutine(SetPhotoAndVideo());

        SetActivities(FicheDomaineData.activities.Value, "DomainePart/Activities_TitleAndGridTextBloc"     , LanguageManager.GetValue("FicheDomaine_Activity"), "FicheDomaineTitle", "FicheTextBase");
        // With no children there is nothing to list, so the button is hidden.
        SeeSlopesButton.gameObject.SetActive(CurrentData.Children.Count > 0);

        //CAMERA

        if (CurrentData.MapObject == null)
        {
            // Without a map object of its own, the camera is centred on all children's geometry: a
            // Point adds its coordinate, a Track adds every point, and a Zone adds every point of
            // every ring of every polygon.
            CameraManager camMgr = BaseApplication.GetInstance().CameraMgr;
            List<Vector3> pts = new List<Vector3>();

            for(int i=0;i< CurrentData.Children.Count;i++)
            {
                if (CurrentData.Children[i].MapObject != null)
                {
                    if (CurrentData.Children[i].MapObject is Point)
                    {
                        pts.Add(CurrentData.Children[i].MapObject.WorldCoordinates);
                    }
                    else if (CurrentData.Children[i].MapObject is Track)
                    {
                        pts.AddRange((CurrentData.Children[i].MapObject as Track).Points);
                    }
                    else if (CurrentData.Children[i].MapObject is Zone)
                    {
                        List<List<List<Vector3>>> data = (CurrentData.Children[i].MapObject as Zone).PointsList;
                        for (int j = 0; j < data.Count; j++)
                        {
                            for (int k = 0; k < data[j].Count; k++)
                            {
                                pts.AddRange(data[j][k]);
                            }
                        }
                    }
                }
            }

            // The flattened point list is handed to the camera manager, and the resulting position
            // is used for the move.
            Vector3 camPos = camMgr.CenteringCoordsOn(pts.ToArray());
            camMgr.GoTo(camPos, true);
        }
    }

    /// <summary>
    /// Polls once per frame until CreateAllItems has finished, since SeeAllClicked would otherwise
    /// return without doing anything.
    /// </summary>
    private IEnumerator SwitchAtInit()
    {
        while (!mItemCreated)
        {
            yield return null;
        }

        SeeAllClicked();
    }

    /// <summary>
    /// Turns each entry of the media array into a MediaInfo, yielding one frame per entry; the
    /// viewer's parent is shown at height 281 only when at least one media exists, and hidden
    /// otherwise.
    /// </summary>
    private IEnumerator SetPhotoAndVideo()
    {
        ImageViewer lViewer = GetComponentInChildren<ImageViewer>();

        List<MediaInfo> lMedias = new List<MediaInfo>();

        if (CurrentData.ContentNode[FicheServiceBaseData.Medias.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.Medias.Value].Count; ++i)
            {
                JSONNode lInfos = CurrentData.ContentNode[FicheServiceBaseData.Medias.Value][i];
                lMedias.Add(new MediaInfo(lInfos));
                yield return null;
            }
        }

        if (lMedias.Count != 0)
        {
            lViewer.transform.parent.gameObject.SetActive(true);
            lViewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281);
            lViewer.SetItems(lMedias, currentStyle);
        }
        else
        {
            lViewer.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fills a TitleAndGridTextBloc found by path with the string list read from the JSON array
    /// under pJSonTag, and hides the bloc when that list is empty.
    /// </summary>
    private void SetActivities(string pJSonTag, string pObjPath, string pTitle, string pTitleStyle, string pTxtStyle)
    {
        TitleAndGridTextBloc infos = transform.Find(pObjPath).GetComponent<TitleAndGridTextBloc>();
        if (infos == null)
        {
            Debug.LogError("Object (" + pObjPath + ") doesn't contains TitleAndGridTextBloc");
            return;
        }
        
        List<string> data = Utils.CreateListFromJSONTable(CurrentData.ContentNode[pJSonTag]);
        if (data.Count > 0)
        {
            infos.SetInfos(pTitle, data, pTitleStyle, pTxtStyle);
        }
        else
        {
            infos.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The first instance to see a toggle name records its current value; later instances overwrite
    /// the toggle with that recorded value.
    /// </summary>
    private void SetToggle(Toggle toggle)
    {
        toggle.onValueChanged.AddListener(delegate { ToggleChanged(toggle); });
        if (activationByToggleName.ContainsKey(toggle.name))
        {
            toggle.isOn = activationByToggleName[toggle.name];
        }
        else
        {
            activationByToggleName.Add(toggle.name, toggle.isOn);
        }
    }

    /// <summary>
    /// Classifies each child once: a child with a slope colour becomes a slope (a ski lift when its
    /// type matches, otherwise by colour), and a child without colour whose template is
    /// StationPopup becomes a station. A coloured child matching no keyword is dropped from the
    /// counts.
    /// </summary>
    private void InitAllData()
    {
        DataNode nodeToAdd = null;

        bool hasOpenCloseModule;
        OpenCloseModule openCloseModule;
        hasOpenCloseModule = BaseApplication.GetModule<OpenCloseModule>(out openCloseModule);

        for (int i = 0; i < CurrentData.Children.Count; i++)
        {
            nodeToAdd = CurrentData.Children[i];

            // Example: slopeColor "Bleue" gives "bleue", which is in blueKeyword, so the node goes
            // to Blue; slopeColor wins when both keys are filled.
            if (!string.IsNullOrEmpty(nodeToAdd.ContentNode["slopeColor"]) || !string.IsNullOrEmpty(nodeToAdd.ContentNode["slope_color"]))
            {
                string color = "";
		if (!string.IsNullOrEmpty(nodeToAdd.ContentNode["slopeColor"]))
		{
		    color = nodeToAdd.ContentNode["slopeColor"].Value.ToLowerInvariant();
		}
		else if (!string.IsNullOrEmpty(nodeToAdd.ContentNode["slope_color"]))
		{
		    color = nodeToAdd.ContentNode["slope_color"].Value.ToLowerInvariant();
		}
                string activity = "";
                if (!string.IsNullOrEmpty(nodeToAdd.ContentNode["type"]))
                {
                    activity = nodeToAdd.ContentNode["type"].Value.ToLowerInvariant();
                }

                // The state stays CLOSE when there is no open/close module or when it has no entry
                // for this node's id, so such slopes count only toward totals.
                OpenCloseModule.OpenState openingState = OpenCloseModule.OpenState.CLOSE;

                OpenCloseModule.OpenState temp;
                if (hasOpenCloseModule)
                {
                    if (openCloseModule.GetInfoIfExists(nodeToAdd.ContentNode["id"], out temp))
                    {
                        openingState = temp;
                    }
                }
                
                if (skiLiftKeyword.Contains(activity))
                {
                    AddSlope(SlopeType.SkiLift, nodeToAdd, openingState);
                }
                else if (greenKeyword.Contains(color))
                {
                    AddSlope(SlopeType.Green, nodeToAdd, openingState);
                }
                else if (blueKeyword.Contains(color))
                {
                    AddSlope(SlopeType.Blue, nodeToAdd, openingState);
                }
                else if (redKeyword.Contains(color))
                {
                    AddSlope(SlopeType.Red, nodeToAdd, openingState);
                }
                else if (blackKeyword.Contains(color))
                {
                    AddSlope(SlopeType.Black, nodeToAdd, openingState);
                }
            }
            else if (nodeToAdd.Behaviour.MainTemplate == "StationPopup")
            {
                stations.Add(nodeToAdd);
                
                // A station already present in the static dictionary keeps its selection from a
                // previous instance.
                if (!stationsFilterOn.ContainsKey(nodeToAdd))
                {
                    stationsFilterOn.Add(nodeToAdd, false);
                }
            }
        }
    }

    /// <summary>
    /// Writes title, description, city and altitudes, and hides each element whose value is empty
    /// so that no blank rows are left.
    /// </summary>
    private void SetMainInfo()
    {
        Title.text = CurrentData.Name;

        Informations.SetInfos(LanguageManager.GetValue("FicheDomaine_Infos"), (string)CurrentData.ContentNode[FicheDomaineData.description.Value], "FicheDomaineTitle", "FicheTextBase");
        Informations.gameObject.SetActive(!string.IsNullOrEmpty((string)CurrentData.ContentNode[FicheDomaineData.description.Value]));
        
        City.text = (string)CurrentData.ContentNode[FicheDomaineData.city.Value];
        if (string.IsNullOrEmpty(City.text))
        {
            City.gameObject.SetActive(false);
            CityIcon.SetActive(false);
        }

        if (!string.IsNullOrEmpty((string)CurrentData.ContentNode[FicheDomaineData.altMin.Value]))
        {
            SnowDown.GetComponentInChildren<Text>().text = (string)CurrentData.ContentNode[FicheDomaineData.altMin.Value] + " m";
        }
        else
        {
            SnowDown.gameObject.SetActive(false);
        }
        if (!string.IsNullOrEmpty((string)CurrentData.ContentNode[FicheDomaineData.altMax.Value]))
        {
            SnowTop.GetComponentInChildren<Text>().text = (string)CurrentData.ContentNode[FicheDomaineData.altMax.Value] + " m";
        }
        else
        {
            SnowTop.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the counts and distances gathered by InitAllData, so it must run after it.
    /// </summary>
    private void SetSlopesInfo()
    {
        SetOpenSlopeInfo(SkiLift.GetComponentInChildren<Text>(), SlopeType.SkiLift, SkiLift);
        SetOpenSlopeInfo(GreenSlopeBloc.GetComponentInChildren<Text>(), SlopeType.Green, GreenSlopeBloc);
        SetOpenSlopeInfo(BlueSlopeBloc.GetComponentInChildren<Text>(), SlopeType.Blue, BlueSlopeBloc);
        SetOpenSlopeInfo(RedSlopeBloc.GetComponentInChildren<Text>(), SlopeType.Red, RedSlopeBloc);
        SetOpenSlopeInfo(BlackSlopeBloc.GetComponentInChildren<Text>(), SlopeType.Black, BlackSlopeBloc);

        // The ski-lift count is left out, so the block is hidden when only lifts exist.
        SlopeInfoBloc.SetActive(GreenSlopeBloc.activeSelf || RedSlopeBloc.activeSelf || BlackSlopeBloc.activeSelf || BlueSlopeBloc.activeSelf);

        // A slope_distance in the content replaces the computed one. Otherwise, with 12 open out
        // of 40 the text becomes "12 / 40 km"; with 0 open it becomes "40 km"; with both at 0 the
        // text is "0" and the Slope element is hidden.
        string slopeDistance = CurrentData.ContentNode[FicheDomaineData.slope_distance.Value];
        if (string.IsNullOrEmpty(slopeDistance))
        {
            slopeDistance = openSlopesDistance.ToString() + " / " + maxOpenSlopesDistance.ToString();
            if (openSlopesDistance == 0)
            {
                slopeDistance = maxOpenSlopesDistance.ToString();
            }
        }

        if (!string.IsNullOrEmpty(slopeDistance) && slopeDistance != "0")
        {
            slopeDistance += " km";
            Slope.GetComponentInChildren<Text>().text = slopeDistance;
        }
        else
        {
            Slope.SetActive(false);
        }
    }

    /// <summary>
    /// Shows open over total for one type, for example 3 open of 7 green gives "3/7", and hides the
    /// bloc when no slope of that type was found.
    /// </summary>
    public void SetOpenSlopeInfo(Text pText,SlopeType pType,GameObject bloc)
    {
        if (openSlopesCount.ContainsKey(pType) && slopesByColor.ContainsKey(pType))
        {
            string texte = openSlopesCount[pType].ToString();
            texte += "/" + slopesByColor[pType].Count.ToString();
            pText.text = texte;
        }
        else
        {
            if (slopesByColor.ContainsKey(pType))
            {
                string texte = openSlopesCount[pType].ToString();
                texte += "/" + slopesByColor[pType].Count.ToString();
                pText.text = texte;
            }
            else
            {
                bloc.SetActive(false);
            }
        }

    }
    /// <summary>
    /// Builds the list in pack order, adding a foldable separator before each non-empty pack except
    /// "nopack", and only when there is more than one pack. Each cell's OnOpen runs in a parallel
    /// coroutine group named after the domain.
    /// </summary>
    protected virtual IEnumerator CreateAllItems()
    {
        mItemCreated = false;

        mCurrentItems.Clear();

        List<DataNode> lData = SortNodes(CurrentData.Children, CurrentData);

        Dictionary<string, List<DataNode>> lDicData = PackNodes(lData, CurrentData);
        nodesByPack = lDicData;
        showMenuItemByPack.Clear();

        foreach (KeyValuePair<string, List<DataNode>> pair in lDicData)
        {
            Debug.Log(pair.Key + " : " + pair.Value.Count);
            if (lDicData.Keys.Count > 1 && pair.Value.Count != 0 && pair.Key != "nopack")
            {
                var packKey = pair.Key;
                GameObject lDisplayButton = CreateSeparator(packKey);
                lDisplayButton.GetComponentInChildren<Button>().onClick.AddListener((() =>
                {
                    PackClicked(packKey, lDisplayButton);
                }));

                showMenuItemByPack.Add(pair.Key, false);

                lDisplayButton.transform.Find("ButtonFold/IconShow").gameObject.SetActive(showMenuItemByPack[packKey]);
                lDisplayButton.transform.Find("ButtonFold/IconHide").gameObject.SetActive(!showMenuItemByPack[packKey]);


                // The separator is also stored by GetValuePack of the key, which is the name
                // UpdateFilters matches against activity filters.
                separatorByType.Add(GetValuePack(packKey), lDisplayButton);
            }

            foreach (DataNode lCurrentNode in pair.Value)
            {
                if (mCurrentItemsByData.ContainsKey(lCurrentNode))
                {
                    Debug.LogWarning("SimpleList : The same data is defined twice : " + lCurrentNode.Url);
                }
                else
                {
                    IMenu<InfosEnum, InfosEnum> lCell = CreateItem(lCurrentNode, ListPart, "", null);
                    if (lCell != null)
                    {
                        mCurrentItemsByData.Add(lCurrentNode, lCell);
                        // Opening runs in parallel, but the loop waits while more than five
                        // coroutines of this group are active, and waits again after the loop
                        // until all of them have finished.
                        CoroutineObject.StartCoroutineInParallel(CurrentData.Name, mCurrentItemsByData[lCurrentNode].OnOpen());
                    }
                }

                while (CoroutineObject.GetParallelCoroutine(CurrentData.Name) > 5) yield return null;
            }
        }

        while (CoroutineObject.GetParallelCoroutine(CurrentData.Name) > 0) yield return null;

        // The filter panel is turned on but kept fully transparent so that Refresh can measure its
        // height for FakeFilter; it is then hidden and its opacity restored.
        CanvasGroup cnvGrp = FiltersPart.GetComponent<CanvasGroup>();
        cnvGrp.alpha = 0;
        FiltersPart.SetActive(true);
        yield return Refresh();
        yield return null;
        FiltersPart.SetActive(false);
        cnvGrp.alpha = 1;
        mItemCreated = true;
    }

    /// <summary>
    /// Ignored until every list cell exists. Switches to list view, removes the domain and stations
    /// from 3D, and lets UpdateFilters draw only the filtered children.
    /// </summary>
    private void SeeAllClicked()
    {
        if (!mItemCreated)
        {
            return;
        }

        FiltersPart.SetActive(true);
        ListPart.gameObject.SetActive(true);
        DomainPart.SetActive(false);
        disp3D.HideData(stations, CurrentData.Name);
        disp3D.HideData(CurrentData, false, CurrentData.Name);

        FakeBack.SetActive(true);
        UpdateFilters();
    }

    /// <summary>
    /// ResetFilters changes toggles, which can run UpdateFilters and show children in 3D; the later
    /// HideData on the children is what leaves the domain view clean, so it must stay after
    /// ResetFilters.
    /// </summary>
    private void BackToMainFiche()
    {
        FiltersPart.SetActive(false);
        ListPart.gameObject.SetActive(false);
        DomainPart.SetActive(true);

        // Restores station and colour/open filters only; activity filters keep their current
        // values.
        ResetFilters();
        
        disp3D.HideData(CurrentData.Children, CurrentData.Name);
        disp3D.ShowData(stations, CurrentData.Name);
        disp3D.ShowData(CurrentData, false, false, CurrentData.Name);

        FakeBack.SetActive(false);
    }

    /// <summary>
    /// Saves the new value under the toggle's name so the next instance can restore it.
    /// </summary>
    private void ToggleChanged(Toggle toggle)
    {
        activationByToggleName[toggle.name] = toggle.isOn;
        UpdateFilters();
    }

    /// <summary>
    /// Flips the station's selection, so calling it on an already selected station deselects it,
    /// and then opens the list view.
    /// </summary>
    public void StationClickedFromPopup(DataNode currentData)
    {
        StationsFilterClicked(currentData);
        SeeAllClicked();
    }

    /// <summary>
    /// CloseWrap is active while the station is selected.
    /// </summary>
    private void StationsFilterClicked(DataNode station)
    {
        stationsFilterOn[station] = !stationsFilterOn[station];
        stationsGameObject[station].transform.Find("CloseWrap").gameObject.SetActive(stationsFilterOn[station]);
        UpdateFilters();
    }

    /// <summary>
    /// Flips whether the activity is shown; CloseWrap follows the new value.
    /// </summary>
    private void ActivityFilterClicked(string activity)
    {
        activityFilterOn[activity] = !activityFilterOn[activity];
        activityGameObject[activity].transform.Find("CloseWrap").gameObject.SetActive(activityFilterOn[activity]);
        UpdateFilters();
    }

    /// <summary>
    /// Flips the pack's fold state and swaps its show and hide icons; UpdateFilters then applies
    /// the state to the cells.
    /// </summary>
    private void PackClicked(string key, GameObject lGo)
    {
        showMenuItemByPack[key] = !showMenuItemByPack[key];

        lGo.transform.Find("ButtonFold/IconShow").gameObject.SetActive(showMenuItemByPack[key]);
        lGo.transform.Find("ButtonFold/IconHide").gameObject.SetActive(!showMenuItemByPack[key]);

        UpdateFilters();
    }

    /// <summary>
    /// Moves the filter panel next to this panel and last among its siblings, so it is drawn on top
    /// and outlives this object's hierarchy until OnClose destroys it.
    /// </summary>
    private void SetFilters()
    {
        FiltersPart.transform.SetParent(this.transform.parent);
        FiltersPart.transform.SetAsLastSibling();
        FiltersPart.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        // The same prefab is used for station and activity buttons. The stationsFilterOn lookup
        // relies on InitAllData having added every station.
        GameObject itemPrefab = Resources.Load<GameObject>("StationFilter");

        for (int i = 0; i < stations.Count; i++)
        {
            GameObject go = Instantiate(itemPrefab);
            go.transform.SetParent(FiltersStationsParent.transform);
            go.GetComponentInChildren<Text>().text = stations[i].Name;
            DataNode data = stations[i];
            go.GetComponentInChildren<Button>().onClick.AddListener(delegate { StationsFilterClicked(data); });
            stationsGameObject.Add(stations[i], go);

            stationsGameObject[stations[i]].transform.Find("CloseWrap").gameObject.SetActive(stationsFilterOn[stations[i]]);
        }
        FiltersStationsBloc.gameObject.SetActive(stations.Count > 0);

        // Collects distinct raw "type" values, so "Alpin" and "alpin" give two buttons.
        List<string> activities = new List<string>();
        for (int i = 0; i < CurrentData.Children.Count; i++)
        {
            string val = CurrentData.Children[i].ContentNode["type"];
            if(!string.IsNullOrEmpty(val) && !activities.Contains(val))
            {
                activities.Add(val);

                if (!activityFilterOn.ContainsKey(val))
                {
                    activityFilterOn.Add(val, true);
                }
            }
        }

        for (int i = 0; i < activities.Count; i++)
        {
            string activity =  activities[i];
            GameObject go = Instantiate(itemPrefab);
            go.transform.SetParent(FiltersActivityParent.transform);
            go.GetComponentInChildren<Text>().text = activity;
            go.GetComponentInChildren<Button>().onClick.AddListener(delegate { ActivityFilterClicked(activity); });
            activityGameObject.Add(activity, go);

            activityGameObject[activity].transform.Find("CloseWrap").gameObject.SetActive(activityFilterOn[activity]);
        }

        // The activity bloc needs at least two activities to be worth showing, while the station
        // bloc needs just one station.
        FiltersActivityBloc.gameObject.SetActive(activities.Count > 1);
    }

    private void ResetFilters()
    {
        //stations
        for (int i = 0; i < stations.Count; i++)
        {
            stationsFilterOn[stations[i]] = false;
            stationsGameObject[stations[i]].transform.Find("CloseWrap").gameObject.SetActive(false);
        }

        //toggles
        greenToggle.isOn = true;
        redToggle.isOn = true;
        blueToggle.isOn = true;
        blackToggle.isOn = true;
        openToggle.isOn = false;
    }

    /// <summary>
    /// Each cell is active only when the node passes FilterNodes and its pack is unfolded; 3D shows
    /// every node that passes, even inside a folded pack.
    /// </summary>
    private void UpdateFilters()
    {
        List<DataNode> filteredNodes = FilterNodes(CurrentData.Children);
        List<DataNode> nodesToHide = new List<DataNode>();
        List<DataNode> nodesToShow = new List<DataNode>();

        bool visible = false;
        foreach (DataNode child in mCurrentItemsByData.Keys)
        {
            visible = filteredNodes.Contains(child);
            mCurrentItemsByData[child].RectTr.gameObject.SetActive(visible && !PackHideMenuItem(child));
            if (visible)
            {
                nodesToShow.Add(child);
            }
            else
            {
                nodesToHide.Add(child);
            }
        }

        disp3D.ShowData(nodesToShow, CurrentData.Name);
        disp3D.HideData(nodesToHide, CurrentData.Name);

        // A separator whose name is also an activity follows that activity's on/off state; other
        // separators are left as they are.
        foreach (var type in separatorByType.Keys)
        {
            if (activityFilterOn.ContainsKey(type))
            {
                separatorByType[type].SetActive(activityFilterOn[type]);
            }
        }

        StartCoroutine(Refresh());
    }

    /// <summary>
    /// Uses the first pack that contains the node; a node in "nopack", or in a pack without a
    /// separator, has no fold entry and is never hidden here.
    /// </summary>
    private bool PackHideMenuItem(DataNode pNode)
    {
        foreach (string packKey in nodesByPack.Keys)
        {
            if (nodesByPack[packKey].Contains(pNode) && showMenuItemByPack.ContainsKey(packKey))
            {
                return !showMenuItemByPack[packKey];
            }
        }

        return false;
    }


    /// <summary>
    /// Station popups are always left out. A node whose type is set is kept only if its activity is
    /// selected. A typed slope must also pass the station and open filters; after that a ski lift
    /// is kept, a known colour follows its toggle, and an unknown colour is kept. A node without a
    /// type, or typed without a colour, is kept.
    /// </summary>
    protected override List<DataNode> FilterNodes(List<DataNode> children)
    {
        List<DataNode> nodesToShow = new List<DataNode>();

        bool hasOpenCloseModule;
        OpenCloseModule openCloseModule;

        //OpenCloseModule
        hasOpenCloseModule = BaseApplication.GetModule<OpenCloseModule>(out openCloseModule);

        //STATIONS FILTER
        List<string> selectedFilters = new List<string>();
        foreach (DataNode station in stationsFilterOn.Keys)
        {
            if (stationsFilterOn[station])
            {
                selectedFilters.Add(station.Id);
            }
        }
        // With no station selected the station filter is off, so all sectors pass.
        bool stationsFilterEnable = selectedFilters.Count > 0;

        //ACTIVITY FILTER
        List<string> selectedActivities = new List<string>();
        foreach (string activity in activityFilterOn.Keys)
        {
            if (activityFilterOn[activity])
            {
                selectedActivities.Add(activity);
            }
        }

        //FILTER
        for (int i = 0; i < children.Count; i++)
        {
            if (children[i].Behaviour.MainTemplate == "StationPopup")
            {
                continue;
            }

            // Compares the raw type with activity keys built from the same raw strings in
            // SetFilters.
            if (!string.IsNullOrEmpty(children[i].ContentNode["type"]) && !selectedActivities.Contains(children[i].ContentNode["type"]))
            {
                continue;
            }

            if (!string.IsNullOrEmpty(children[i].ContentNode["type"]))
            {
                if (!string.IsNullOrEmpty(children[i].ContentNode["slopeColor"]) || !string.IsNullOrEmpty(children[i].ContentNode["slope_color"]))
                {
                    string color = "";
                    if (!string.IsNullOrEmpty(children[i].ContentNode["slopeColor"]))
                    {
                        color = children[i].ContentNode["slopeColor"].Value.ToLower();
                    }
                    else if (!string.IsNullOrEmpty(children[i].ContentNode["slope_color"]))
                    {
                        color = children[i].ContentNode["slope_color"].Value.ToLower();
                    }
                    string activity = children[i].ContentNode["type"].Value.ToLowerInvariant();

                    OpenCloseModule.OpenState openingState = OpenCloseModule.OpenState.CLOSE;

                    OpenCloseModule.OpenState temp;
                    if (hasOpenCloseModule)
                    {
                        if (openCloseModule.GetInfoIfExists(children[i].ContentNode["id"], out temp))
                        {
                            openingState = temp;
                        }
                    }

                    //FILTER
                    if (stationsFilterEnable && !string.IsNullOrEmpty(children[i].ContentNode["secteur"]))
                    {
                        string secteur = children[i].ContentNode["secteur"];
                        if (!selectedFilters.Contains(secteur))
                        {
                            continue;
                        }
                    }
                    // With the open toggle on, a slope is dropped unless the module reports it
                    // OPEN; without the module this check is skipped.
                    if (openToggle.isOn && hasOpenCloseModule && openingState != OpenCloseModule.OpenState.OPEN)
                    {
                        continue;
                    }


                    //SKI LIFT
                    if (skiLiftKeyword.Contains(activity))
                    {
                        nodesToShow.Add(children[i]);
                        continue;
                    }

                    //GREEN
                    if (greenKeyword.Contains(color))
                    {
                        if (greenToggle.isOn)
                        {
                            nodesToShow.Add(children[i]);
                        }
                        continue;
                    }

                    //BLUE
                    if (blueKeyword.Contains(color))
                    {
                        if (blueToggle.isOn)
                        {
                            nodesToShow.Add(children[i]);
                        }
                        continue;
                    }

                    //RED
                    if (redKeyword.Contains(color))
                    {
                        if (redToggle.isOn)
                        {
                            nodesToShow.Add(children[i]);
                        }
                        continue;
                    }

                    //BLACK
                    if (blackKeyword.Contains(color))
                    {
                        if (blackToggle.isOn)
                        {
                            nodesToShow.Add(children[i]);
                        }
                        continue;
                    }

                    //OTHER
                    nodesToShow.Add(children[i]);
                    continue;
                }
            }

            nodesToShow.Add(children[i]);
        }

        return nodesToShow;
    }

    /// <summary>
    /// Only relays layout work; all setup happens in Init.
    /// </summary>
    public IEnumerator OnOpen()
    {
        yield return Refresh();
    }

    /// <summary>
    /// saveInfos is true when the menu's current URL still contains this domain's URL, for example
    /// while one of its children is open; then 3D and filter state are kept for the next instance.
    /// Otherwise everything is hidden, the static filter state is cleared and the group is removed.
    /// </summary>
    public IEnumerator OnClose()
    {
        saveInfos = BaseApplication.GetInstance().MenuMgr.CurrentUrl.Contains(CurrentData.Url);
        if (!saveInfos)
        {
            disp3D.HideData(CurrentData, true, CurrentData.Name);
            disp3D.HideData(CurrentData.Children, CurrentData.Name);
            disp3D.HideData(stations, CurrentData.Name);

            stationsFilterOn.Clear();
            activationByToggleName.Clear();
            activityFilterOn.Clear();
            disp3D.RemoveGroup(CurrentData.Name, DataManager.GetInstance().GetNodeAndChildren(CurrentData.Url));
        }

        // FakeBack, FiltersPart and the PDF button sit outside this object's hierarchy, so each is
        // destroyed on its own; exceptions from these destroys are swallowed.
        try 
        {
            Destroy(FakeBack);
            Destroy(FiltersPart);
            Destroy(gameObject);

            if (pdfButton != null)
            {
                Destroy(pdfButton.gameObject);
            }
        }
        catch
        {

        }

        yield break;
    }

    /// <summary>
    /// Clears the selection on every cell, then selects the cell for pNode when one exists.
    /// </summary>
    public void Select(DataNode pNode)
    {
        foreach (DataNode key in mCurrentItemsByData.Keys)
        {
            mCurrentItemsByData[key].Deselect(pNode);
        }

        if (mCurrentItemsByData.ContainsKey(pNode))
        {
            mCurrentItemsByData[pNode].Select(pNode);
        }
    }

    /// <summary>
    /// Each cell is deselected with its own node, whatever pNode is.
    /// </summary>
    public void Deselect(DataNode pNode)
    {
        foreach (DataNode key in mCurrentItemsByData.Keys)
        {
            mCurrentItemsByData[key].Deselect(key);
        }
    }


    /// <summary>
    /// Waits a frame, refreshes each content fitter one frame apart, then sizes FakeFilter to the
    /// filter panel height minus 25, for example 300 gives 275, so list content starts below the
    /// overlaid filters.
    /// </summary>
    private IEnumerator Refresh()
    {
        yield return null;

        for (int i = 0; i < contentFitter.Length; ++i)
        {
            contentFitter[i].RefreshContentFitters();
            yield return null;
        }

        ((RectTransform)ListPart.Find("FakeFilter").transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, ((RectTransform)FiltersPart.transform).rect.height - 25);
    }

    /// <summary>
    /// A fully transparent Image still receives clicks, so this 250 by 100 area, anchored
    /// bottom-left and offset 250 to the right, works as an invisible back button; it starts
    /// hidden.
    /// </summary>
    private void CreateFakeBack()
    {
        FakeBack = new GameObject("FakeBack");
        Image im = FakeBack.AddComponent<Image>();
        im.color = new Color(0, 0, 0, 0);
        FakeBack.AddComponent<Button>().onClick.AddListener(BackToMainFiche);
        RectTransform tr = im.rectTransform;
        tr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        tr.SetAsLastSibling();
        tr.pivot = tr.anchorMax = tr.anchorMin = new Vector2(0, 0);
        tr.anchoredPosition = new Vector2(250, 0);
        tr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 250);
        tr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);

        FakeBack.SetActive(false);
    }

    /// <summary>
    /// The button is made only when the content's pdf flag is true and the PDF module exists. It is
    /// an 80 by 80 image anchored top-left at (520, -20), placed first among the canvas children so
    /// it is drawn beneath later ones.
    /// </summary>
    private void SetPDF()
    {
        ViewerPDFModule pdfMod;
        if ((bool)CurrentData.ContentNode[FicheDomaineData.pdf.Value] && BaseApplication.GetModule<ViewerPDFModule>(out pdfMod))
        {
            var pdfButtonGo = new GameObject("Button");
            pdfButtonGo.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
            var pdfButtonImage = pdfButtonGo.AddComponent<Image>();
            pdfButtonImage.sprite = Resources.Load<Sprite>("SnowMap");
            pdfButton = pdfButtonGo.AddComponent<Button>();
            pdfButton.onClick.AddListener(() => pdfMod.SetAndDisplayPDF(CurrentData));
            pdfButtonImage.rectTransform.anchorMax = pdfButtonImage.rectTransform.anchorMin = pdfButtonImage.rectTransform.pivot = new Vector2(0, 1f);
            pdfButtonImage.rectTransform.anchoredPosition3D = new Vector3(520, -20, 0);
            pdfButtonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 80);
            pdfButtonImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 80);
            pdfButtonImage.rectTransform.SetAsFirstSibling();
        }
    }

    /// <summary>
    /// Instantiates the separator prefab in the list with a fixed height of 60 and pName as its
    /// label.
    /// </summary>
    private GameObject CreateSeparator(string pName, Transform parent = null)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>("SkiSeparator"));
        go.transform.SetParent(ListPart);
        go.transform.localScale = Vector3.one;
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(go.GetComponent<RectTransform>().sizeDelta.x, 60);
        go.GetComponentInChildren<Text>().text = pName;

        return go;
    }

    /// <summary>
    /// Records the slope under its type and counts it as open when OPEN. Only non-lift slopes drawn
    /// as a Track add to the distances, for example an open red track of 1234.6 adds 1235 to both
    /// totals.
    /// </summary>
    private void AddSlope(SlopeType pType, DataNode pData, OpenCloseModule.OpenState state)
    {
        if (!slopesByColor.ContainsKey(pType))
        {
            slopesByColor.Add(pType, new List<DataNode>());
        }

        slopesByColor[pType].Add(pData);

        if (state == OpenCloseModule.OpenState.OPEN)
        {
            openSlopesCount[pType]++;
        }

        if (pType != SlopeType.SkiLift && pData.MapObject != null && pData.MapObject is Track)
        {
            var track = pData.MapObject as Track;
            
            maxOpenSlopesDistance += Mathf.RoundToInt(track.Distance);
            if (state == OpenCloseModule.OpenState.OPEN)
            {
                openSlopesDistance += Mathf.RoundToInt(track.Distance);
            }
        }
    }
}
