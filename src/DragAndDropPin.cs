/*
 * Lets the user drag a UI pin onto the 3D map and request a route from the current mobility
 * position to the point where it is dropped. The first drag creates one world-space pin, and later
 * drags reuse it. During a drag the pin follows the terrain under the pointer. A drop outside UI
 * posts a journey request, and its reply fills the mobility module's results and opens the results
 * menu. When no drag is in progress, Update keeps the UI pin on the world pin's screen position
 * and shrinks the world pin so it stays small on screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using UnityEngine.Networking;

[RequireComponent(typeof(CanvasGroup))]
public class DragAndDropPin : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private RectTransform rectTr;
    private Vector2 startPos;
    private Image img;
    private Camera cam;
    private bool dragging = false;
    private GameObject ObjOnMap;
    Color transparent = new Color(1, 1, 1, 0);
    private const string dataTemplateDeparture = "{\"from\": {\"id\": \"ADDRESS|_depart\"},\"to\": {\"id\": \"ADDRESS|destination\"},\"departureDateTime\": \"timming\",\"modes\": modearray}";

    private void Awake()
    {
        cam = BaseApplication.GetInstance().CameraMgr.GetCamera();
        rectTr = GetComponent<RectTransform>();
        img = GetComponent<Image>();
        // The resting position inside the panel, restored by PutBack and by drops over UI.
        startPos = rectTr.anchoredPosition;
    }

    private void Update()
    {
        if (ObjOnMap != null)
        {
            Vector3 camForward = cam.transform.forward;
            Vector3 camRight = cam.transform.right * 44;

            // Looking at a point one unit along the camera's forward axis makes the pin face the
            // same way as the camera.
            Vector3 lookpos = (ObjOnMap.transform.position ) + camForward;

            ObjOnMap.transform.LookAt(lookpos);
            transform.localScale = Vector3.one;

            Vector3 screen1 = cam.WorldToScreenPoint(ObjOnMap.transform.position);
            Vector3 screen2 = cam.WorldToScreenPoint(ObjOnMap.transform.position + camRight);
            // Screen length, in pixels, of a 44-unit segment to the camera's right at the pin.
            float pixelWidth = (screen2 - screen1).magnitude;
            if (pixelWidth > 11)
            {
                // Example: 44 units spanning 33 pixels gives div 3, so the pin is scaled to one
                // third; at 11 pixels or fewer the last scale is kept.
                float div = Mathf.Max(pixelWidth / 11, 1);
                ObjOnMap.transform.localScale = transform.localScale / div;
            }
            if (!dragging && ObjOnMap.activeSelf)
            {
                // When no drag is in progress, the UI pin follows the world pin's projected screen
                // point, so it stays over the dropped spot when the camera moves.
                rectTr.anchoredPosition3D = cam.WorldToScreenPoint(ObjOnMap.transform.position);
            }
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (ObjOnMap == null)
        {
            // Created on the first drag and reused afterwards; it stays hidden until the pointer's
            // x goes below 1420.
            ObjOnMap = Instantiate(Resources.Load<GameObject>("DragPin"));
            ObjOnMap.SetActive(false);
        }
        dragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        rectTr.anchoredPosition += eventData.delta;

        // Left of screen x 1420 the icon is made invisible and the world pin is placed where the
        // pointer ray meets the terrain; otherwise the icon shows again and the world pin is
        // hidden.
        if (eventData.position.x < 1420)
        {
            img.color = transparent;
            ObjOnMap.SetActive(true);
            Ray ray = cam.ScreenPointToRay(eventData.position);
            Vector3 hit;
            BaseApplication.GetInstance().WorldMng.RaycastOnTerrain(ray, out hit);
            ObjOnMap.transform.position = hit;
        }
        else
        {
            img.color = Color.white;
            ObjOnMap.SetActive(false);

        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        // Layer 5 is Unity's built-in UI layer; the pin leaves it only for the duration of the
        // over-UI check and is put back afterwards.
        gameObject.layer = 0;
        if (!Utils.PositionIsOverUIObject(eventData.position))
        {
            // Dropped outside UI: the pin stays where it was released and the route is requested
            // to the world pin's position.
            GoItinerary();
        }
        else
        {
            rectTr.anchoredPosition = startPos;
        }
        gameObject.layer = 5;
    }

    /// <summary>
    /// Remet l'épingle à sa place dans le panneau, sans rien sur la carte, comme quand on la lâche sur le panneau.
    /// </summary>
    public void PutBack()
    {
        img.color = Color.white;
        if (ObjOnMap != null)
        {
            ObjOnMap.SetActive(false);
        }
        rectTr.anchoredPosition = startPos;
    }

    private void OnDestroy()
    {
        // The world pin belongs to this component and is destroyed with it.
        Destroy(ObjOnMap);
    }

    private void GoItinerary()
    {
        Debug.Log("Compute itinerary");

        GPSCoords gps = Config.Modules.Mobility.GetMobilityHere().GpsCoord;
        // Three decimals, with commas replaced so cultures using a decimal comma still yield a
        // dot; e.g. 2.3456 becomes "2.346", and From reads "lon,lat".
        string lon_f = gps.x.ToString("0.000").Replace(",", ".");
        string From = lon_f + "," + gps.y.ToString("0.000").Replace(",", ".");
        // The world pin position goes through CoordSystem.WorldToGPS, whose result is treated as
        // Lambert 93 and converted to WGS84 longitude and latitude.
        GPSCoords gps2 = Conversion.Lambert93ToWGS84(BaseApplication.GetInstance().CoordSystem.WorldToGPS(ObjOnMap.transform.position));
        string lon_to = gps2.longitude.ToString("0.000").Replace(",", ".");
        string To = lon_to + "," + gps2.latitude.ToString("0.000").Replace(",", ".");

        string urlData = Config.Modules.Mobility.Mobility_IS_Url + "/journeys?key=" + Config.Modules.Mobility.Mobility_IS_Key;
        string dataTemplateOpti = dataTemplateDeparture ;
        DateTime cur = DateTime.Now;
        cur = cur.AddMinutes(5);
        // Departure is five minutes after now, sent in UTC; T and Z are literal characters in this
        // format, e.g. local 14:00 becomes 14:05 before conversion.
        string datetime = cur.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ");
        // Placeholders are swapped by plain text replacement, so "ADDRESS|_depart" becomes
        // "ADDRESS|" followed by the From coordinates.
        dataTemplateOpti = dataTemplateOpti.Replace("_depart", From).Replace("destination", To).Replace("timming", datetime);

        dataTemplateOpti =  dataTemplateOpti.Replace("modearray", "[\"WALK\",\"BIKE\",\"TRAM\",\"BUS\"]");
        // The request runs as a coroutine on this component, so the callback arrives only while
        // this object stays active.
        StartCoroutine(WebRequestUtils.SendRequest(urlData, "POST", dataTemplateOpti, OnItineraryComputed));
    }

    private void OnItineraryComputed(bool pRequestError, string pResult)
    {
        // Results go to the module's LastResearch either way, and the results menu opens even when
        // the list is empty; the module's ItineraryComputed action is not invoked on this path.
        if (BaseApplication.GetModule<MobilityModule>(out MobilityModule mob))
        {
            // Une requête en échec ne donne aucun itinéraire : son texte d'erreur n'est pas lu.
            if (pRequestError)
            {
                mob.LastResearch = new System.Collections.Generic.List<MobilityModule.Itinerary>();
            }
            else
            {
                mob.TextToItineraries(pResult);
            }
            BaseApplication.GetInstance().MenuMgr.NavigateTo("/mobility/result_itinerary");
        }
    }
}
