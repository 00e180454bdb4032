using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fenêtre d'une station d'un domaine skiable (enfant de FicheDomaine), ouverte par-dessus le domaine quand on touche
/// son point : son nom et un bouton qui montre la liste du domaine réduite aux pistes de la station, puis se ferme.
/// </summary>
public class StationPopup : MonoBehaviour, IMenu<InfosEnum, InfosEnum>
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsSelected { get; set; }
    public bool IsPopup => true;

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
        RectTr.SetParent(pParent, false);
        transform.Find("Name").GetComponent<Text>().text = pDesc.Name;
        transform.Find("Button/Text").GetComponent<Text>().text = LanguageManager.GetValue("StationPopup_SeeSlopes");
        transform.Find("Button").GetComponent<Button>().onClick.AddListener(SeeSlopesClicked);
    }

    private void SeeSlopesClicked()
    {
        FindObjectOfType<FicheDomaine>().StationClickedFromPopup(CurrentData);
        BrirelioMenuManager.MenuCloseWithoutNavigation(this);
        Destroy(gameObject);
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
