/*
 * Builds and drives a tabbed detail card for one map place, filled from the JSON content of a
 * DataNode. It has a description tab, a services and equipment tab laid out as a grid, and a go-to
 * tab with travel times, a distance and a drawn route. Init must run first: it finds the tab
 * roots, fills and styles them, wires the tab and travel buttons, then snaps the layout to full
 * (1000 × ScreenScale wide) or narrow (308 wide) mode through Resize. NavigateToTab fades the tabs
 * and moves an outline under the chosen button, while Resize animates every block between the two
 * widths. The route for each travel mode is cached in a field, reused on later clicks, shown only
 * while the go-to tab is current and destroyed in OnClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using ORS;
using UnityEngine.Events;
using Journey = JourneyModule.Journey;

/// <summary>
/// Set up by Init, shown and hidden through the OnOpen and OnClose coroutines, and switched between
/// full and narrow width through Resize. Almost every child object is reached with Transform.Find
/// by a fixed path, so renaming or moving a child in the prefab makes the matching lookup return
/// null and the following GetComponent call throw.
/// </summary>
public class DptFicheService : MonoBehaviour, IMenu<DptFicheServiceStyle, DptFicheServiceData>, IResizable 
{
	#region IMenu
	/// <summary>
	/// Style passed to Init. SetStyles, the grid items, the availability icon and the travel icons
	/// read their colors and sprites from it, so it must be set before any of them run.
	/// </summary>
	private Style currentStyle;
	public RectTransform RectTr { get; set; }
	public DataNode CurrentData { get; set; }
	public bool IsSelected { get; set; }
	public bool IsPopup { get { return false; } }

	/// <summary>
	/// Roots of the three tabs, assigned by SetDescriptionTab, SetServicesTab and SetGoToTab.
	/// InitButtons, SetLanguage, NavigateToTab and Resize all read them afterwards, so those three
	/// setters must run first.
	/// </summary>
	RectTransform DescriptionTab;
	RectTransform ServicesTab;
	RectTransform GotoTab;

	/// <summary>
	/// Outline pieces that frame the selected tab button: a left and a right horizontal piece, two
	/// vertical pieces and a top piece. Each is the first child of the one before it, and
	/// NavigateToTab resizes them to sit around the chosen button.
	/// </summary>
	RectTransform leftBorder;
	RectTransform verticalLeftBorder;
	RectTransform topBorder;
	RectTransform verticalRightBorder;
	RectTransform rightBorder;
	/// <summary>
	/// Number of visible tab buttons, counted in InitButtons; NavigateToTab divides the button row
	/// width by it to get one button's width.
	/// </summary>
	int tabCount;

	Button descriptionButton;
	Button servicesButton;
	Button gotoButton;

	/// <summary>
	/// Grid layout for the services and equipment items: four columns in full width and one in
	/// narrow width. UpdateGridParams refreshes it whenever fullSize changes.
	/// </summary>
	GridUtils.GridParameters servicesParams;

	/// <summary>
	/// Today's availability display. These public references are not assigned in this class;
	/// SetAvailablity fills them or hides the block.
	/// </summary>
	public Image DispoIcon;
	public Text DispoTxt;
	public GameObject DispoBloc;

	/// <summary>
	/// Route for each travel mode. SetGoToTab first fills them from the journey module's cache,
	/// then the *Calculated callbacks replace them. A mode counts as computed when its gameObject
	/// is not null; that object is the drawn route, shown or hidden as the mode and the tab change.
	/// </summary>
	Journey walkJourney;
	Journey cycleJourney;
	Journey carJourney;

	Button walkButton;
	Button cycleButton;
	Button carButton;

	/// <summary>
	/// Route last picked with a travel button. NavigateToTab shows only this one when the go-to tab
	/// becomes current again.
	/// </summary>
	Journey selectedJourney;
	RectTransform currentTab;
	/// <summary>
	/// Set while a tab transition runs, so clicks during the animation are ignored instead of
	/// starting overlapping animations.
	/// </summary>
	bool tabSwitching;

	/// <summary>
	/// servicesAvailable and gotoAvailable are cleared by SetServicesTab and SetGoToTab when they
	/// hide their tab. Resize only fades the buttons of tabs whose flag is set.
	/// </summary>
	bool descriptionAvailable = true;
	bool servicesAvailable = true;
	bool gotoAvailable = true;

	/// <summary>
	/// True when the card uses the wide layout. Init sets it from the parent width; Resize and
	/// GetAnimChangeSize_TabDescription set it again from the target width. The grid, the outline
	/// and the info-row layouts read it.
	/// </summary>
	bool fullSize = true;

	/// <summary>
	/// Places the card under pParent and builds it. A parent exactly 1000 × ScreenScale wide gives
	/// full size; any other width gives the 308-wide narrow size. The order matters: fullSize must
	/// be known before UpdateGridParams, the grid parameters before SetServicesTab lays out items,
	/// all three tabs before InitButtons reads their visibility, and the buttons before Resize.
	/// Resize with a zero duration snaps to the target layout instead of animating.
	/// </summary>
	public void Init(DataNode pDesc, Transform pParent, Style pStyle)
	{
		RectTr = GetComponent<RectTransform>();
		CurrentData = pDesc;
		RectTr.SetParent(pParent);
		RectTr.anchoredPosition3D = Vector3.zero;
		this.currentStyle = pStyle;

        Vector2 lTargetSize = new Vector2(1000, 1080) * DepartementalMenuManager.ScreenScale;
	    fullSize = ((RectTransform)pParent).rect.size.x == 1000 * DepartementalMenuManager.ScreenScale;
	    if(!fullSize){
	       lTargetSize = new Vector2(308,1080) * DepartementalMenuManager.ScreenScale;
        }

		UpdateGridParams();

		SetMainInfos();

		SetDescriptionTab();
		SetServicesTab();
		SetGoToTab();

		InitButtons();
		SetStyles();
		SetLanguage();
		SetAvailablity();

		StartCoroutine(Resize(lTargetSize, 0));
	}

	/// <summary>
	/// Finds the outline pieces and the tab buttons, shows a button only when its tab is still
	/// active, and counts the visible ones. Each button starts NavigateToTab with its fixed slot 0,
	/// 1 or 2. The first visible tab, in the order description, services, go-to, opens at once with
	/// duration 0. If neither of the first two is visible, the go-to tab is chosen. The travel, QR
	/// and web buttons are wired last.
	/// </summary>
	void InitButtons()
	{
		// Each piece is the first child of the previous one, so the
		// Left/VerticalLeft/Top/VerticalRight/Right hierarchy must keep this nesting and child
		// order.
		leftBorder = RectTr.Find("Tabs/Buttons/Borders/Left").GetComponent<RectTransform>();
		verticalLeftBorder = leftBorder.GetChild(0).GetComponent<RectTransform>();
		topBorder = verticalLeftBorder.GetChild(0).GetComponent<RectTransform>();
		verticalRightBorder = topBorder.GetChild(0).GetComponent<RectTransform>();
		rightBorder = verticalRightBorder.GetChild(0).GetComponent<RectTransform>();

		descriptionButton = RectTr.Find("Tabs/Buttons/DescriptionButton").GetComponent<Button>();
		servicesButton = RectTr.Find("Tabs/Buttons/ServicesButton").GetComponent<Button>();
		gotoButton = RectTr.Find("Tabs/Buttons/GotoButton").GetComponent<Button>();

		// A tab hidden by its Set*Tab method also hides its button here.
		descriptionButton.gameObject.SetActive(DescriptionTab.gameObject.activeSelf);
		servicesButton.gameObject.SetActive(ServicesTab.gameObject.activeSelf);
		gotoButton.gameObject.SetActive(GotoTab.gameObject.activeSelf);

		tabCount = 0;
		tabCount += descriptionButton.gameObject.activeSelf ? 1 : 0;
		tabCount += servicesButton.gameObject.activeSelf ? 1 : 0;
		tabCount += gotoButton.gameObject.activeSelf ? 1 : 0;

		// The index passed is the button's slot among all three buttons; NavigateToTab remaps it
		// when only two buttons are visible.
		descriptionButton.onClick.AddListener(() => { StartCoroutine(NavigateToTab(DescriptionTab, 0)); });
		servicesButton.onClick.AddListener(() => { StartCoroutine(NavigateToTab(ServicesTab, 1)); });
		gotoButton.onClick.AddListener(() => { StartCoroutine(NavigateToTab(GotoTab, 2)); });

		if (descriptionButton.gameObject.activeSelf)
		{
			StartCoroutine(NavigateToTab(DescriptionTab, 0, 0));
		}
		else if (servicesButton.gameObject.activeSelf)
		{
			StartCoroutine(NavigateToTab(ServicesTab, 1, 0));
		}
		else
		{
			StartCoroutine(NavigateToTab(GotoTab, 2, 0));
		}

		// These lookups work even when SetGoToTab has hidden the tab, because Transform.Find also
		// reaches inactive children.
		RectTransform lGotoTabContent = (RectTransform)GotoTab.Find("Viewport/GotoTabContent");
		lGotoTabContent.Find("ViewButton").GetComponent<Button>().onClick.AddListener(LaunchDestinationPopup);


		// Each travel button passes its transport profile together with the callback that stores
		// and displays the result for that mode.
		walkButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Walk").GetComponent<Button>();
		walkButton.onClick.AddListener(() => { GotoButtonClicked(TransportProfile.FootWalking, WalkCalculated); });

		cycleButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Cycle").GetComponent<Button>();
		cycleButton.onClick.AddListener(() => { GotoButtonClicked(TransportProfile.CyclingRegular, CycleCalculated); });

		carButton = GotoTab.Find("Viewport/GotoTabContent/Distances/Car").GetComponent<Button>();
		carButton.onClick.AddListener(() => { GotoButtonClicked(TransportProfile.DrivingCar, CarCalculated); });

		// The web button opens a QR popup built from the web field instead of showing the site
		// itself.
		DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos/Column1/Web/WebButton").GetComponent<Button>().onClick.AddListener(LaunchWebPopup);
	}

	/// <summary>
	/// Handles a travel-mode click and does nothing when the journey module is not registered. All
	/// three icons go back to the normal color and the clicked one gets the selected color. If a
	/// route for that mode already exists, its callback runs at once. Otherwise the module computes
	/// a route from the default center to CurrentData and calls the same callback when it is done,
	/// which caches it. Example: the first walk click starts a computation and the second reuses
	/// walkJourney.
	/// </summary>
	void GotoButtonClicked(TransportProfile type, UnityAction<Journey> action)
	{
		if (BaseApplication.GetModule<JourneyModule>(out JourneyModule lJourneyMgr))
		{
			bool lCalculateComputation = true;
			walkButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor);
			cycleButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor);
			carButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor);
			switch (type)
			{
				case TransportProfile.FootWalking:
					walkButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor_selected);
					if (walkJourney.gameObject != null)
					{
						WalkCalculated(walkJourney);
						lCalculateComputation = false;
					}
					break;

				case TransportProfile.CyclingRegular:
					cycleButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor_selected);
					if (cycleJourney.gameObject != null)
					{
						CycleCalculated(cycleJourney);
						lCalculateComputation = false;
					}
					break;

				case TransportProfile.DrivingCar:
					carButton.transform.Find("Icon").GetComponent<Image>().color = currentStyle.GetColor(DptFicheGotoStyle.gotoColor_selected);
					if (carJourney.gameObject != null)
					{
						CarCalculated(carJourney);
						lCalculateComputation = false;
					}
					break;
			}

			// si on n'a pas trouvé de résultat de calcul déjà existant, on le calcule
			if (lCalculateComputation)
			{
				StartCoroutine(lJourneyMgr.GetTrackFromDefaultCenter(CurrentData, type, action, null));
			}
		}
	}

	/// <summary>
	/// Callback for a walking route, whether just computed or reused. It records the route as the
	/// selected and cached walk route, writes its duration, shows only its route object, moves the
	/// camera and updates the shared distance value.
	/// </summary>
	void WalkCalculated(Journey lJourney)
	{
		selectedJourney = lJourney;
		RectTransform lGotoTabContent = (RectTransform)GotoTab.Find("Viewport/GotoTabContent");
		lGotoTabContent.Find("Distances/Walk/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

		walkJourney = lJourney;
		walkJourney.gameObject.SetActive(true);
		// The null-conditional calls skip modes whose route object was never created.
		cycleJourney.gameObject?.SetActive(false);
		carJourney.gameObject?.SetActive(false);

		CameraManager lCamMgr = BaseApplication.GetInstance().CameraMgr;

		// The camera is sent to a position computed from the route's points.
		Vector3 lDestination = lCamMgr.CenteringCoordsOn(walkJourney.Points);
		lCamMgr.GoTo(lDestination, true, CamMode.Basic, false);

		// The distance is divided by 1000 and shown with one decimal and a km suffix. Invariant
		// culture keeps a dot as the decimal separator whatever the device language.
		lGotoTabContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000).ToString("0.0km", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Same steps as WalkCalculated for the cycling route: its duration goes into the Cycle value,
	/// its route is shown alone, the camera moves and the distance is updated.
	/// </summary>
	void CycleCalculated(Journey lJourney)
	{
		selectedJourney = lJourney;
		RectTransform lGotoTabContent = (RectTransform)GotoTab.Find("Viewport/GotoTabContent");
		lGotoTabContent.Find("Distances/Cycle/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

		cycleJourney = lJourney;
		cycleJourney.gameObject.SetActive(true);
		walkJourney.gameObject?.SetActive(false);
		carJourney.gameObject?.SetActive(false);

		CameraManager lCamMgr = BaseApplication.GetInstance().CameraMgr;

		Vector3 lDestination = lCamMgr.CenteringCoordsOn(cycleJourney.Points);
		lCamMgr.GoTo(lDestination, true, CamMode.Basic, false);

		lGotoTabContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000).ToString("0.0km", CultureInfo.InvariantCulture);

	}

	/// <summary>
	/// Same steps for the car route; the car value and the shared distance value are updated.
	/// </summary>
	void CarCalculated(Journey lJourney)
	{
		selectedJourney = lJourney;
		RectTransform lGotoTabContent = (RectTransform)GotoTab.Find("Viewport/GotoTabContent");
		lGotoTabContent.Find("Distances/Car/Value").GetComponent<Text>().text = Utils.SecondDurationToString(lJourney.Duration);

		carJourney = lJourney;
		carJourney.gameObject?.SetActive(true);
		cycleJourney.gameObject?.SetActive(false);
		walkJourney.gameObject?.SetActive(false);

		CameraManager lCamMgr = BaseApplication.GetInstance().CameraMgr;

		Vector3 lDestination = lCamMgr.CenteringCoordsOn(carJourney.Points);
		lCamMgr.GoTo(lDestination, true, CamMode.Basic, false);

		lGotoTabContent.Find("Distances/Distance/Value").GetComponent<Text>().text = (lJourney.Distance / 1000).ToString("0.0km", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Opens a destination QR popup for this place; Conversion.GetGeoQRCode builds its content from
	/// CurrentData.
	/// </summary>
	void LaunchDestinationPopup()
	{
		DptQRPopup.CreatePopup(DptQRPopup.QRPopupType.destination, CurrentData.Name, Conversion.GetGeoQRCode(CurrentData));
	}

	/// <summary>
	/// Only the text before the first line break of the web field is passed to the popup.
	/// </summary>
	void LaunchWebPopup()
	{
		DptQRPopup.CreatePopup(DptQRPopup.QRPopupType.web, CurrentData.Name, CurrentData.ContentNode[DptFicheServiceData.web.Value]?.Value.Split('\n')[0]);
	}

	/// <summary>
	/// Sets the item grid from fullSize: four columns in full width and one in narrow width. The
	/// cell size of 225×30 and the spacing of 20×20, both scaled, are the same in both modes, and
	/// the padding is zero. SetGrid and GridUtils.GetPositionForItems read these values, so this
	/// must run before either of them.
	/// </summary>
	void UpdateGridParams()
	{
		float lScreenScale = DepartementalMenuManager.ScreenScale;
		if (fullSize)
		{
			servicesParams.cellSize = new Vector2(225, 30) * lScreenScale;
			servicesParams.columnCount = 4;
			servicesParams.spacing = new Vector2(20, 20) * lScreenScale;
			servicesParams.padding = Vector4.zero * lScreenScale;
		}
		else
		{
			servicesParams.cellSize = new Vector2(225, 30) * lScreenScale;
			servicesParams.columnCount = 1;
			servicesParams.spacing = new Vector2(20, 20) * lScreenScale;
			servicesParams.padding = Vector4.zero * lScreenScale;
		}
	}

	/// <summary>
	/// Shows today's status when the availability module is registered and has info for
	/// CurrentData. Open and Close set the icon color and a localized text. Unknown, a missing date
	/// entry, missing info or a missing module all hide the whole block.
	/// </summary>
	void SetAvailablity()
	{
		if (BaseApplication.GetModule<AvailablityModule>(out AvailablityModule lAvailabilityMgr))
		{
			AvailablityModule.AvailableInfos lInfo = lAvailabilityMgr.GetAvailablity(CurrentData);
			if (lInfo != null)
			{
				// The key is the local device date as year-month-day, and it must match the format
				// of the keys in statusByDate or the block is hidden.
				string dt = DateTime.Now.ToString("yyyy-MM-dd");
				if (lInfo.statusByDate.ContainsKey(dt))
				{
					switch (lInfo.statusByDate[dt])
					{
						case AvailablityModule.Status.Open:
							DispoIcon.color = currentStyle.GetColor(DptFicheServiceStyle.availabilityColorOpen);
							DispoTxt.text = LanguageManager.GetValue("Availability_Open");
							break;
						case AvailablityModule.Status.Close:
							DispoIcon.color = currentStyle.GetColor(DptFicheServiceStyle.availabilityColorClose);
							DispoTxt.text = LanguageManager.GetValue("Availability_Close");
							break;
						case AvailablityModule.Status.Unknown:
							DispoBloc.gameObject.SetActive(false);
							break;
					}
				}
				else
				{
					DispoBloc.gameObject.SetActive(false);
				}
			}
			else
			{
				DispoBloc.gameObject.SetActive(false);
			}
		}
		else
		{
			DispoBloc.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Fills the header: the title from the node name, a subtitle line and a type line. The
	/// subtitle prefers postal code plus city when a city is present, otherwise a single-line
	/// address. An address with a line break, or no data at all, hides the line. The type line is
	/// hidden when TypeCard is empty.
	/// </summary>
	void SetMainInfos()
	{
		//Titre
		RectTr.Find("Title").GetComponent<Text>().text = CurrentData.Name;
		Style.ApplyOnText("Fiche_Title", RectTr.Find("Title").GetComponent<Text>());

		//Ligne d'adresse
		Text infoLine = RectTr.Find("AdressLine/Text").GetComponent<Text>();
		Style.ApplyOnText("Fiche_SubTitle", infoLine);

		if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.city.Value]))
		{
			infoLine.transform.parent.gameObject.SetActive(true);
			// Only the city is checked, so an empty postal code leaves a leading space before the
			// city name.
			infoLine.text = CurrentData.ContentNode[DptFicheServiceData.postal.Value] + " " + CurrentData.ContentNode[DptFicheServiceData.city.Value];
		}
		else if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.address.Value]) && !CurrentData.ContentNode[DptFicheServiceData.address.Value].Value.Contains('\n'))
		{
			infoLine.transform.parent.gameObject.SetActive(true);
			infoLine.text = CurrentData.ContentNode[DptFicheServiceData.address.Value];
		}
		else
		{
			infoLine.transform.parent.gameObject.SetActive(false);
		}

		//TypeCard
		RectTransform lTypeCardTr = RectTr.Find("Type").GetComponent<RectTransform>();
		if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.TypeCard.Value]))
		{
			lTypeCardTr.gameObject.gameObject.SetActive(true);
			lTypeCardTr.GetComponent<Text>().text = CurrentData.ContentNode[DptFicheServiceData.TypeCard.Value];
			Style.ApplyOnText("Fiche_SubTitle", lTypeCardTr.GetComponent<Text>());
		}
		else
		{
			lTypeCardTr.gameObject.SetActive(false);
		}
	}

	#region DescriptionTab
	/// <summary>
	/// Builds the description tab: a media viewer when the node lists medias, the description text,
	/// then the two info rows. The viewer's flag is true only when the card is exactly 1000 ×
	/// ScreenScale wide.
	/// </summary>
	void SetDescriptionTab()
	{
		DescriptionTab = RectTr.Find("Tabs/DescriptionTab").GetComponent<RectTransform>();
		RectTransform lTabContent = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent");

		List<MediaInfo> lMediaList = new List<MediaInfo>();
		// Each Medias entry becomes one MediaInfo, in array order. When the entry is absent or
		// empty, the list stays empty and the viewer is hidden.
		if (CurrentData.ContentNode[FicheServiceBaseData.Medias.Value] != null)
		{
			for (int i = 0; i < CurrentData.ContentNode[FicheServiceBaseData.Medias.Value].Count; i++)
			{
				JSONNode mediaNode = CurrentData.ContentNode[FicheServiceBaseData.Medias.Value][i];
				lMediaList.Add(new MediaInfo(mediaNode));
			}
		}
		GameObject lViewerGO = lTabContent.Find("MediaViewer").gameObject;
		if (lMediaList.Count > 0)
		{
			lViewerGO.SetActive(true);
			lViewerGO.GetComponent<DptMediaViewer>().Init(lMediaList, RectTr.rect.size.x == 1000 * DepartementalMenuManager.ScreenScale);
		}
		else
		{
			lViewerGO.SetActive(false);
		}

		lTabContent.Find("Description").GetComponent<Text>().text = CurrentData.ContentNode[DptFicheServiceData.DescriptionCard.Value];
		Style.ApplyOnText("Fiche_Text", lTabContent.Find("Description").GetComponent<Text>());

		SetDescriptionTab_FirstInfos(lTabContent);
		SetDescriptionTab_SecondInfos(lTabContent);
	}

	/// <summary>
	/// Fills the first info row: phone and website in column one, opening hours in column two. A
	/// part is hidden when its field is empty; the website part only holds a title and the QR
	/// button. Then the row is tidied. Column one is hidden when both its parts are, the whole row
	/// is hidden when both columns are, and a column left alone is widened to 1920 units to fill
	/// the row.
	/// </summary>
	void SetDescriptionTab_FirstInfos(RectTransform TabContent)
	{

		//Phone
		GameObject phoneGO = TabContent.Find("FirstInfos/Column1/Phone").gameObject;
		if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.phone.Value]))
		{
			phoneGO.SetActive(true);
			TabContent.Find("FirstInfos/Column1/Phone/PhoneValue").GetComponent<Text>().text = CurrentData.ContentNode[DptFicheServiceData.phone.Value];
			Style.ApplyOnText("Fiche_Text2", TabContent.Find("FirstInfos/Column1/Phone/PhoneValue").GetComponent<Text>());
		}
		else
		{
			phoneGO.SetActive(false);
		}

		// WebSite
		GameObject webSiteGO = TabContent.Find("FirstInfos/Column1/Web").gameObject;
		Style.ApplyOnText("Fiche_Text2", TabContent.Find("FirstInfos/Column1/Web/Title").GetComponent<Text>());
		Style.ApplyOnText("Fiche_ClickableButton", TabContent.Find("FirstInfos/Column1/Web/WebButton/Text").GetComponent<Text>());
		if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.web.Value]))
		{
			webSiteGO.SetActive(true);
		}
		else
		{
			webSiteGO.SetActive(false);
		}

		// Opening
		GameObject openingGO = TabContent.Find("FirstInfos/Column2").gameObject;
		if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.opening.Value]))
		{
			openingGO.SetActive(true);
			TabContent.Find("FirstInfos/Column2/OpeningText").GetComponent<Text>().text = CurrentData.ContentNode[DptFicheServiceData.opening.Value];

			Style.ApplyOnText("Fiche_Text2", TabContent.Find("FirstInfos/Column2/IconOpening/Text").GetComponent<Text>());
			Style.ApplyOnText("Fiche_Text2", TabContent.Find("FirstInfos/Column2/OpeningText").GetComponent<Text>());
		}
		else
		{
			openingGO.SetActive(false);
		}

		GameObject column1 = TabContent.Find("FirstInfos/Column1").gameObject;
		column1.gameObject.SetActive(phoneGO.activeSelf || webSiteGO.activeSelf);
		if (!column1.activeSelf && !openingGO.activeSelf)
		{
			TabContent.Find("FirstInfos").gameObject.SetActive(false);
		}
		else if (column1.activeSelf && !openingGO.activeSelf)
		{
			(column1.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920);
		}
		else if (!column1.activeSelf && openingGO.activeSelf)
		{
			(openingGO.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920);
		}
	}

	/// <summary>
	/// Same pattern for prices and languages. Languages are joined with a bullet separator, so
	/// entries A, B and C give "A • B • C". When both columns are hidden the row is hidden, and a
	/// column left alone is widened to 1920 units.
	/// </summary>
	void SetDescriptionTab_SecondInfos(RectTransform TabContent)
	{
		// Prices
		GameObject pricesGO = TabContent.Find("SecondInfos/Column1").gameObject;
		if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.prices.Value]))
		{
			pricesGO.SetActive(true);
			TabContent.Find("SecondInfos/Column1/PricesText").GetComponent<Text>().text = CurrentData.ContentNode[DptFicheServiceData.prices.Value];

			Style.ApplyOnText("Fiche_Text2", TabContent.Find("SecondInfos/Column1/PricesText").GetComponent<Text>());
			Style.ApplyOnText("Fiche_Text2", TabContent.Find("SecondInfos/Column1/PricesIcon/Title").GetComponent<Text>());
		}
		else
		{
			pricesGO.SetActive(false);
		}

		// Langue
		GameObject langageGO = TabContent.Find("SecondInfos/Column2").gameObject;
		// Languages is read as an array; a missing or empty array hides the column.
		if (CurrentData.ContentNode[DptFicheServiceData.languages.Value] != null && CurrentData.ContentNode[DptFicheServiceData.languages.Value].Count > 0)
		{
			langageGO.SetActive(true);

			string word = "";
			for (int i = 0; i < CurrentData.ContentNode[DptFicheServiceData.languages.Value].Count; i++)
			{
				word += (i == 0 ? "" : " • ") + CurrentData.ContentNode[DptFicheServiceData.languages.Value][i];
			}

			TabContent.Find("SecondInfos/Column2/LanguageValue").GetComponent<Text>().text = word;
			Style.ApplyOnText("Fiche_Text2", TabContent.Find("SecondInfos/Column2/LanguageValue").GetComponent<Text>());
			Style.ApplyOnText("Fiche_Text2", TabContent.Find("SecondInfos/Column2/LanguageIcon/Title").GetComponent<Text>());
		}
		else
		{
			langageGO.SetActive(false);
		}

		if (!pricesGO.activeSelf && !langageGO.activeSelf)
		{
			TabContent.Find("SecondInfos").gameObject.SetActive(false);
		}
		else if (pricesGO.activeSelf && !langageGO.activeSelf)
		{
			(pricesGO.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920);
		}
		else if (!pricesGO.activeSelf && langageGO.activeSelf)
		{
			(langageGO.transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 1920);
		}
	}
	#endregion

	#region ServicesTab
	/// <summary>
	/// Builds the services tab from the service and equipment arrays. A non-empty array shows its
	/// heading and a grid of items; an empty or missing one hides both. The separator is hidden
	/// when exactly one section is shown and kept when both are. When neither is shown, the whole
	/// tab is hidden and servicesAvailable is cleared, so InitButtons and Resize leave its button
	/// out.
	/// </summary>
	void SetServicesTab()
	{
		ServicesTab = RectTr.Find("Tabs/ServicesTab").GetComponent<RectTransform>();

		JSONNode lServices = CurrentData.ContentNode[DptFicheServiceData.service.Value];
		GameObject lInfoItemPrefab = Resources.Load<GameObject>("InfoItem");
		// The style is applied once to the loaded prefab's text, so every item SetGrid creates
		// from it carries that style.
		Style.ApplyOnText("Fiche_ServicesItem", lInfoItemPrefab.GetComponentInChildren<Text>());

		// Services
		RectTransform lServicesPart = (RectTransform)ServicesTab.Find("Viewport/VerticalLayout/Services");
		GameObject lServiceTextGO = ServicesTab.Find("Viewport/VerticalLayout/ServicesText").gameObject;
		if (lServices != null && lServices.Count > 0)
		{
			lServiceTextGO.SetActive(true);
			lServicesPart.gameObject.SetActive(true);
			SetGrid(lServices, lInfoItemPrefab, lServicesPart);
		}
		else
		{
			lServiceTextGO.SetActive(false);
			lServicesPart.gameObject.SetActive(false);
		}

		// Equipment
		lServices = CurrentData.ContentNode[DptFicheServiceData.equipment.Value];
		RectTransform lEquipmentsPart = (RectTransform)ServicesTab.Find("Viewport/VerticalLayout/Equipments");
		GameObject lEquipmentTextGO = ServicesTab.Find("Viewport/VerticalLayout/EquipmentsText").gameObject;
		if (lServices != null && lServices.Count > 0)
		{
			lEquipmentTextGO.SetActive(true);
			lEquipmentsPart.gameObject.SetActive(true);
			SetGrid(lServices, lInfoItemPrefab, lEquipmentsPart);
		}
		else
		{
			lEquipmentTextGO.SetActive(false);
			lEquipmentsPart.gameObject.SetActive(false);
		}

		//separation
		if ((lEquipmentsPart.gameObject.activeSelf ^ lServicesPart.gameObject.activeSelf))
		{
			ServicesTab.Find("Viewport/VerticalLayout/SeparatorWrapper").gameObject.SetActive(false);
		}

		if (!lEquipmentsPart.gameObject.activeSelf && lServicesPart.gameObject.activeSelf == false)
		{
			this.servicesAvailable = false;
			ServicesTab.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Creates one InfoItem per entry under parent, at the positions GridUtils gives for
	/// servicesParams. Each item is sized to one cell, labelled with the entry's value and tinted
	/// with the main color. Then the parent's height is set to fit all rows.
	/// </summary>
	void SetGrid(JSONNode lNode, GameObject infoItem, RectTransform parent)
	{
		List<Vector2> positions = GridUtils.GetPositionForItems(lNode.Count, servicesParams);
		for (int i = 0; i < lNode.Count; i++)
		{
			RectTransform newInfo = (RectTransform)GameObject.Instantiate(infoItem).transform;
			newInfo.SetParent(parent);
			newInfo.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, servicesParams.cellSize.x);
			newInfo.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, servicesParams.cellSize.y);
			newInfo.anchoredPosition = positions[i];
			newInfo.GetComponentInChildren<Text>().text = lNode[i].Value;
			newInfo.GetComponentInChildren<Image>().color = currentStyle.GetColor(DptFicheServiceStyle.mainColor);
		}

		// Height is rows × cell height + (rows − 1) × spacing + padding.y + padding.z. Example at
		// ScreenScale 1 in full width: 9 entries in 4 columns give 3 rows, so 3 × 30 + 2 × 20 + 0
		// = 130.
		int rowCount = Mathf.CeilToInt((float)lNode.Count / (float)servicesParams.columnCount);
		float lHeight = rowCount * servicesParams.cellSize.y;
		lHeight += (rowCount - 1) * servicesParams.spacing.y;
		lHeight += servicesParams.padding.y + servicesParams.padding.z;
		parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lHeight);
	}
	#endregion


	#region GoToTab
	/// <summary>
	/// Builds the go-to tab. It needs both the isochrone module and the journey module. Without
	/// either, the tab is hidden, gotoAvailable is cleared and the method returns before the route
	/// fields are filled. Otherwise it fills the address, one time value for each travel mode and
	/// the distance value.
	/// </summary>
	void SetGoToTab()
	{
		GotoTab = RectTr.Find("Tabs/GotoTab").GetComponent<RectTransform>();

		IsochroneModule lIsochroneModule;
		JourneyModule lJourneyModule;
		if (!BaseApplication.GetModule<IsochroneModule>(out lIsochroneModule) || !BaseApplication.GetModule<JourneyModule>(out lJourneyModule))
		{
			GotoTab.gameObject.SetActive(false);
			this.gotoAvailable = false;
			return;
		}
		RectTransform lGotoTabContent = (RectTransform)GotoTab.Find("Viewport/GotoTabContent");
		Text lAdressTxt = lGotoTabContent.Find("Adresse/AddressText").GetComponent<Text>();
		Style.ApplyOnText("Fiche_Text2", lAdressTxt);
		Style.ApplyOnText("Fiche_Text2", lGotoTabContent.Find("Adresse/IconAddress/Title").GetComponent<Text>());
		// A full address needs the city, the postal code and the street line. With only the street
		// line, that line is shown alone; without it, the address block is hidden.
		if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.city.Value]) &&
			!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.postal.Value]) &&
			!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.address.Value]))
		{
			lAdressTxt.text = CurrentData.ContentNode[DptFicheServiceData.address.Value] + "\n" + CurrentData.ContentNode[DptFicheServiceData.postal.Value] + " " + CurrentData.ContentNode[DptFicheServiceData.city.Value];
		}
		else if (!String.IsNullOrEmpty(CurrentData.ContentNode[DptFicheServiceData.address.Value]))
		{
			lAdressTxt.text = CurrentData.ContentNode[DptFicheServiceData.address.Value];
		}
		else
		{
			lAdressTxt.transform.parent.gameObject.SetActive(false);
		}

		string text;
		// A route already computed for this place comes from the journey module, which also fills
		// the cached field through the out parameter, and its duration is shown. Otherwise the
		// label falls back to the isochrone module's smallest time zone for that mode.
		if (lJourneyModule.JourneyAlreadyCalculated(CurrentData, TransportProfile.FootWalking, out walkJourney))
		{
			text = Utils.SecondDurationToString(walkJourney.Duration);
		}
		else
		{
			text = lIsochroneModule.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.FootWalking);
		}
		lGotoTabContent.Find("Distances/Walk/Value").GetComponent<Text>().text = text;

		if (lJourneyModule.JourneyAlreadyCalculated(CurrentData, TransportProfile.CyclingRegular, out cycleJourney))
		{
			text = Utils.SecondDurationToString(cycleJourney.Duration);
		}
		else
		{
			text = lIsochroneModule.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.CyclingRegular);
		}
		lGotoTabContent.Find("Distances/Cycle/Value").GetComponent<Text>().text = text;

		if (lJourneyModule.JourneyAlreadyCalculated(CurrentData, TransportProfile.DrivingCar, out carJourney))
		{
			text = Utils.SecondDurationToString(carJourney.Duration);
		}
		else
		{
			text = lIsochroneModule.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Time, TransportProfile.DrivingCar);
		}
		lGotoTabContent.Find("Distances/Car/Value").GetComponent<Text>().text = text;

		// A single distance is shown, taken from the first cached route in the order car, cycle,
		// walk. With no route it falls back to the smallest distance zone of the car isochrone.
		// Replacing the comma gives a dot separator in cultures that use a comma.
		if (carJourney.gameObject != null)
		{
			text = (carJourney.Distance / 1000).ToString("0.0 km").Replace(',','.');
		}
		else if (cycleJourney.gameObject != null)
		{
			text = (cycleJourney.Distance / 1000).ToString("0.0 km").Replace(',', '.');
		}
		else if (walkJourney.gameObject != null)
		{
			text = (walkJourney.Distance / 1000).ToString("0.0 km").Replace(',', '.');
		}
		else
		{
			text = lIsochroneModule.GetStringOfSmallesZoneValue(CurrentData, IsochroneRangeType.Distance, TransportProfile.DrivingCar);
		}

		lGotoTabContent.Find("Distances/Distance/Value").GetComponent<Text>().text = text;
	}
	#endregion

	/// <summary>
	/// Opening coroutine. It switches the place's map object to mode 1 when there is one and waits
	/// a frame. Then it refreshes the first info row's content fitters, fades the card to full
	/// opacity over 0.6 seconds and refreshes the fitters again once the fade ends.
	/// </summary>
	public IEnumerator OnOpen()
	{
		if (CurrentData.MapObject != null)
		{
			CurrentData.MapObject.SetMode(1);
		}

		yield return null;
		RectTransform TabContent = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent");
		TabContent.Find("FirstInfos").GetComponent<ContentFitterRefresh>().RefreshContentFitters();

		UIAnimation lAnim;
		lAnim = new UIAnim_ChangeAlphaGroup(0.6f, RectTr, 1, false);
		yield return lAnim.DoAnimation();
		TabContent.Find("FirstInfos").GetComponent<ContentFitterRefresh>().RefreshContentFitters();
	}

	/// <summary>
	/// Closing coroutine. It puts the map object back to mode 0, then destroys the three route
	/// objects and the card itself. Any exception raised while destroying is swallowed, so the
	/// coroutine still ends normally.
	/// </summary>
	public IEnumerator OnClose()
	{
		if (CurrentData.MapObject != null)
		{
			CurrentData.MapObject.SetMode(0);
		}
		try{
			Destroy(walkJourney.gameObject);
			Destroy(carJourney.gameObject);
			Destroy(cycleJourney.gameObject);
			Destroy(gameObject);
		}catch{}
		yield break;
	}

	public void Select(DataNode pNode)
	{
	}

	public void Deselect(DataNode pNode)
	{
	}

	/// <summary>
	/// Applies the style colors and sprites to fixed images: the main color on borders and
	/// separators, the icon color on information icons and the go-to color on travel icons. The
	/// border paths must match the nested chain that InitButtons walks.
	/// </summary>
	void SetStyles()
	{
		Color mainColor = currentStyle.GetColor(DptFicheServiceStyle.mainColor);
		Color iconColor = currentStyle.GetColor(DptFicheServiceStyle.iconColor);
		Color gotoColor = currentStyle.GetColor(DptFicheGotoStyle.gotoColor);

		string lDescriptionTabContent = "Tabs/DescriptionTab/Viewport/DescriptionTabContent/";
		string lServicesTabContent = "Tabs/ServicesTab/Viewport/VerticalLayout/";
		string lGotoTabContent = "Tabs/GotoTab/Viewport/GotoTabContent/";

		// Common
		SetImageColorAndSprite("AdressLine/Image", iconColor, currentStyle.GetSprite(DptFicheServiceStyle.cityIcon));
		SetImageColorAndSprite(@"Separator", mainColor);
		SetImageColorAndSprite(@"Tabs/Buttons/Borders/Left", mainColor);
		SetImageColorAndSprite(@"Tabs/Buttons/Borders/Left/VerticalLeft", mainColor);
		SetImageColorAndSprite(@"Tabs/Buttons/Borders/Left/VerticalLeft/Top", mainColor);
		SetImageColorAndSprite(@"Tabs/Buttons/Borders/Left/VerticalLeft/Top/VerticalRight", mainColor);
		SetImageColorAndSprite(@"Tabs/Buttons/Borders/Left/VerticalLeft/Top/VerticalRight/Right", mainColor);

		// Goto
		SetImageColorAndSprite(lGotoTabContent + @"Distances/SeparatorLeft", mainColor);
		SetImageColorAndSprite(lGotoTabContent + @"Distances/SeparatorRight", mainColor);
		SetImageColorAndSprite(lGotoTabContent + @"Distances/Separator2", mainColor);
		SetImageColorAndSprite(lGotoTabContent + @"Distances/Separator3", mainColor);
		SetImageColorAndSprite(lGotoTabContent + @"Distances/Separator4", mainColor);

		SetImageColorAndSprite(lGotoTabContent + "Adresse/IconAddress", iconColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_addressIcon));
		SetImageColorAndSprite(lGotoTabContent + "Distances/Distance/Icon", gotoColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_distanceIcon));
		SetImageColorAndSprite(lGotoTabContent + "Distances/Walk/Icon", gotoColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_walkIcon));
		SetImageColorAndSprite(lGotoTabContent + "Distances/Cycle/Icon", gotoColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_cycleIcon));
		SetImageColorAndSprite(lGotoTabContent + "Distances/Car/Icon", gotoColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_carIcon));
		// The QR button icon is always white, and its background takes the main color.
		SetImageColorAndSprite(lGotoTabContent + "ViewButton/Icon", Color.white, currentStyle.GetSprite(DptFicheGotoStyle.goto_QRIcon));
		SetImageColorAndSprite(lGotoTabContent + "ViewButton/Image", mainColor, currentStyle.GetSprite(DptFicheGotoStyle.goto_QRbg));

		// Description
		SetImageColorAndSprite(lServicesTabContent + "SeparatorWrapper/Separator", mainColor);
		SetImageColorAndSprite(lDescriptionTabContent + "Separator1", mainColor);
		SetImageColorAndSprite(lDescriptionTabContent + "Separator2", mainColor);

		SetImageColorAndSprite(lDescriptionTabContent + "FirstInfos/Column1/Phone/Icon", iconColor, currentStyle.GetSprite(DptFicheServiceStyle.description_phone));
		SetImageColorAndSprite(lDescriptionTabContent + "FirstInfos/Column1/Web/Icon", iconColor, currentStyle.GetSprite(DptFicheServiceStyle.description_web));
		SetImageColorAndSprite(lDescriptionTabContent + "FirstInfos/Column2/IconOpening", iconColor, currentStyle.GetSprite(DptFicheServiceStyle.description_opening));
		SetImageColorAndSprite(lDescriptionTabContent + "SecondInfos/Column1/PricesIcon", iconColor, currentStyle.GetSprite(DptFicheServiceStyle.description_prices));
		SetImageColorAndSprite(lDescriptionTabContent + "SecondInfos/Column2/LanguageIcon", iconColor, currentStyle.GetSprite(DptFicheServiceStyle.description_language));
		SetImageColorAndSprite(lDescriptionTabContent + "FirstInfos/Column1/Web/WebButton", mainColor, currentStyle.GetSprite(DptFicheServiceStyle.description_webBg));
	}

	/// <summary>
	/// Writes the localized labels through LanguageManager and applies their text styles. The three
	/// tab button labels are uppercased.
	/// </summary>
	void SetLanguage()
	{
		DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos/Column1/Web/WebButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Website");

		RectTransform lGotoTabContent = (RectTransform)GotoTab.Find("Viewport/GotoTabContent");
		lGotoTabContent.Find("ViewButton/Image/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Itinerary");
		lGotoTabContent.Find("Distances/Distance/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Distance");
		lGotoTabContent.Find("Distances/Walk/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Duration");
		lGotoTabContent.Find("Distances/Cycle/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Duration");
		lGotoTabContent.Find("Distances/Car/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Duration");
		lGotoTabContent.Find("Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_GotoDesc");

		Style.ApplyOnText("Fiche_ClickableButton", lGotoTabContent.Find("ViewButton/Image/Text").GetComponent<Text>());
		Style.ApplyOnText("Fiche_Text", lGotoTabContent.Find("Distances/Distance/Text").GetComponent<Text>());
		Style.ApplyOnText("Fiche_Text", lGotoTabContent.Find("Distances/Walk/Text").GetComponent<Text>());
		Style.ApplyOnText("Fiche_Text", lGotoTabContent.Find("Distances/Cycle/Text").GetComponent<Text>());
		Style.ApplyOnText("Fiche_Text", lGotoTabContent.Find("Distances/Car/Text").GetComponent<Text>());
		Style.ApplyOnText("Fiche_Text", lGotoTabContent.Find("Text").GetComponent<Text>());
		Style.ApplyOnText("Fiche_GotoValue", lGotoTabContent.Find("Distances/Distance/Value").GetComponent<Text>());
		Style.ApplyOnText("Fiche_GotoValue", lGotoTabContent.Find("Distances/Walk/Value").GetComponent<Text>());
		Style.ApplyOnText("Fiche_GotoValue", lGotoTabContent.Find("Distances/Cycle/Value").GetComponent<Text>());
		Style.ApplyOnText("Fiche_GotoValue", lGotoTabContent.Find("Distances/Car/Value").GetComponent<Text>());

		RectTr.Find("Tabs/Buttons/DescriptionButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Description").ToUpper();
		RectTr.Find("Tabs/Buttons/ServicesButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_ServiceEquipment").ToUpper();
		RectTr.Find("Tabs/Buttons/GotoButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Goto").ToUpper();
		Style.ApplyOnText("Fiche_TabButtonSelected", RectTr.Find("Tabs/Buttons/DescriptionButton/Text").GetComponent<Text>());
		Style.ApplyOnText("Fiche_TabButtonSelected", RectTr.Find("Tabs/Buttons/ServicesButton/Text").GetComponent<Text>());
		Style.ApplyOnText("Fiche_TabButtonSelected", RectTr.Find("Tabs/Buttons/GotoButton/Text").GetComponent<Text>());

		ServicesTab.Find("Viewport/VerticalLayout/ServicesText").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Services");
		ServicesTab.Find("Viewport/VerticalLayout/EquipmentsText").GetComponent<Text>().text = LanguageManager.GetValue("Dpt_FicheService_Equipement");
		Style.ApplyOnText("Fiche_TabButtonSelected", ServicesTab.Find("Viewport/VerticalLayout/ServicesText").GetComponent<Text>());
		Style.ApplyOnText("Fiche_TabButtonSelected", ServicesTab.Find("Viewport/VerticalLayout/EquipmentsText").GetComponent<Text>());

		Transform lFirstInfoTransform = DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos");
		Text lFirstInfoTxt;

		lFirstInfoTxt = lFirstInfoTransform.Find("Column1/Phone/Title").GetComponent<Text>();
		lFirstInfoTxt.text = LanguageManager.GetValue("Fiche_Phone");
		Style.ApplyOnText("Fiche_Text2", lFirstInfoTxt);
		lFirstInfoTxt = lFirstInfoTransform.Find("Column1/Web/Title").GetComponent<Text>();
		lFirstInfoTxt.text = LanguageManager.GetValue("Fiche_Web");
		Style.ApplyOnText("Fiche_Text2", lFirstInfoTxt);
		lFirstInfoTxt = lFirstInfoTransform.Find("Column2/IconOpening/Text").GetComponent<Text>();
		lFirstInfoTxt.text = LanguageManager.GetValue("FicheService_Opening");
		Style.ApplyOnText("Fiche_Text2", lFirstInfoTxt);

	}

	/// <summary>
	/// Sets the color and, only when a sprite is given, the sprite; passing null keeps the sprite
	/// already on the image.
	/// </summary>
	void SetImageColorAndSprite(string path, Color pColor, Sprite pSprite = null)
	{
		Image lImg = RectTr.Find(path).GetComponent<Image>();
		lImg.color = pColor;
		if (pSprite != null)
		{
			lImg.sprite = pSprite;
		}
	}

	/// <summary>
	/// Switches to tab, whose button slot is index. It returns at once when a switch is already
	/// running or the tab is already current. Route objects are hidden when moving to a tab other
	/// than go-to, and when moving to go-to only the selected route is shown. The tabs fade to 1 or
	/// 0 while the outline moves under the chosen button, and the layouts are rebuilt before
	/// tabSwitching is cleared.
	/// </summary>
	IEnumerator NavigateToTab(RectTransform tab, int index, float time = float.MinValue)
	{
		if (tabSwitching || tab == currentTab)
		{
			yield break;
		}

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
				// A mode's route is shown only when its object is the selected journey's object,
				// so only the route last chosen with a travel button reappears.
				carJourney.gameObject?.SetActive(selectedJourney.gameObject == carJourney.gameObject);
				cycleJourney.gameObject?.SetActive(selectedJourney.gameObject == cycleJourney.gameObject);
				walkJourney.gameObject?.SetActive(selectedJourney.gameObject == walkJourney.gameObject);
			}
		}

		tabSwitching = true;
		currentTab = tab;

		UIAnim_Group lGroup = new UIAnim_Group(false, 0f);

		// float.MinValue marks that no time was given and means the default of 0.3 seconds;
		// InitButtons passes 0 for an immediate first switch.
		float lAnimDuration = time;
		if (lAnimDuration == float.MinValue)
		{
			lAnimDuration = 0.3f;
		}
		lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(lAnimDuration, DescriptionTab, DescriptionTab == tab ? 1 : 0, false));
		lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(lAnimDuration, ServicesTab, ServicesTab == tab ? 1 : 0, false));
		lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(lAnimDuration, GotoTab, GotoTab == tab ? 1 : 0, false));

		RectTransform lButtonsGroup = (RectTransform)RectTr.Find("Tabs/Buttons");
		// Each visible button gets an equal share of 960 × ScreenScale. Example at ScreenScale 1
		// with three buttons: 320 each.
		int lTabWidth = Mathf.RoundToInt(960 * DepartementalMenuManager.ScreenScale / tabCount);

		// Indexes are slots among all three buttons, so with only two visible the index is shifted
		// to the visible position. With services and go-to visible, 1 becomes 0 and 2 becomes 1.
		// With description and go-to visible, go-to's 2 becomes 1. Description with services needs
		// no change.
		if (tabCount == 2)
		{
			if (servicesButton.gameObject.activeSelf && gotoButton.gameObject.activeSelf)
			{
				index--;
			}
			else if (descriptionButton.gameObject.activeSelf && gotoButton.gameObject.activeSelf && index == 2)
			{
				index = 1;
			}
		}

		// The outline moves in three steps. The two vertical pieces shrink to zero height over a
		// third of the time. Then the top, left and right pieces jump to their new widths. Finally
		// the verticals grow back to 44 in full width, or stay at 0 in narrow width.
		UIAnim_Sequence lSequence = new UIAnim_Sequence(false);
		{
			UIAnim_Group lTempGroup = new UIAnim_Group(false);
			{
				lTempGroup.AddAnimation(new UIAnim_ChangeSize(lAnimDuration / 3, verticalLeftBorder, new Vector2(1, 0), InterpolationType.Lerp));
				lTempGroup.AddAnimation(new UIAnim_ChangeSize(lAnimDuration / 3, verticalRightBorder, new Vector2(1, 0), InterpolationType.Lerp));
			}
			lSequence.AddAnimation(lTempGroup);

			lTempGroup = new UIAnim_Group(false);
			lTempGroup.AddAnimation(new UIAnim_ChangeSize(0, topBorder, new Vector2(lTabWidth, 1), InterpolationType.Lerp));
			// Example at ScreenScale 1 with three buttons and index 1: the top piece is 320 wide,
			// the left piece 320, and the right piece is the button row width minus 640, so the
			// top piece sits over the second button.
			lTempGroup.AddAnimation(new UIAnim_ChangeSize(0, leftBorder, new Vector2(lTabWidth * index, 1), InterpolationType.Lerp));
			lTempGroup.AddAnimation(new UIAnim_ChangeSize(0, rightBorder, new Vector2(lButtonsGroup.rect.size.x - lTabWidth * (index + 1), 1), InterpolationType.Lerp));
			lSequence.AddAnimation(lTempGroup);

			lTempGroup = new UIAnim_Group(false);
			lTempGroup.AddAnimation(new UIAnim_ChangeSize(lAnimDuration / 3, verticalLeftBorder, new Vector2(1, fullSize ? 44 : 0), InterpolationType.Lerp));
			lTempGroup.AddAnimation(new UIAnim_ChangeSize(lAnimDuration / 3, verticalRightBorder, new Vector2(1, fullSize ? 44 : 0), InterpolationType.Lerp));
			lSequence.AddAnimation(lTempGroup);
		}
		lGroup.AddAnimation(lSequence);

		yield return lGroup.DoAnimation();
		
		// tabSwitching is cleared only after the layout rebuild, so clicks during the rebuild are
		// still ignored.
		yield return ForceRebuild();

		tabSwitching = false;
		
	}

	/// <summary>
	/// Animates the card to full or narrow width; fullSize is full exactly when targetSize.x equals
	/// 1000 × ScreenScale. Full width gives the card, title, tab area and tabs their wide sizes,
	/// fades in every available tab button and raises the outline verticals to 44. Narrow width
	/// uses the narrow sizes and flattens the verticals. The three per-tab builders add their
	/// parts, then everything runs as one group after one frame, followed by a layout rebuild.
	/// </summary>
	public IEnumerator Resize(Vector2 targetSize, float animDuration)
	{
		UIAnim_Group lGroup = new UIAnim_Group(false);

		GameObject lMediaViewer = DescriptionTab.Find("Viewport/DescriptionTabContent/MediaViewer").gameObject;
		// The media viewer's own resize coroutine joins the group only when the viewer is shown.
		if (lMediaViewer.activeSelf)
		{
			DptMediaViewer mediaViewer = lMediaViewer.GetComponent<DptMediaViewer>();
			lGroup.AddAnimation(new UIAnim_CallCoroutine(mediaViewer.Resize(targetSize, animDuration), false));
		}

		var screenScale = DepartementalMenuManager.ScreenScale;
		fullSize = targetSize.x == 1000 * DepartementalMenuManager.ScreenScale;

		if (fullSize)
		{
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr, new Vector2(1000, 840) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Title"), new Vector2(940, 48) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Tabs"), new Vector2(1000, 675) * screenScale, InterpolationType.Lerp, 0, true, true));


			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, DescriptionTab, new Vector2(980, 630) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, ServicesTab, new Vector2(980, 630) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, GotoTab, new Vector2(980, 630) * screenScale, InterpolationType.Lerp, 0, true, true));
			if (descriptionAvailable)
			{
				lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, descriptionButton.GetComponent<RectTransform>(), 1, false));
			}
			if (servicesAvailable)
			{
				lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, servicesButton.GetComponent<RectTransform>(), 1, false));
			}
			if (gotoAvailable)
			{
				lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, gotoButton.GetComponent<RectTransform>(), 1, false));
			}
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalLeftBorder, new Vector2(1, 44) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalRightBorder, new Vector2(1, 44) * screenScale, InterpolationType.Lerp, 0, true, true));
		}
		else
		{
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, RectTr, new Vector2(308, 840) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Title"), new Vector2(298, 48) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)RectTr.Find("Tabs"), new Vector2(308, 675) * screenScale, InterpolationType.Lerp, 0, true, true));


			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, DescriptionTab, new Vector2(300, 630) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, ServicesTab, new Vector2(300, 630) * screenScale , InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, GotoTab, new Vector2(300, 630) * screenScale , InterpolationType.Lerp, 0, true, true));
			// In narrow width, the buttons of the tabs that are not current fade to 0, so only the
			// current tab's button stays visible.
			if (descriptionAvailable && currentTab != DescriptionTab)
			{
				lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, descriptionButton.GetComponent<RectTransform>(), 0, false));
			}
			if (servicesAvailable && currentTab != ServicesTab)
			{
				lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, servicesButton.GetComponent<RectTransform>(), 0, false));
			}
			if (gotoAvailable && currentTab != GotoTab)
			{
				lGroup.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration / 2, gotoButton.GetComponent<RectTransform>(), 0, false));
			}
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalLeftBorder, new Vector2(1, 0) * screenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, verticalRightBorder, new Vector2(1, 0) * screenScale, InterpolationType.Lerp, 0, true, true));
		}

		// Order matters: GetAnimChangeSize_TabDescription updates fullSize and servicesParams, and
		// GetAnimChangeSize_TabServices then reads them for the grid positions and heights.
		lGroup.AddAnimation(GetAnimChangeSize_TabDescription(targetSize, animDuration));
		lGroup.AddAnimation(GetAnimChangeSize_TabGoto(targetSize, animDuration));
		lGroup.AddAnimation(GetAnimChangeSize_TabServices(targetSize, animDuration));

		yield return null;
		yield return lGroup.DoAnimation();
		yield return ForceRebuild();
	}

	/// <summary>
	/// Waits for a fixed update, forces an immediate layout rebuild of the description content, the
	/// services tab, the go-to tab and the whole card, then waits for another fixed update.
	/// </summary>
	IEnumerator ForceRebuild()
	{
		yield return new WaitForFixedUpdate();

		LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent"));
		LayoutRebuilder.ForceRebuildLayoutImmediate(ServicesTab);
		LayoutRebuilder.ForceRebuildLayoutImmediate(GotoTab);
		LayoutRebuilder.ForceRebuildLayoutImmediate(RectTr);

		yield return new WaitForFixedUpdate();
	}

	/// <summary>
	/// Builds the description tab's part of a resize. The description text becomes 960 or 280 wide.
	/// Both info rows become 960 or 300 wide, with heights from GetFirstInfoHeight and
	/// GetSecondInfoHeight, and the phone, website, opening, prices and languages parts move to new
	/// positions. It also sets fullSize and calls UpdateGridParams, so it must be built before the
	/// services animation.
	/// </summary>
	UIAnimation GetAnimChangeSize_TabDescription(Vector2 targetSize, float animDuration)
	{
		UIAnim_Group lGroup = new UIAnim_Group(false);

		RectTransform lTabContent = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent");
		float lScreenScale = DepartementalMenuManager.ScreenScale;

		RectTransform lDescRect = (RectTransform)lTabContent.Find("Description");
		fullSize = targetSize.x == 1000 * lScreenScale;
		UpdateGridParams();

		if (fullSize)
		{
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lDescRect, new Vector2(960, 0) * lScreenScale, InterpolationType.Lerp, 0, true, false));
		}
		else
		{
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lDescRect, new Vector2(280, 0) * lScreenScale, InterpolationType.Lerp, 0, true, false));
		}

		RectTransform lFirstInfo = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos");
		int lWidth = fullSize ? 960 : 300;
		lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lFirstInfo, new Vector2(lWidth * lScreenScale, GetFirstInfoHeight(fullSize)), InterpolationType.Lerp, 0, true, true));
		// phone
		lGroup.AddAnimation(GetPhoneAnimation(lFirstInfo, animDuration, lScreenScale));
		// web
		lGroup.AddAnimation(GetWebSiteAnimation(lFirstInfo, animDuration, lScreenScale));
		// opening
		lGroup.AddAnimation(GetOpeningAnimation(lFirstInfo, animDuration, lScreenScale));

		RectTransform lSecondInfo = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent/SecondInfos");
		lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lSecondInfo, new Vector2(lWidth * lScreenScale, GetSecondInfoHeight(fullSize)), InterpolationType.Lerp, 0, true, true));
		lGroup.AddAnimation(GetSecondInfosAnimation(lSecondInfo, animDuration, lScreenScale));

		return lGroup;
	}

	/// <summary>
	/// In full width the phone title and number share one line, with the number moved right to x
	/// 165. In narrow width the number drops below the title at the same x of 60. All positions are
	/// multiplied by screenScale.
	/// </summary>
	private UIAnimation GetPhoneAnimation(RectTransform firstInfo, float animDuration, float screenScale)
	{
		UIAnim_Group lGroup = new UIAnim_Group(false);

		RectTransform lPhoneTitle = (RectTransform)firstInfo.Find("Column1/Phone/Title");
		RectTransform lPhoneValue = (RectTransform)firstInfo.Find("Column1/Phone/PhoneValue");

		if (fullSize)
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lPhoneTitle, new Vector3(60, 0, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lPhoneValue, new Vector3(165, -13, 0) * screenScale, InterpolationType.Lerp, 0));
		}
		else
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lPhoneTitle, new Vector3(60, 15, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lPhoneValue, new Vector3(60, -25, 0) * screenScale, InterpolationType.Lerp, 0));
		}
		return lGroup;
	}

	/// <summary>
	/// Moves the website block to y −80 in full width or −115 in narrow width, and its button to x
	/// 205 or 130, all scaled.
	/// </summary>
	private UIAnimation GetWebSiteAnimation(RectTransform firstInfo, float animDuration, float screenScale)
	{
		UIAnim_Group lGroup = new UIAnim_Group(false);

		RectTransform lWebTitle = (RectTransform)firstInfo.Find("Column1/Web");
		RectTransform lWebButton = (RectTransform)firstInfo.Find("Column1/Web/WebButton");
		
		if (fullSize)
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lWebTitle, new Vector3(0, -80, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lWebButton, new Vector3(205, -20, 0) * screenScale, InterpolationType.Lerp, 0));
		}
		else
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lWebTitle, new Vector3(0, -115, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lWebButton, new Vector3(130, -20, 0) * screenScale, InterpolationType.Lerp, 0));
		}

		return lGroup;
	}

	/// <summary>
	/// Column two sits beside column one at x 480 in full width and moves below it at y −180 in
	/// narrow width. Its text becomes 480 or 280 wide, the same widths GetFirstInfoHeight measures
	/// with, so the two must change together.
	/// </summary>
	private UIAnimation GetOpeningAnimation(RectTransform firstInfo, float animDuration, float screenScale)
	{
		UIAnim_Group lGroup = new UIAnim_Group(false);

		RectTransform lTitle = (RectTransform)firstInfo.Find("Column2");
		RectTransform lText = (RectTransform)firstInfo.Find("Column2/OpeningText");

		if (fullSize)
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lTitle, new Vector3(480, 0, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lText, new Vector2(480, 0) * screenScale, InterpolationType.Lerp, 0, true, false));
		}
		else
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lTitle, new Vector3(0, -180, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lText, new Vector2(280, 0) * screenScale, InterpolationType.Lerp, 0, true, false));
		}
		return lGroup;
	}

	/// <summary>
	/// Prices and languages sit side by side in full width, with languages at x 480. In narrow
	/// width they stack, prices at y −120 under languages at 0. The text widths of 400/420 or
	/// 230/230 must match GetSecondInfoHeight, which measures the text at those widths.
	/// </summary>
	private UIAnimation GetSecondInfosAnimation(RectTransform secondInfo, float animDuration, float screenScale)
	{
		UIAnim_Group lGroup = new UIAnim_Group(false);
		RectTransform lFirstTitle = (RectTransform)secondInfo.Find("Column1");
		RectTransform lFirstText = (RectTransform)secondInfo.Find("Column1/PricesText");
		RectTransform lSecondTitle = (RectTransform)secondInfo.Find("Column2");
		RectTransform lSecondText = (RectTransform)secondInfo.Find("Column2/LanguageValue");

		if (fullSize)
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lFirstTitle, new Vector3(0, 0, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lFirstText, new Vector2(400, 0) * screenScale, InterpolationType.Lerp, 0, true, false));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lSecondTitle, new Vector3(480, 0, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lSecondText, new Vector2(420, 0) * screenScale, InterpolationType.Lerp, 0, true, false));
		}
		else
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lFirstTitle, new Vector3(0, -120, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lFirstText, new Vector2(230, 0) * screenScale, InterpolationType.Lerp, 0, true, false));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lSecondTitle, new Vector3(0, 0, 0) * screenScale, InterpolationType.Lerp, 0));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lSecondText, new Vector2(230, 0) * screenScale, InterpolationType.Lerp, 0, true, false));
		}
		return lGroup;
	}

	UIAnimation GetAnimChangeSize_TabGoto(Vector2 targetSize, float animDuration)
	{
		UIAnim_Group lGroup = new UIAnim_Group(false);
		float lScreenScale = DepartementalMenuManager.ScreenScale;


		RectTransform lGotoTabContent = (RectTransform)GotoTab.Find("Viewport/GotoTabContent");
		RectTransform lGotoText = (RectTransform)lGotoTabContent.Find("Text");
		RectTransform lGotoAdresseIcon = (RectTransform)lGotoTabContent.Find("Adresse/IconAddress");
		RectTransform lGotoAdresseText = (RectTransform)lGotoTabContent.Find("Adresse/AddressText");
		RectTransform lGotoDistances = (RectTransform)lGotoTabContent.Find("Distances");
		RectTransform lGotoDistancesSepLeft = (RectTransform)lGotoDistances.Find("SeparatorLeft");
		RectTransform lGotoDistancesSepRight = (RectTransform)lGotoDistances.Find("SeparatorRight");
		RectTransform lGotoDistancesSep2 = (RectTransform)lGotoDistances.Find("Separator2");
		RectTransform lGotoDistancesSep3 = (RectTransform)lGotoDistances.Find("Separator3");
		RectTransform lGotoDistancesSep4 = (RectTransform)lGotoDistances.Find("Separator4");
		RectTransform lGotoDistance = (RectTransform)lGotoDistances.Find("Distance");
		RectTransform lGotoWalk = (RectTransform)lGotoDistances.Find("Walk");
		RectTransform lGotoCycle = (RectTransform)lGotoDistances.Find("Cycle");
		RectTransform lGotoCar = (RectTransform)lGotoDistances.Find("Car");


		if (targetSize.x == 1000 * lScreenScale)
		{
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoText, new Vector2(960, 170) * lScreenScale, InterpolationType.Lerp, 0, true, false));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoAdresseIcon, new Vector2(334, -20) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoAdresseText, new Vector2(460, 0) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoAdresseText, new Vector2(460, 250) * lScreenScale, InterpolationType.Lerp, 0, true, true));

			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoDistances, new Vector2(960, 170) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration / 2, lGotoDistancesSepLeft, new Vector2(35, -85) * lScreenScale, InterpolationType.Lerp));
			// The left separator first shrinks to 1×1 and then grows to its final size, so the
			// switch between a vertical and a horizontal line passes through a single point.
			UIAnim_Sequence lSubSequence = new UIAnim_Sequence(false);
			lSubSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, lGotoDistancesSepLeft, new Vector2(1, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lSubSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, lGotoDistancesSepLeft, new Vector2(1, 172) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(lSubSequence);

			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSepRight, new Vector2(330, -85) * lScreenScale, InterpolationType.Lerp));
			lSubSequence = new UIAnim_Sequence(false);
			lSubSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, lGotoDistancesSepRight, new Vector2(1, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lSubSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, lGotoDistancesSepRight, new Vector2(1, 172) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(lSubSequence);

			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoDistancesSep2, new Vector2(0, 0) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSep2, new Vector2(0, 0) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoDistancesSep3, new Vector2(0, 0) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSep3, new Vector2(0, 0) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoDistancesSep4, new Vector2(0, 0) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSep4, new Vector2(0, 0) * lScreenScale, InterpolationType.Lerp));

			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistance, new Vector2(180, 0) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoWalk, new Vector2(480, 0) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoCycle, new Vector2(680, 0) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoCar, new Vector2(880, 0) * lScreenScale, InterpolationType.Lerp));
		}
		else
		{
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoText, new Vector2(260, 170) * lScreenScale, InterpolationType.Lerp, 0, true, false));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoAdresseIcon, new Vector2(360, -20) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoAdresseText, new Vector2(390, -30) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoAdresseText, new Vector2(231, 250) * lScreenScale, InterpolationType.Lerp, 0, true, true));

			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoDistances, new Vector2(300, 820) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSepLeft, new Vector2(150, 20) * lScreenScale, InterpolationType.Lerp));
			UIAnim_Sequence lSubSequence = new UIAnim_Sequence(false);
			lSubSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, lGotoDistancesSepLeft, new Vector2(1, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lSubSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, lGotoDistancesSepLeft, new Vector2(230, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(lSubSequence);

			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSepRight, new Vector2(150, -190) * lScreenScale, InterpolationType.Lerp));
			lSubSequence = new UIAnim_Sequence(false);
			lSubSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, lGotoDistancesSepRight, new Vector2(1, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lSubSequence.AddAnimation(new UIAnim_ChangeSize(animDuration / 2, lGotoDistancesSepRight, new Vector2(230, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(lSubSequence);

			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoDistancesSep2, new Vector2(230, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSep2, new Vector2(35, 430) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoDistancesSep3, new Vector2(230, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSep3, new Vector2(35, 220) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lGotoDistancesSep4, new Vector2(230, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistancesSep4, new Vector2(35, 0) * lScreenScale, InterpolationType.Lerp));

			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoDistance, new Vector2(150, 0) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoWalk, new Vector2(150, -210) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoCycle, new Vector2(150, -420) * lScreenScale, InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, lGotoCar, new Vector2(150, -630) * lScreenScale, InterpolationType.Lerp));
		}

		return lGroup;
	}

	/// <summary>
	/// Builds the services tab's part of a resize. The separator becomes 960 or 300 wide. The
	/// services and equipment containers each get a new height, and every item gets a new position
	/// and cell size, all from servicesParams as already updated by
	/// GetAnimChangeSize_TabDescription. Items are found as the containers' children, so only the
	/// objects SetGrid created should live there.
	/// </summary>
	UIAnimation GetAnimChangeSize_TabServices(Vector2 targetSize, float animDuration)
	{
		UIAnim_Group lGroup = new UIAnim_Group(false);
		float lScreenScale = DepartementalMenuManager.ScreenScale;

		RectTransform lSEparator = (RectTransform)ServicesTab.Find("Viewport/VerticalLayout/SeparatorWrapper");
		if (targetSize.x == 1000 * lScreenScale)
		{
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lSEparator, new Vector2(960, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
		}
		else
		{
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lSEparator, new Vector2(300, 1) * lScreenScale, InterpolationType.Lerp, 0, true, true));
		}

		//services
		RectTransform lServices = (RectTransform)ServicesTab.Find("Viewport/VerticalLayout/Services");
		// resize
		float lHeight = servicesParams.cellSize.y * Mathf.Ceil((float)lServices.childCount / (float)servicesParams.columnCount);
		lHeight += servicesParams.spacing.y * (Mathf.Ceil((float)lServices.childCount / (float)servicesParams.columnCount) - 1);
		lHeight = Mathf.Ceil(lHeight);
		// Height is rows × cell height + (rows − 1) × spacing, rounded up, with no padding.
		// Example in narrow width at ScreenScale 1: 5 items in one column give 5 × 30 + 4 × 20 =
		// 230.
		lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lServices, new Vector2(0, lHeight), InterpolationType.Lerp, 0, false, true));
		//items
		List<Vector2> lPositions = GridUtils.GetPositionForItems(lServices.childCount, servicesParams);
		for (int i = 0; i < lPositions.Count; i++)
		{
			// Each existing item moves to its new grid position and takes the current cell size; a
			// change in column count therefore reflows the items.
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)lServices.GetChild(i), lPositions[i], InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)lServices.GetChild(i), servicesParams.cellSize, InterpolationType.Lerp, 0, true, true));
		}

		//equipment
		RectTransform lTransform = (RectTransform)ServicesTab.Find("Viewport/VerticalLayout/Equipments");
		lPositions = GridUtils.GetPositionForItems(lTransform.childCount, servicesParams);
		// resize
		lHeight = servicesParams.cellSize.y * Mathf.Ceil((float)lTransform.childCount / (float)servicesParams.columnCount);
		lHeight += servicesParams.spacing.y * (Mathf.Ceil((float)lTransform.childCount / (float)servicesParams.columnCount) - 1);
		lHeight = Mathf.Ceil(lHeight);
		lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, lTransform, new Vector2(0, lHeight), InterpolationType.Lerp, 0, false, true));
		//items
		for (int i = 0; i < lPositions.Count; i++)
		{
			lGroup.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform)lTransform.GetChild(i), lPositions[i], InterpolationType.Lerp));
			lGroup.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform)lTransform.GetChild(i), servicesParams.cellSize, InterpolationType.Lerp, 0, true, true));
		}

		return lGroup;
	}

	/// <summary>
	/// Measures the height the text needs at the given width with the Text's own generation
	/// settings, using a fresh TextGenerator, rounded up to a whole number. Only the width of the
	/// measuring area is replaced; the rect's height is kept.
	/// </summary>
	int GetTextHeight(Text txt, float width)
	{
		TextGenerator lTextGen = new TextGenerator();
		Vector2 lTxtArea = txt.rectTransform.rect.size;
		lTxtArea.x = width;
		TextGenerationSettings lSettings = txt.GetGenerationSettings(lTxtArea);
		return Mathf.CeilToInt(lTextGen.GetPreferredHeight(txt.text, lSettings));
	}

	/// <summary>
	/// Height of the first info row. Full width puts the columns side by side, so the height is the
	/// larger of 110 and 50 plus the opening text height at 480. Narrow width stacks them: 110 +
	/// (50 + text height at 280) + 70, all scaled. Example at ScreenScale 1 with opening text 90
	/// high at 280: 110 + 140 + 70 = 320.
	/// </summary>
	float GetFirstInfoHeight(bool fullWidth)
	{
		float lScreenScale = DepartementalMenuManager.ScreenScale;
		RectTransform lFirstInfo = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent/FirstInfos");
		if (fullWidth)
		{
			float lFirst = 110 * lScreenScale;
			float lSecond = 50 * lScreenScale + GetTextHeight(lFirstInfo.Find("Column2/OpeningText").GetComponent<Text>(), 480 * lScreenScale);
			return Mathf.Max(lFirst, lSecond);
		}
		else
		{
			float lFirst = 110 * lScreenScale;
			float lSecond = 50 * lScreenScale + GetTextHeight(lFirstInfo.Find("Column2/OpeningText").GetComponent<Text>(), 280 * lScreenScale);
			float lThird = 70 * lScreenScale;
			return lFirst + lSecond + lThird;
		}
	}

	/// <summary>
	/// Same idea for the second row, with 120 plus its text height for each column. Full width
	/// takes the taller column; narrow width adds both columns plus 60. Example at ScreenScale 1 in
	/// narrow width, with prices 40 high and languages 20 high: 160 + 140 + 60 = 360.
	/// </summary>
	float GetSecondInfoHeight(bool fullWidth)
	{
		float lScreenScale = DepartementalMenuManager.ScreenScale;
		RectTransform lSecondInfo = (RectTransform)DescriptionTab.Find("Viewport/DescriptionTabContent/SecondInfos");
		if (fullWidth)
		{
			float lFirst = 120 * lScreenScale + GetTextHeight(lSecondInfo.Find("Column1/PricesText").GetComponent<Text>(), 400 * lScreenScale);
			float lSecond = 120 * lScreenScale + GetTextHeight(lSecondInfo.Find("Column2/LanguageValue").GetComponent<Text>(), 420 * lScreenScale);
			return Mathf.Max(lFirst, lSecond);
		}
		else
		{
			float lFirst = 120 * lScreenScale + GetTextHeight(lSecondInfo.Find("Column1/PricesText").GetComponent<Text>(), 230 * lScreenScale);
			float lSecond = 120 * lScreenScale + GetTextHeight(lSecondInfo.Find("Column2/LanguageValue").GetComponent<Text>(), 230 * lScreenScale);
			float lThird = 60 * lScreenScale;
			return lFirst + lSecond + lThird;
		}
	}
	#endregion
}
