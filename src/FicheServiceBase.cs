/*
 * Builds and animates a detail card for one data node. Init parents the card off-screen, applies
 * the background colour and the availability badge, then starts a coroutine that fills each
 * section over several frames from the node's ContentNode JSON. Each Set method finds its child by
 * path or component type, fills it when its JSON key holds data, and otherwise deactivates it so
 * the empty section drops out of the layout. OnOpen slides the card in and sets the node's map
 * object to mode 1; OnClose slides it back, sets mode 0 and destroys the card.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class FicheServiceBase : MonoBehaviour, IMenu<FicheServiceBaseStyle, FicheServiceBaseStyle>
{
    /// <summary>
    /// Alpha of the background colour, recorded in Init.
    /// </summary>
    private float alpha = 1;

    /// <summary>
    /// Style handed to Init; the section fillers read sprites and colours from it, so it must be
    /// assigned before the Initialazing coroutine starts.
    /// </summary>
    private Style currentStyle;
    
    public DataNode CurrentData { get; set; }
    public RectTransform RectTr { get; set; }

    public bool IsPopup => false;
	public bool IsSelected { get; set; }

	public void Init(DataNode pData, Transform pParent, Style pStyle)
	{
		// Calling again with the node already shown does nothing, so the card is not re-parented,
		// restyled or refilled; a different node runs the whole setup again.
		if(pData == CurrentData) return;

        currentStyle = pStyle;

		CurrentData = pData;
		RectTr = GetComponent<RectTransform>();
		RectTr.SetParent(pParent);
		// Both offsets start at -500 on x, shifting the card 500 units left of its stretched
		// position; OnOpen animates them from here to zero.
		RectTr.offsetMin = new Vector2(-500, 0);
		RectTr.offsetMax = new Vector2(-500, 0);
		RectTr.localScale = Vector3.one;

		Color color = pStyle.GetColor(FicheBaseStyle.FicheBackgroundColor);
		GetComponentInChildren<Image>().color = color;
		alpha = color.a;

        // SetAvailablity reads RectTr and currentStyle, so it has to run after both are assigned
        // above.
        SetAvailablity();

		// Content is filled asynchronously: Init returns before any section text or image is set.
		StartCoroutine(Initialazing());
	}

	/// <summary>
	/// Fills the sections in batches separated by yield return null, spreading the work over
	/// several frames instead of one.
	/// </summary>
	private IEnumerator Initialazing()
	{
		SetTitleAndNotation();
        yield return null;
        // The media loader runs as its own coroutine, so it keeps yielding once per media item
        // while this sequence moves on without waiting for it.
        StartCoroutine(SetPhotoAndVideo());
        yield return null;
        SetDescription();
		SetInfos();
		SetQRCompanion();
		SetQRCode();
		yield return null;
		SetTitleAndTextBloc("opening", "Ouverture_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Opening"));
		SetTitleAndTextBloc("prices", "Tarif_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Prices"));
        SetTitleAndTextBloc("other_infos", "InfoSup_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Other"));
        yield return null;
        SetTitleAndGridTextBloc("equipment", "Equipment_TitleAndGridTextBloc", LanguageManager.GetValue("FicheService_Equipment"), "FicheTitleCateg", "FicheTextBase");
		SetTitleAndGridTextBloc("service", "Service_TitleAndGridTextBloc", LanguageManager.GetValue("FicheService_Service"), "FicheTitleCateg", "FicheTextBase");
		SetLabels();
		SetToGo();
		SetTimeToGo();
	}

    private void SetToGo()
    {
		Transform lTr = transform.Find("GoTo");
		// The route QR is shown only when a JourneyModule is available and the node's map object
		// is a Point; every other case hides the GoTo block.
		if (BaseApplication.GetModule<JourneyModule>(out JourneyModule journey) &&
			CurrentData.MapObject != null &&
			CurrentData.MapObject is Point)
		{
			lTr.gameObject.SetActive(true);

			GPSCoords gps = Conversion.Lambert93ToWGS84((CurrentData.MapObject as Point).GPSCoord);
			// ToString follows the current culture and may write a comma as decimal separator;
			// replacing commas turns 45,19 into 45.19, so the URI reads like geo:45.19,5.72.
			string url = "geo:" + gps.latitude.ToString().Replace(",", ".") + "," + gps.longitude.ToString().Replace(",", ".");

			transform.Find("GoTo/Wrapper/QRCode").GetComponent<Image>().sprite = Utils.StringToQRCode(url, Color.white, new Color(0.2f, 0.2f, 0.2f), 512);
		}
		else
		{
			lTr.gameObject.SetActive(false);
		}
    }

	private void SetTimeToGo()
	{
		if (BaseApplication.GetModule<IsochroneModule>(out IsochroneModule isochone))
		{
			string infos = "";

			// Builds three lines, for walking, cycling and driving, each the module's
			// smallest-zone time string for this node followed by a French suffix.
			infos += isochone.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.FootWalking);
			infos += " à pied";
			infos += "\n";
			infos += isochone.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.CyclingRegular);
			infos += " en vélo";
			infos += "\n";
			infos += isochone.GetStringOfSmallesZoneValue(CurrentData, ORS.IsochroneRangeType.Time, ORS.TransportProfile.DrivingCar);
			infos += " en voiture";

			transform.Find("TimeToGo/Text").GetComponent<Text>().text = infos;
			transform.Find("TimeToGo").gameObject.SetActive(true);
		}
		else
		{
			transform.Find("TimeToGo").gameObject.SetActive(false);
		}
	}

	private void SetQRCompanion()
    {
		//Récupérer la node où se trouve l'information qrcode sur true ou null
		if (Config.GetModuleActivation("Companion", false))
		{
			// Parent menu node: the URL cut at its last slash, so a/b/c gives a/b.
			DataNode lNodeMenu = DataManager.GetInstance().GetNode(CurrentData.Url.Substring(0, CurrentData.Url.LastIndexOf('/')));
            // The companion QR is allowed when the parent's qrcode module flag is true or absent;
            // only an explicit false turns it off.
            bool lQrCodeEnabled = (lNodeMenu.ModulesNode[ModulesInfos.qrcode.Value] != null && lNodeMenu.ModulesNode[ModulesInfos.qrcode.Value].AsBool) || lNodeMenu.ModulesNode[ModulesInfos.qrcode.Value] == null;
            // An origin id takes precedence over the node's own id as the value encoded in the
            // companion QR.
            if (CurrentData.JSONNode["origin"] != null & lQrCodeEnabled)
            {
                Transform lTrQrCodeCompanion = transform.Find("QRCodeCompanion");
                lTrQrCodeCompanion.Find("BackQR").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_back);
                lTrQrCodeCompanion.Find("Arrow").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_arrow);
                lTrQrCodeCompanion.Find("BackQR/QR").GetComponent<Image>().sprite = Utils.StringToQRCode((string)CurrentData.JSONNode["origin"]["id"], Color.white, Color.black, 512);
            }
			else if (CurrentData.ContentNode["id"] != null && !string.IsNullOrEmpty(CurrentData.ContentNode["id"]))
			{
				Transform lTrQrCodeCompanion = transform.Find("QRCodeCompanion");
				lTrQrCodeCompanion.Find("BackQR").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_back);
				lTrQrCodeCompanion.Find("Arrow").GetComponent<Image>().sprite = currentStyle.GetSprite(FicheBaseStyle.qr_arrow);
				lTrQrCodeCompanion.Find("BackQR/QR").GetComponent<Image>().sprite = Utils.StringToQRCode((string)CurrentData.ContentNode["id"], Color.white, Color.black, 512);
			}
			else
			{
                transform.Find("QRCodeCompanion").gameObject.SetActive(false);
            }
		}
		else
		{
			transform.Find("QRCodeCompanion").gameObject.SetActive(false);
		}
    }

	private void SetQRCode()
	{
		// A missing or empty qrcode value hides the QRCode block.
		if (!string.IsNullOrEmpty(CurrentData.ContentNode[FicheServiceBaseData.qrcode.Value]))
		{
			Transform tr = transform.Find("QRCode");
			// The generated QR resolution equals the image's current rect height, truncated to an
			// int.
			tr.Find("QR").GetComponent<Image>().sprite = Utils.StringToQRCode(CurrentData.ContentNode[FicheServiceBaseData.qrcode.Value], Color.white, Color.black, (int)tr.Find("QR").GetComponent<RectTransform>().rect.size.y);
		}
		else
		{
			transform.Find("QRCode").gameObject.SetActive(false);
		}
	}

	private void SetLabels()
	{
        ImageAndTextGridBloc lLabelsBloc = GetComponentInChildren<ImageAndTextGridBloc>();

        Dictionary<string, Sprite> dict = new Dictionary<string, Sprite>();
        JSONNode lLabelNode = CurrentData.ContentNode[FicheServiceBaseData.Labels.Value];
        if (lLabelNode != null)
        {
            for (int i = 0; i < lLabelNode.Count; i++)
            {
                // Each label entry names a Style; entries that match no Style are skipped.
                Style lLabelStyle = Style.Find(lLabelNode[i]);
                if (lLabelStyle != null)
                {
                    string name = lLabelStyle.GetString(LabelStyle.Text);
                    // Keyed by label text, so two styles sharing the same text keep only the later
                    // icon.
                    dict[name] = lLabelStyle.GetSprite(LabelStyle.Icon);
                }
            }
        }

        // The grid is hidden when no entry resolved to a style.
        if (dict.Count > 0) lLabelsBloc.SetInfos(dict, Color.white, "FicheTextBase");
        else lLabelsBloc.gameObject.SetActive(false);
    }

	private void SetTitleAndNotation()
    {
        Text lName = transform.Find("TitleLine/nameLine/nom").GetComponent<Text>();
        Text lType = transform.Find("TitleLine/typeLine/type").GetComponent<Text>();
        lName.text = CurrentData.Name;
        try
        {
            // Any failure while reading the type leaves an empty string, which hides the type text
            // below.
            lType.text = CurrentData.ContentNode[FicheServiceBaseData.TypeCard.Value].Value;
        }
        catch
        {
            lType.text = "";
        }
        lType.gameObject.SetActive(!string.IsNullOrEmpty(lType.text));

        Transform lNotationLine = transform.Find("TitleLine/typeLine/notation");
        // Existing notation icons are removed first, walking the children backwards.
        for (int i = lNotationLine.childCount - 1; i >= 0; i--)
        {
            GameObject.Destroy(lNotationLine.GetChild(i).gameObject);
        }

        if (CurrentData.ContentNode[FicheServiceBaseData.notation.Value] != null)
        {
            try
            {
                // The notation is an icon count: a value of 3 adds three notation_icon images
                // under the notation line, and 0 or a negative value adds none.
                int lNotation = CurrentData.ContentNode[FicheServiceBaseData.notation.Value].AsInt;
                for (int i = 0; i < lNotation; i++)
                {
                    Sprite lSprite = currentStyle.GetSprite(FicheServiceBaseStyle.notation_icon);
                    GameObject lImage = CreateImage(lSprite);
                    lImage.transform.SetParent(lNotationLine);
                }
            }
            catch
            {
                Debug.Log("Error with the key : " + FicheServiceBaseData.notation.Value + " (Fiche : " + CurrentData.Id + "), is not an integer.");
            }
        }

        Style.ApplyOnText("FicheTitle", lName);
        Style.ApplyOnText("FicheType", lType);

        lNotationLine.gameObject.SetActive(lNotationLine.childCount != 0);
    }

    private GameObject CreateImage(Sprite pSprite)
    {
        GameObject go = new GameObject("Image");
        go.AddComponent<Image>().sprite = pSprite;
        return go;
    }

    private void SetDescription()
    {
        DescriptionBloc lDescriptionBloc = GetComponentInChildren<DescriptionBloc>();
        // The description is shown only when its key exists and its text is non-empty.
        if (CurrentData.ContentNode[FicheServiceBaseData.DescriptionCard.Value] != null && !string.IsNullOrEmpty(CurrentData.ContentNode[FicheServiceBaseData.DescriptionCard.Value].Value))
        {
            lDescriptionBloc.SetDescription(CurrentData.ContentNode[FicheServiceBaseData.DescriptionCard.Value].Value, currentStyle, "FicheTextBase");
        }
        else
        {
            lDescriptionBloc.gameObject.SetActive(false);
        }
    }

    private IEnumerator SetPhotoAndVideo()
    {
        ImageViewer lViewer = GetComponentInChildren<ImageViewer>();
        RawImage lPhoto = transform.Find("Photo").GetComponent<RawImage>();

        List<MediaInfo> lMedias = new List<MediaInfo>();
        if (CurrentData.ContentNode[FicheServiceBaseData.Medias.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.Medias.Value].Count; i++)
            {
                JSONNode n = CurrentData.ContentNode[FicheServiceBaseData.Medias.Value][i];
                lMedias.Add(new MediaInfo(n));
                // Yields once per media entry, so ten entries take ten frames before the viewer
                // receives its list.
                yield return null;
            }
        }
        
        if (lMedias.Count > 0)
        {
            // The Photo image is hidden in both branches; when media exist, the viewer is shown at
            // a fixed height of 281 and given the whole list.
            lPhoto.gameObject.SetActive(false);
            lViewer.gameObject.SetActive(true);
            lViewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281);
            lViewer.SetItems(lMedias, currentStyle);
        }
        else
        {
            lViewer.gameObject.SetActive(false);
            lPhoto.gameObject.SetActive(false);
        }
    }

    private void SetTitleAndTextBloc(string pJSonTag, string pObjPath, string pTitle)
    {
        // Shared by the opening, prices and other-info sections: pJSonTag selects the JSON text,
        // pObjPath the child, and a missing or empty value hides that child.
        TitleAndTextBloc lBloc = transform.Find(pObjPath).GetComponent<TitleAndTextBloc>();
        if (CurrentData.ContentNode[pJSonTag] != null && !string.IsNullOrEmpty(CurrentData.ContentNode[pJSonTag].Value))
        {
            lBloc.SetInfos(pTitle, CurrentData.ContentNode[pJSonTag].Value, "FicheTitleCateg", "FicheTextBase");
        }
        else
        {
            lBloc.gameObject.SetActive(false);
        }
    }

    private void SetInfos()
    {
        InfosServiceBloc lInfosBloc = GetComponentInChildren<InfosServiceBloc>();

        //Adresse
        string lAddress = "";
        // Each contact field falls back to an empty string when its key is absent.
        if (CurrentData.ContentNode[FicheServiceBaseData.address.Value] != null)
        {
            lAddress = CurrentData.ContentNode[FicheServiceBaseData.address.Value].Value;
        }

        //Mail
        string lMail = "";
        if (CurrentData.ContentNode[FicheServiceBaseData.mails.Value] != null)
        {
            lMail = CurrentData.ContentNode[FicheServiceBaseData.mails.Value];
        }

        //Web
        string lWeb = "";
        if (CurrentData.ContentNode[FicheServiceBaseData.web.Value] != null)
        {
            lWeb = CurrentData.ContentNode[FicheServiceBaseData.web.Value];
        }

        //Téléphone
        string lPhone = "";
        if (CurrentData.ContentNode[FicheServiceBaseData.phone.Value] != null)
        {
            lPhone = CurrentData.ContentNode[FicheServiceBaseData.phone.Value];
        }

        ContactInfos lContactInfos = new ContactInfos(lAddress, lMail, lWeb, lPhone);

        //Langues
        List<string> lListLanguages = new List<string>();
        // Languages and payments are copied entry by entry as strings; a missing key leaves an
        // empty list.
        if (CurrentData.ContentNode[FicheServiceBaseData.languages.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.languages.Value].Count; i++)
            {
                lListLanguages.Add(CurrentData.ContentNode[FicheServiceBaseData.languages.Value][i].Value);
            }
        }

        //Payment
        List<string> lListPayments = new List<string>();
        if (CurrentData.ContentNode[FicheServiceBaseData.payment.Value] != null)
        {
            for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.payment.Value].Count; i++)
            {
                lListPayments.Add(CurrentData.ContentNode[FicheServiceBaseData.payment.Value][i].Value);
            }
        }

        //Style
        Color lBackgroundColor = CurrentData.Behaviour.MainStyle.GetColor(FicheServiceBaseStyle.FicheBlocColor);

        lInfosBloc.SetInfos(lContactInfos, lListLanguages, lListPayments, currentStyle, "FicheBlocText", "FicheBlocTitle");
        lInfosBloc.SetColor(lBackgroundColor);
    }

    private void SetTitleAndGridTextBloc(string pJSonTag, string pObjPath, string pTitle, string pTitleStyle, string pTxtStyle)
    {
        TitleAndGridTextBloc lBloc = transform.Find(pObjPath).GetComponent<TitleAndGridTextBloc>();
        // A child without TitleAndGridTextBloc logs an error and is left active and unfilled.
        if (lBloc == null)
        {
            Debug.LogError("Object (" + pObjPath + ") doesn't contains TitleAndGridTextBloc");
            return;
        }
        // An empty list built from the JSON table hides the bloc.
        List<string> pListTexts = Utils.CreateListFromJSONTable(CurrentData.ContentNode[pJSonTag]);
        if (pListTexts.Count > 0)
            lBloc.SetInfos(pTitle, pListTexts, pTitleStyle, pTxtStyle);
        else
            lBloc.gameObject.SetActive(false);
    }

    public IEnumerator OnOpen()
    {
        float lStartTime = Time.time;
        float lTime = 0;

        while (lTime < 1)
        {
            // Progress is elapsed time divided by 0.2 s: after 0.1 s lTime is 0.5 and both offsets
            // sit at (-250, 0); Lerp clamps values past 1, and the loop ends on the first frame at
            // or beyond 0.2 s.
            lTime = (Time.time - lStartTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(new Vector2(-500, 0), Vector2.zero, lTime);
            RectTr.offsetMax = Vector2.Lerp(new Vector2(-500, 0), Vector2.zero, lTime);
            yield return null;
        }
        // Snaps both offsets exactly to zero after the loop.
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;

        // The map object switches to mode 1 only after the slide has finished.
        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.SetMode(1);
        }
    }

    public IEnumerator OnClose()
    {
        float lStartTime = Time.time;
        float lTime = 0;

        while (lTime < 1)
        {
            // Same 0.2 s timing as OnOpen, interpolating from zero back to -500.
            lTime = (Time.time - lStartTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), lTime);
            RectTr.offsetMax = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), lTime);
            yield return null;
        }
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);

        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.SetMode(0);
        }

        // The card is destroyed after the map object is reset, so each card closes only once.
        if (this.gameObject != null) Destroy(gameObject);
        yield return null;
    }

    private void SetAvailablity()
    {
        // The badge is activated first; the branches below decide whether it stays visible.
        Transform dispo = RectTr.Find("Dispo");
        dispo.gameObject.SetActive(true);
		if (BaseApplication.GetModule<AvailablityModule>(out AvailablityModule availablity))
		{
            AvailablityModule.AvailableInfos infos = availablity.GetAvailablity(CurrentData);

			Image image = dispo.Find("Image").GetComponent<Image>();
			Text availableText = dispo.Find("Image/Text").GetComponent<Text>();

			Style.ApplyOnText("FicheItem_dispo", availableText);
			// Defaults used when today has no entry: a dash with the unknown colour.
			Color statusColor = currentStyle.GetColor(FicheBaseStyle.availabilityColorUnknown);
			string text = "-";
			bool isUnknown = false;

			if (infos != null)
			{
				// Looks up today's status by the local date formatted yyyy-MM-dd.
				string date = System.DateTime.Now.ToString("yyyy-MM-dd");
				if (infos.statusByDate.ContainsKey(date))
				{
					switch (infos.statusByDate[date])
					{
						case AvailablityModule.Status.Open:
							statusColor = currentStyle.GetColor(FicheBaseStyle.availabilityColorOpen);
							text = LanguageManager.GetValue("Availability_Open");
							break;
						case AvailablityModule.Status.Close:
							statusColor = currentStyle.GetColor(FicheBaseStyle.availabilityColorClose);
							text = LanguageManager.GetValue("Availability_Close");
							break;
						case AvailablityModule.Status.Unknown:
							isUnknown = true;
							break;
						default:
							break;
					}
				}
			}
			else
			{
				isUnknown = true;
			}
			availableText.text = text;
			image.color = statusColor;

			// Visible only when the module reports availability for the parent and the status is
			// not Unknown; a date missing from statusByDate keeps the dash and unknown colour and
			// can still be shown.
			bool active = availablity.FatherHaveAvailbity(CurrentData);
			dispo.gameObject.SetActive(active && !isUnknown);
		}
		else
		{
            dispo.gameObject.SetActive(false);
        }
    }

    public void Select(DataNode pNode)
	{
	}

	public void Deselect(DataNode pNode)
	{
	}
}
