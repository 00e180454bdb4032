using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ecran de mobilité du gabarit Komura (prefab "Komura_Mobility") : un panneau à droite de la carte qui tient l'épingle
/// à déposer sur la carte (DragAndDropPin). L'accueil ("/") ne montre qu'elle ; la page "/mobility/result_itinerary" liste
/// les itinéraires de la dernière recherche (MobilityModule.LastResearch), leurs modes et leur durée, et trace sur la carte
/// l'itinéraire choisi : le premier, puis celui que l'on touche.
/// </summary>
public class Komura_Mobility : MonoBehaviour, IMobilityMenu
{
    public const string cResultUrl = "/mobility/result_itinerary";

    public GameObject Result;
    public RectTransform ItineraryList;
    public GameObject itineraryPrefab;

    private MobilityModule.Itinerary mShownItinerary;

    public RectTransform RectTr
    {
        get { return (RectTransform)transform; }
    }

    /// <summary>
    /// Affiche les lignes de mobilité (groupe "mobility" du MobilityModule) et l'accueil.
    /// </summary>
    public void Init()
    {
        BaseApplication.GetInstance().Disp3D.ShowData(DataManager.GetInstance().GetNodeAndChildren("mobility_lines"), "mobility");
        UpdateMenu("/");
    }

    public void UpdateMenu(string url)
    {
        ShowItinerary(null);
        for (int i = ItineraryList.childCount - 1; i >= 0; i--)
        {
            Destroy(ItineraryList.GetChild(i).gameObject);
        }
        MobilityModule lModule;
        Result.SetActive(false);
        if (url != cResultUrl || !BaseApplication.GetModule(out lModule))
        {
            GetComponentInChildren<DragAndDropPin>().PutBack();
            return;
        }
        Result.SetActive(true);
        foreach (MobilityModule.Itinerary lItinerary in lModule.LastResearch)
        {
            GameObject lItem = Instantiate(itineraryPrefab, ItineraryList);
            lItem.transform.Find("Modes").GetComponent<Text>().text = string.Join(", ", lItinerary.Modes);
            lItem.transform.Find("Time").GetComponent<Text>().text = Mathf.RoundToInt((float)lItinerary.TotalTime.TotalMinutes) + " min";
            lItem.GetComponent<Button>().onClick.AddListener(() => ShowItinerary(lItinerary));
        }
        if (lModule.LastResearch.Count > 0)
        {
            ShowItinerary(lModule.LastResearch[0]);
        }
    }

    /// <summary>
    /// Efface de la carte l'itinéraire tracé et trace pItinerary (aucun si null), avec ses drapeaux de départ et d'arrivée.
    /// </summary>
    private void ShowItinerary(MobilityModule.Itinerary pItinerary)
    {
        if (mShownItinerary != null)
        {
            mShownItinerary.Destroy();
        }
        mShownItinerary = pItinerary;
        if (pItinerary != null)
        {
            pItinerary.CreateTracks();
            pItinerary.Show();
        }
    }
}
