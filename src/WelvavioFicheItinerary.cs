using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fiche d'un itinéraire, ouverte en fenêtre par-dessus tout l'écran (sous le Canvas principal) et titrée du nom du
/// noeud ; tant qu'elle est ouverte, BrirelioMenuManager cache le fil d'Ariane et la colonne des menus.
/// </summary>
public class WelvavioFicheItinerary : MonoBehaviour, IMenu<InfosEnum, InfosEnum>
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup => true;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform, false);
        transform.Find("Title").GetComponent<Text>().text = pDesc.Name;
    }

    public IEnumerator OnOpen()
    {
        RectTr.SetAsLastSibling();
        yield break;
    }

    public IEnumerator OnClose()
    {
        Destroy(gameObject);
        yield break;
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
