/*
 * Builds a side panel for one transport line from a DataNode. It shows the line's name, optional
 * description and direction, tints the panel with the style colour, and fills a stop list from the
 * node's children, one row per frame, in a coroutine. A child whose template is
 * FicheTransport_Mobility is treated as the opposite direction: it is stored in returnNode, hidden
 * in the 3D view, and reveals the switch button, which swaps both the 3D display and the list to
 * that node's stops. Stops with a non-empty times array get a timetable that Select builds on
 * first use, expands under the stop and scrolls to. OnOpen and OnClose slide the panel in and out,
 * and OnClose hides what it showed in 3D before destroying the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using SimpleJSON;

public class FicheTransport_Mobility : MonoBehaviour, IMenu<FicheTransport_MobilityStyle, FicheTransport_MobilityData> {
    public Text Name;
    public Text StopsTitle;
    public RectTransform StopListParent;
    public GameObject stopMobPrefab;
    public Button switchDirection;
    public Image background;
    public RectTransform scrollRT;
    public GameObject directionBloc;
    public Text direction;
    public Text Description;


    private Style currentStyle;
    /// <summary>
    /// Maps each listed stop node to its row. InitStops destroys and clears these before every
    /// rebuild, and Select uses them to place tables and scroll to a stop.
    /// </summary>
    private Dictionary<DataNode, GameObject> mobItems = new Dictionary<DataNode, GameObject>();
    /// <summary>
    /// Keys are the stops that have times. The value stays null until Select first builds the
    /// table, so a null value means the stop has a timetable that is not built yet.
    /// </summary>
    private Dictionary<DataNode, RectTransform> timeTableByStop = new Dictionary<DataNode, RectTransform>();
    /// <summary>
    /// True while CurrentData's own stops are listed, false while returnNode's are.
    /// </summary>
    private bool outwardSelected = true;
    /// <summary>
    /// Set by InitStops when it reaches the opposite-direction child, so it stays null until a pass
    /// meets that child.
    /// </summary>
    private DataNode returnNode;


    #region IMenu implementation
    public RectTransform RectTr {
        get;
        set;
    }

    public DataNode CurrentData {
        get;
        set;
    }

    public bool IsSelected {
        get;set;
    }
    public bool IsPopup => false;

    /// <summary>
    /// Must run before OnOpen or Select, because it sets RectTr and CurrentData. The switch button
    /// starts hidden, and only InitStops can reveal it.
    /// </summary>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle) {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
        currentStyle = pStyle;

        Name.text = CurrentData.Name;
        Description.text = CurrentData.ContentNode[FicheTransport_MobilityData.description.Value].Value;
        // Hides the description when the content value is empty or whitespace.
        Description.gameObject.SetActive(!string.IsNullOrWhiteSpace(Description.text));

        background.color = currentStyle.GetColor(FicheTransport_MobilityStyle.color);

        SetDirectionBloc(CurrentData);

        switchDirection.gameObject.SetActive(false);
        switchDirection.onClick.AddListener(OnSwitchDirection);

        BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children, "mobility");

        StartCoroutine(InitStops());
    }

    /// <summary>
    /// Rebuilds the list for the selected direction and yields after each row. The clearing at the
    /// top also removes rows left behind when OnSwitchDirection stopped an earlier run partway
    /// through.
    /// </summary>
    public IEnumerator InitStops() {
        foreach(DataNode child in mobItems.Keys) {
            Destroy(mobItems[child]);
        }

        // Built tables sit under the same parent as the rows, so they are destroyed here too.
        // Entries that were never built are null and are skipped.
        foreach(DataNode child in timeTableByStop.Keys) {
            if(timeTableByStop[child] != null)
                Destroy(timeTableByStop[child].gameObject);
        }

        timeTableByStop.Clear();
        mobItems.Clear();

        DataNode data = CurrentData;
        if(!outwardSelected) {
            data = returnNode;
        }

        GameObject stopMob = null;

        for(int i = 0; i < data.Children.Count; i++) {
            // This child is the other direction, not a stop. It gets no row, and its presence
            // alone makes the switch button visible.
            if(data.Children[i].Behaviour.MainTemplate == "FicheTransport_Mobility") {
                switchDirection.gameObject.SetActive(true);
                returnNode = data.Children[i];
                BaseApplication.GetInstance().Disp3D.HideData(returnNode, false, null);
                continue;
            }

            stopMob = Instantiate(stopMobPrefab, StopListParent);
            stopMob.GetComponentInChildren<Text>().text = data.Children[i].Name;
            // A for loop shares i across every lambda, so the URL is copied into a per-iteration
            // local before the lambda captures it.
            string url = data.Children[i].Url;
            stopMob.GetComponentInChildren<Button>().onClick.AddListener(() => {
                BaseApplication.GetInstance().MenuMgr.NavigateTo(url);
            });

            stopMob.transform.Find("Image").GetComponent<Image>().color = background.color;
            stopMob.transform.Find("Bottom").GetComponent<Image>().color = background.color;
            stopMob.transform.Find("Top").GetComponent<Image>().color = background.color;
            // Every row's Top, Bottom and Image pieces take the panel colour. The first row gets
            // no Top piece, and after the loop the last row loses its Bottom piece.
            stopMob.transform.Find("Top").gameObject.SetActive(i != 0);

            JSONNode times = data.Children[i].ContentNode["times"];
            // Only stops with at least one time entry get a key, and their table is built later by
            // Select.
            if(times != null && times.Count > 0) {
                timeTableByStop.Add(data.Children[i], null);
            }

            mobItems.Add(data.Children[i], stopMob);

            yield return null;
        }

        // stopMob holds the last row created, or null when no stop rows were made.
        if(stopMob != null) {
            stopMob.transform.Find("Bottom").gameObject.SetActive(false);
        }
        StopsTitle.gameObject.SetActive(mobItems.Count > 0);
    }

    /// <summary>
    /// Instantiates the timetable prefab under the stop list. For each times entry it clones the
    /// HourLine template and labels it with the hour plus "h". Inside that line it clones the
    /// Minute template once per minute, written with two digits, so 5 shows as "05". The templates
    /// are destroyed afterwards, leaving only filled copies. The table starts at height zero for
    /// Select to size, and it is moved to the sibling slot right after its stop's row.
    /// </summary>
    private RectTransform CreateTimeTable(DataNode pNode) {
        JSONNode times = pNode.ContentNode["times"];
        GameObject table = null;

        table = Instantiate(Resources.Load<GameObject>("WelvavioTimetable"), StopListParent);

        //Remplissage du tableau.
        GameObject hourLine = table.transform.Find("VerticalLayout/HourLine").gameObject;

        for(int i = 0; i < times.Count; i++) {
            GameObject line = Instantiate(hourLine, hourLine.transform.parent);
            line.transform.Find("Hour").GetComponent<Text>().text = (string)times[i]["hour"] + "h";
            GameObject minutPref = line.transform.Find("MinutesGrid/Minute").gameObject;
            for(int j = 0; j < times[i]["minutes"].Count; j++) {
                Instantiate(minutPref, minutPref.transform.parent).GetComponent<Text>().text = times[i]["minutes"][j].AsInt.ToString("00");
            }

            Destroy(minutPref);
        }

        ((RectTransform)table.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

        table.transform.Find("Line").GetComponent<Image>().color = currentStyle.GetColor(FicheTransport_MobilityStyle.color);
        table.transform.GetComponentInChildren<VerticalLayoutGroup>().SetLayoutVertical();

        Destroy(hourLine);

        if(table != null)
            table.GetComponent<ContentFitterRefresh>().RefreshContentFitters();

        if(mobItems.ContainsKey(pNode) && mobItems[pNode] != null) {
            table.transform.SetSiblingIndex(mobItems[pNode].transform.GetSiblingIndex() + 1);
        }

        return (RectTransform)table.transform;
    }

    /// <summary>
    /// Stops any running list build and swaps which direction's line and stops are shown in 3D. It
    /// then flips outwardSelected before restarting InitStops. The order matters: InitStops reads
    /// the flag synchronously up to its first yield.
    /// </summary>
    private void OnSwitchDirection() {
        StopAllCoroutines();

        if(outwardSelected) {
            BaseApplication.GetInstance().Disp3D.HideData(CurrentData, false, "mobility");
            BaseApplication.GetInstance().Disp3D.HideData(CurrentData.Children, "mobility");

            BaseApplication.GetInstance().Disp3D.ShowData(returnNode, false, false, "mobility");
            BaseApplication.GetInstance().Disp3D.ShowData(returnNode.Children, "mobility");
        } else {
            BaseApplication.GetInstance().Disp3D.ShowData(CurrentData, false, false, "mobility");
            BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children, "mobility");

            BaseApplication.GetInstance().Disp3D.HideData(returnNode, false, "mobility");
            BaseApplication.GetInstance().Disp3D.HideData(returnNode.Children, "mobility");
        }


        outwardSelected = !outwardSelected;

        StartCoroutine(InitStops());

        DataNode node = CurrentData;
        if(!outwardSelected) {
            node = returnNode;
        }

        SetDirectionBloc(node);
    }

    /// <summary>
    /// When the direction value is non-empty, the header is shown and the scroll area's top inset
    /// grows from 70 to 120 to make room for it. Otherwise the header is hidden and the inset stays
    /// at 70.
    /// </summary>
    private void SetDirectionBloc(DataNode node) {
        if(node.ContentNode != null && !string.IsNullOrEmpty(node.ContentNode[FicheTransport_MobilityData.direction.Value])) {
            direction.text = node.ContentNode[FicheTransport_MobilityData.direction.Value];
            directionBloc.SetActive(true);
            scrollRT.offsetMax = new Vector2(0, -120);
        } else {
            directionBloc.SetActive(false);
            scrollRT.offsetMax = new Vector2(0, -70);
        }
    }

    /// <summary>
    /// Stretches the panel to its parent, fixes its width at 500, then moves it to the origin over
    /// 0.001, which is effectively instant. A failure to refresh the content fitters is ignored.
    /// </summary>
    public IEnumerator OnOpen() {

        RectTr.offsetMax = Vector2.zero;
        RectTr.offsetMin = Vector2.zero;
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 500);

        try {
            GetComponent<ContentFitterRefresh>().RefreshContentFitters();
        } catch {

        }

        Vector3 target = new Vector2(0f, 0f);
        UIAnim_GoToPosition anim = new UIAnim_GoToPosition(0.001f, RectTr, target, InterpolationType.Lerp, 0f);
        yield return anim.DoAnimation();
    }

    /// <summary>
    /// Over 0.15, the panel slides left to x -480 for a primary element, or to x 1920 for a
    /// secondary one. Before the slide it hides the outward stops, the return line and its stops in
    /// 3D, and closes stop-point popups. After the slide it destroys the panel.
    /// </summary>
    public IEnumerator OnClose() {
        Vector2 goOut = new Vector2(-480, 0);
        if(BrirelioMenuManager.IsSecondaryElement(CurrentData)) {
            goOut = new Vector2(1920, 0);

        }

        BaseApplication.GetInstance().Disp3D.HideData(CurrentData.Children);

        if(returnNode !=null) {
            BaseApplication.GetInstance().Disp3D.HideData(returnNode, false);
            BaseApplication.GetInstance().Disp3D.HideData(returnNode.Children);
        }

        WelvavioStopPointPopup.CloseAll();

        UIAnim_GoToPosition anim = new UIAnim_GoToPosition(0.15f, RectTr, (Vector3)goOut, InterpolationType.Lerp, 0f);
        yield return anim.DoAnimation();

        try {
            Destroy(gameObject);
        } catch {

        }
    }

    /// <summary>
    /// Returns early for stops without times. Otherwise it builds the table on first selection,
    /// then visits every built table. The selected table gets the rounded-up height of its
    /// VerticalLayout and all others get zero, so only the selected stop's table is expanded. A
    /// height is changed only when it differs from the current one.
    /// </summary>
    public void Select(DataNode pNode) {
        if(!timeTableByStop.ContainsKey(pNode))
            return;

        if(timeTableByStop[pNode] == null) {
            timeTableByStop[pNode] = CreateTimeTable(pNode);
        }

        foreach(DataNode dn in timeTableByStop.Keys) {
            int res = 0;
            if(dn == pNode) {
                res = Mathf.CeilToInt(timeTableByStop[pNode].Find("VerticalLayout").GetComponent<RectTransform>().rect.height);
            }
            if(timeTableByStop[dn] != null) {
                if(timeTableByStop[dn].rect.height != res) {
                    timeTableByStop[dn].SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, res);
                    timeTableByStop[dn].GetComponent<ContentFitterRefresh>().RefreshContentFitters();
                }
            }
        }

        // Lays out the stop list and then its parent immediately, so SnapTo reads current
        // positions.
        StopListParent.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
        LayoutRebuilder.ForceRebuildLayoutImmediate(StopListParent);
        StopListParent.parent.GetComponent<VerticalLayoutGroup>().SetLayoutVertical();
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)StopListParent.parent);


        if(mobItems.ContainsKey(pNode)) {
            SnapTo((RectTransform)mobItems[pNode].transform);
        }

        try {
            GetComponent<ContentFitterRefresh>().RefreshContentFitters();
        } catch {

        }
        
    }

    /// <summary>
    /// Works in scrollRT's local space and takes the content's position minus the target row's
    /// position. It keeps only the vertical part, subtracts 10 and assigns the result as the
    /// content's anchoredPosition. For example, a row 300 below the content origin gives y = 290,
    /// which places that row near the top of the view.
    /// </summary>
    public void SnapTo(RectTransform target) {
        Canvas.ForceUpdateCanvases();
        RectTransform rect = (RectTransform)StopListParent.parent;
        Vector2 child = (Vector2)scrollRT.transform.InverseTransformPoint(rect.position) - (Vector2)scrollRT.transform.InverseTransformPoint(target.position);
        child.x = 0;
        child.y -= 10;

        rect.anchoredPosition = child;
    }


    /// <summary>
    /// Does nothing, so an expanded table stays open until another stop with times is selected.
    /// </summary>
    public void Deselect(DataNode pNode) {
    }
    #endregion
}
