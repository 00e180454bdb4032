using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fenêtre d'un arrêt de transport (noeud créé par GTFSModule ou InstantSystemModule) : son nom et ses horaires du jour
/// ("times" : [{ "hour", "minutes": [...] }]) dans le gabarit WelvavioTimetable, une ligne par heure, à la couleur de la ligne.
/// </summary>
public class WelvavioStopPointPopup : MonoBehaviour, IMenu<WelvavioStopPointPopupStyle, InfosEnum>
{
    private const string cTimesKey = "times";
    private const string cTimetableTemplate = "WelvavioTimetable";

    private static readonly List<WelvavioStopPointPopup> mOpenPopups = new List<WelvavioStopPointPopup>();

    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup => true;

    /// <summary>
    /// Ferme toutes les fenêtres d'arrêt ouvertes, sans navigation (la fiche de la ligne se ferme).
    /// </summary>
    public static void CloseAll()
    {
        foreach (WelvavioStopPointPopup lPopup in mOpenPopups.ToArray())
        {
            BrirelioMenuManager.MenuCloseWithoutNavigation(lPopup);
            lPopup.Close();
        }
    }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent, false);

        Color lColor = pStyle.GetColor(WelvavioStopPointPopupStyle.Color);
        GetComponent<Image>().color = lColor;
        transform.Find("Name").GetComponent<Text>().text = pDesc.Name;

        JSONNode lTimes = pDesc.ContentNode[cTimesKey];
        if (lTimes == null || lTimes.Count == 0)
        {
            return;
        }
        Transform lTable = Instantiate(Resources.Load<GameObject>(cTimetableTemplate), transform.Find("Timetable")).transform;
        GameObject lHourLine = lTable.Find("VerticalLayout/HourLine").gameObject;
        for (int i = 0; i < lTimes.Count; i++)
        {
            GameObject lLine = Instantiate(lHourLine, lHourLine.transform.parent);
            lLine.transform.Find("Hour").GetComponent<Text>().text = lTimes[i]["hour"].AsInt + "h";
            GameObject lMinute = lLine.transform.Find("MinutesGrid/Minute").gameObject;
            for (int j = 0; j < lTimes[i]["minutes"].Count; j++)
            {
                Instantiate(lMinute, lMinute.transform.parent).GetComponent<Text>().text = lTimes[i]["minutes"][j].AsInt.ToString("00");
            }
            Destroy(lMinute);
        }
        Destroy(lHourLine);
        lTable.Find("Line").GetComponent<Image>().color = lColor;
    }

    public IEnumerator OnOpen()
    {
        // Ouverte seulement ici : la fiche de ligne que ferme la même navigation ne la ferme pas avec les autres (CloseAll).
        mOpenPopups.Add(this);
        RectTr.SetAsLastSibling();
        yield break;
    }

    public IEnumerator OnClose()
    {
        Close();
        yield break;
    }

    private void Close()
    {
        mOpenPopups.Remove(this);
        Destroy(gameObject);
    }

    public void Select(DataNode pNode)
    {
        IsSelected = pNode == CurrentData;
    }

    public void Deselect(DataNode pNode)
    {
        IsSelected &= pNode != CurrentData;
    }
}
