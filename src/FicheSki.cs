/*
 * Declares the style and data keys for a ski slope card and the card itself, which shows a slope's
 * name and description plus buttons for slopes linked to it in two directions. Init fills the text
 * at once, starts one coroutine per button group, sends the parent node's children to the 3D
 * display and sets the slope's map object to mode 1. OnClose sets mode 0 and destroys the card
 * with no animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.Networking;
using System.Collections.Generic;

public class FicheSkiStyle : InfosEnum
{
    public FicheSkiStyle(string name, InfosType type, string desc) : base(name, type, desc, InfosEnum.Template.Jalrobex) { }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }
    public override string GetRefClassName()
    {
        return "FicheSki";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}

public class FicheSkiData : InfosEnum
{
    /// <summary>
    /// Data keys read from the node's ContentNode; the first constructor argument is the JSON key.
    /// </summary>
    public static FicheSkiData DescriptionSlope = new FicheSkiData("description", InfosType.String, "Description de la piste");
    public static FicheSkiData From = new FicheSkiData("goto", InfosType.StringArray, "Pistes accessibles");
    public static FicheSkiData Goto = new FicheSkiData("from", InfosType.StringArray, "Pistes arrivant à cette piste");

    public FicheSkiData(string name, InfosType type, string desc) : base(name, type, desc, InfosEnum.Template.Jalrobex) { }

    public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }
    public override string GetRefClassName()
    {
        return "FicheSki";
    }
    public override MenuType GetMenuType()
    {
        return MenuType.Main;
    }
}

public class FicheSki : MonoBehaviour, IMenu<FicheSkiStyle, FicheSkiData>
{
    private Style currentStyle;
    
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }

	public bool IsPopup => false;

    /// <summary>
    /// No same-node guard here: every call re-parents and refills the card.
    /// </summary>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent);
		
		currentStyle = pStyle;

		SetTitleAndDescription();

		RectTr.offsetMax = Vector2.zero;
        RectTr.offsetMin = Vector2.zero;

        StartCoroutine(SetSkiButtons("FromLabels", "FromLabels/Buttons", FicheSkiData.From));
        StartCoroutine(SetSkiButtons("ToLabels", "ToLabels/Buttons", FicheSkiData.Goto));

        // The parent node is found by cutting the URL at its last slash, and all of its children
        // go to the 3D display.
        string urlParent = CurrentData.Url.Substring(0, CurrentData.Url.LastIndexOf('/'));
        DataNode nodeNav = DataManager.GetInstance().GetNode(urlParent);
        BaseApplication.GetInstance().Disp3D.ShowData(nodeNav.Children, nodeNav.Name);

		CurrentData.MapObject?.SetMode(1);
	}

    private void SetTitleAndDescription()
    {
		RectTr.Find("TitleLine/Title").GetComponent<Text>().text = CurrentData.Name;

		DescriptionBloc lDescriptionBloc = GetComponentInChildren<DescriptionBloc>();
		lDescriptionBloc.SetDescription(CurrentData.ContentNode[FicheSkiData.DescriptionSlope.Value], currentStyle, "FicheTextBase");
		lDescriptionBloc.gameObject.SetActive(!string.IsNullOrEmpty(CurrentData.ContentNode[FicheSkiData.DescriptionSlope.Value]));
	}

    private IEnumerator SetSkiButtons(string groupBox, string father, FicheSkiData datas)
    {
        Transform tr = RectTr.Find(groupBox);
        Transform buttonGroup = RectTr.Find(father);

        // An empty list hides the whole group and builds no buttons.
        if (CurrentData.ContentNode[datas.Value].Count == 0)
        {
            tr.gameObject.SetActive(false);
            yield break;
        }
        tr.gameObject.SetActive(true);

        GameObject buttonPrefab = Resources.Load<GameObject>("FicheSkiButton");
		List<ContentFitterRefresh> contents = new List<ContentFitterRefresh>();
		for (int i = 0; i < CurrentData.ContentNode[datas.Value].Count; i++)
        {
            string id = CurrentData.ContentNode[datas.Value][i];
            DataNode lNode = DataManager.GetInstance().GetNode(id);
            Debug.Log("id ski : " + id);
            // Ids that resolve to no node produce no button.
            if (lNode != null)
            {
                GameObject go = Instantiate(buttonPrefab);
                go.transform.SetParent(buttonGroup);

                go.GetComponent<Image>().color = lNode.Behaviour.MainStyle.GetColor(TrackStyle.mainColor);
                go.GetComponentInChildren<Text>().text = lNode.Name;
                // lNode is declared inside the loop, so each listener navigates to its own slope.
                go.GetComponentInChildren<Button>().onClick.AddListener(() => {
                    BaseApplication.GetInstance().MenuMgr.NavigateTo(lNode.Url);
                });

				contents.Add(go.GetComponent<ContentFitterRefresh>());
            }
        }

		// Waits one frame so the new buttons are in the hierarchy before each button's content
		// fitters, then the card's, are refreshed.
		yield return null;
		for (int i = 0; i < contents.Count; i++)
		{
			contents[i].RefreshContentFitters();
		}
		GetComponent<ContentFitterRefresh>().RefreshContentFitters();


    }

    public IEnumerator OnOpen()
    {
        yield break;
    }

    public IEnumerator OnClose()
    {
		CurrentData.MapObject?.SetMode(0);
		try
        {
            Destroy(gameObject);
        }
        catch { }
        yield break;
    }

    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {
    }
}
