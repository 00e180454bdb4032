/*
 * Drives a menu screen. Setup finds the scroll area, breadcrumb bar and navigation buttons under
 * fixed child paths, wires their clicks, applies sprites and colors from the "EvlalinMenu" style,
 * and sets the starting sizes. All navigation goes through NavigateTo, which runs one NavigatingTo
 * coroutine at a time. That coroutine closes the popup, opens a popup, or sets CurrentUrl and then
 * rebuilds the breadcrumbs before swapping the main menu. Menus and breadcrumbs are built from
 * DataNode templates through Utils.CreateObjectWithInterface. SetMaskToViewMap separately animates
 * the InverseMask and hands the uncovered screen rectangle to the touch manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EvlalinMenuManager : MenuManager
{
	/// <summary>
	/// Breadcrumb menus keyed by a single URL segment, not by the full path, so segments shared
	/// between the old and new URL keep their open breadcrumb.
	/// </summary>
	Dictionary<string, IMenu<InfosEnum, InfosEnum>> CurrentBreadcrumbs = new Dictionary<string, IMenu<InfosEnum, InfosEnum>>();
	/// <summary>
	/// CurrentMenu is the page shown in the scroll view; PopupMenu is opened over it without
	/// changing CurrentUrl or the breadcrumbs.
	/// </summary>
	private IMenu<InfosEnum, InfosEnum> CurrentMenu;
	private IMenu<InfosEnum, InfosEnum> PopupMenu;

	/// <summary>
	/// True while a NavigatingTo run is in progress; NavigateTo drops requests made during that
	/// time instead of queuing them.
	/// </summary>
	bool mNavigate = false;

	ScrollRect mScroll;
	RectTransform BreadcrumbParent;
	RectTransform BreadcrumbPart;

	InverseMask mInvMask;
	Coroutine mInvMaskChangeSizeCoroutine;

	public override void Setup()
	{
		mScroll = transform.Find("MainMenu/DynamicMenu").GetComponentInChildren<ScrollRect>();
		BreadcrumbParent = transform.Find("MainMenu/BreadcrumbPart/BreadcrumbMenu").GetComponent<RectTransform>();
		BreadcrumbPart = transform.Find("MainMenu/BreadcrumbPart").GetComponent<RectTransform>();

		BreadcrumbPart.Find("NavigationsButtons/Home").GetComponent<Button>()
							.onClick.AddListener(HomeClicked);
		BreadcrumbPart.Find("NavigationsButtons/Back").GetComponent<Button>()
							.onClick.AddListener(BackClicked);

		// Add Listener for Weather block
		transform.Find("WeatherZone").GetComponent<Button>()
							.onClick.AddListener(WeatherClicked);

		// Set Style 
		Style currStyle = Style.GetStyle("EvlalinMenu");

		// Set UI style
		transform.Find("Background").GetComponent<Image>()
			.sprite = currStyle.GetSprite(EvlalinMenuStyle.BackgroundImage);
		transform.Find("MainMenu/BottomMenu").GetComponent<Image>()
			.color = currStyle.GetColor(EvlalinMenuStyle.BottomColor);


		transform.Find("MainMenu/DynamicMenu/Scrollbar").GetComponent<Image>()
			.color = currStyle.GetColor(EvlalinMenuStyle.ScrollColorBackground);
		transform.Find("MainMenu/DynamicMenu/Scrollbar/Sliding Area/Handle").GetComponent<Image>()
			.color = currStyle.GetColor(EvlalinMenuStyle.ScrollColor);

		Image imgTimeDecoratorLeft = transform.Find("MainMenu/TopMenu/TimeZone/LeftDeco").GetComponent<Image>();
		imgTimeDecoratorLeft.sprite = currStyle.GetSprite(EvlalinMenuStyle.TimeDecoratorLeftImage);
		imgTimeDecoratorLeft.color = currStyle.GetColor(EvlalinMenuStyle.TimeDecoratorColor);
		Image imgTimeDecoratorRight = transform.Find("MainMenu/TopMenu/TimeZone/RightDeco").GetComponent<Image>();
		imgTimeDecoratorRight.sprite = currStyle.GetSprite(EvlalinMenuStyle.TimeDecoratorRightImage);
		imgTimeDecoratorRight.color = currStyle.GetColor(EvlalinMenuStyle.TimeDecoratorColor);

		BreadcrumbPart.Find("NavigationsButtons").GetComponent<Image>()
			.color = currStyle.GetColor(EvlalinMenuStyle.NavButtons_Border);
		BreadcrumbPart.Find("NavigationsButtons/Home").GetComponent<Image>()
			.color = currStyle.GetColor(EvlalinMenuStyle.NavButtons_Bg);
		BreadcrumbPart.Find("NavigationsButtons/Back").GetComponent<Image>()
			.color = currStyle.GetColor(EvlalinMenuStyle.NavButtons_Bg);

		BreadcrumbPart.Find("NavigationsButtons/Home/Icon").GetComponent<Image>().sprite =
			currStyle.GetSprite(EvlalinMenuStyle.HomeIcon);
		BreadcrumbPart.Find("NavigationsButtons/Home/Icon").GetComponent<Image>()
		.color = currStyle.GetColor(EvlalinMenuStyle.HomeIconColor);

		BreadcrumbPart.Find("NavigationsButtons/Back/Icon").GetComponent<Image>().sprite =
			currStyle.GetSprite(EvlalinMenuStyle.BackIcon);
		BreadcrumbPart.Find("NavigationsButtons/Back/Icon").GetComponent<Image>()
		.color = currStyle.GetColor(EvlalinMenuStyle.BackIconColor);

		BreadcrumbPart.Find("NavigationsButtons/Home").GetComponentInChildren<Text>()
			.color = currStyle.GetColor(EvlalinMenuStyle.HomeTextColor);
		BreadcrumbPart.Find("NavigationsButtons/Back").GetComponentInChildren<Text>()
			.color = currStyle.GetColor(EvlalinMenuStyle.BackTextColor);

		BreadcrumbParent.GetComponent<Image>().color = currStyle.GetColor(EvlalinMenuStyle.BreadcrumbBgColor);

		// Update language
		UpdateLanguage();

		// Set initial size and position
		BreadcrumbPart.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

		// 1470 and -350 are the same values ChangeBreadcrumbPartSize uses for the
		// hidden-breadcrumb state. When the bar grows to 180, the scroll area shrinks to 1470 -
		// 180 = 1290 and moves to -350 - 180 = -530.
		mScroll.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1470);

		mScroll.transform.parent.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1470);
		mScroll.transform.parent.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, -350, 0);

		mInvMask = GetComponent<InverseMask>();
		// Every side starts at 1, which is the start value the first SettingMaskToViewMap run
		// lerps from.
		mInvMask.offset = new Vector4(1, 1, 1, 1);
	}

	#region NAVIGATION
	void HomeClicked()
	{
		NavigateTo("/");
	}

	public void SetMaskToViewMap(Rect rectInPixels, bool canInteract, float switchDuration = .5f)
	{
		// The float rectangle is cast to int, which truncates each field toward zero.
		SetMaskToViewMap(new RectInt((int)rectInPixels.x, (int)rectInPixels.y, (int)rectInPixels.width, (int)rectInPixels.height), canInteract, switchDuration);
	}
	public void SetMaskToViewMap(RectInt rectInPixels, bool canInteract, float switchDuration = .5f)
	{
		// RectOffset takes (left, right, top, bottom). Pixel rects count y from the bottom, so top
		// is the gap above yMax and bottom is the gap below yMin.
		RectOffset offsetsInPixels = new RectOffset(rectInPixels.xMin, Screen.width - rectInPixels.xMax, Screen.height - rectInPixels.yMax, rectInPixels.yMin);
		Vector2 screenSize = new Vector2(Screen.width, Screen.height);
		// The offsets become screen fractions in the order (left, top, right, bottom). For
		// example, on a 1080x1920 screen, rect (0, 400, 1080, 1000) gives top 520 and bottom 400,
		// so the offset is (0, 0.271, 0, 0.208).
		Vector4 offset = new Vector4(offsetsInPixels.left / screenSize.x, offsetsInPixels.top / screenSize.y, offsetsInPixels.right / screenSize.x, offsetsInPixels.bottom / screenSize.y);

		SetMaskToViewMap(offset, canInteract, switchDuration);
	}

	public void SetMaskToViewMap(Vector4 offset, bool canInteract, float switchDuration = .5f)
	{
		// Stops a running lerp so that two coroutines never write mInvMask.offset at the same
		// time.
		if (mInvMaskChangeSizeCoroutine != null)
		{
			StopCoroutine(mInvMaskChangeSizeCoroutine);
		}

		// A zero duration is applied at once, which also avoids dividing by zero in
		// SettingMaskToViewMap.
		if (switchDuration != 0)
		{
			mInvMaskChangeSizeCoroutine = StartCoroutine(SettingMaskToViewMap(offset, switchDuration));
		}
		else
		{
			mInvMask.offset = offset;
		}

		if (canInteract)
		{
			// Converts the offset back to pixels: x = left*W, y = bottom*H, width =
			// (1-left-right)*W, height = (1-top-bottom)*H. The example above returns (0, 400,
			// 1080, 1000). This zone is set immediately, even while the mask is still animating.
			UIMaskZone = new Rect(offset.x * Screen.width, offset.w * Screen.height,
				(1 - offset.x - offset.z) * Screen.width, (1 - offset.y - offset.w) * Screen.height);
		}
		else
		{
			UIMaskZone = new Rect(0, 0, 0, 0);
		}

		BaseApplication.GetInstance().TouchMng.UIMaskZone = UIMaskZone;
	}

	/// <summary>
	/// Lerps from the current offset to the target over duration seconds of Time.time. lTime can
	/// pass 1 on the last frame; Vector4.Lerp clamps it, and the final assignment makes the result
	/// exact.
	/// </summary>
	public IEnumerator SettingMaskToViewMap(Vector4 targetOffset, float duration)
	{
		Vector4 startOffset = mInvMask.offset;
		float lStartTime = Time.time;
		float lTime = 0.0f;

		while (lTime <= 1.0f)
		{
			lTime = (Time.time - lStartTime) / duration;
			mInvMask.offset = Vector4.Lerp(startOffset, targetOffset, lTime);
			yield return null;
		}

		mInvMask.offset = targetOffset;
	}

	/// <summary>
	/// Waits for the popup's OnClose only while its RectTr still exists. In every case it clears
	/// PopupMenu afterwards.
	/// </summary>
	IEnumerator ClosePopup()
	{
		if (PopupMenu != null && PopupMenu.RectTr != null)
		{
			yield return StartCoroutine(PopupMenu.OnClose());
		}

		PopupMenu = null;
	}

	/// <summary>
	/// If a popup is open, Back only closes it. Otherwise it drops the last URL segment, so
	/// "home/a/b" becomes "home/a".
	/// </summary>
	void BackClicked()
	{
		if (PopupMenu != null && PopupMenu.RectTr != null)
		{
			NavigateTo("ClosePopup");
			return;
		}

		string url = CurrentUrl.Substring(0, CurrentUrl.LastIndexOf('/'));
		NavigateTo(url);
	}

	/// <summary>
	/// Opens the weather node's menu straight into the scroll view. That menu is not stored as
	/// CurrentMenu or PopupMenu and does not change CurrentUrl. Nothing happens if the node is
	/// missing.
	/// </summary>
	void WeatherClicked()
	{
		DataNode weatherMenu = DataManager.GetInstance().GetNode("weather");
		if(weatherMenu != null)
		{
			GameObject tmp;
			IMenu<InfosEnum, InfosEnum> lMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(weatherMenu.Behaviour.MainTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out tmp);
			if (lMenu != null)
			{
				lMenu.Init(weatherMenu, mScroll.transform, weatherMenu.Behaviour.MainStyle);
				StartCoroutine(lMenu.OnOpen());
			}
			else
			{
				Debug.LogError("No menu for : " + weatherMenu.Behaviour.MainTemplate);
			}
		}
	}

	public override void NavigateTo(string url)
	{
		if (mNavigate == false)
		{
			StartCoroutine(NavigatingTo(url));
		}
	}

	public IEnumerator NavigatingTo(string url)
	{
		// Do nothing if camera manager is in Goto mode or align mode
		if (BaseApplication.GetInstance().CameraMgr.Mode == CamMode.GoTo || BaseApplication.GetInstance().CameraMgr.Mode == CamMode.AlignWithTrack ||
			!BaseApplication.GetInstance().CameraMgr.alignmentCompleted)
		{
			// Returns before mNavigate is set, so the request is simply lost while the camera is
			// moving or aligning.
			yield break;
		}

		if (url == "/")
		{
			// Case if the user ask the root
			url = "home";
			// "/" is an alias for the "home" node; going home also unloads unused assets.
			Resources.UnloadUnusedAssets();
		}

		mNavigate = true;
		// Asking for the current URL does not reload the page; like "ClosePopup", it only closes
		// any open popup.
		if (url == this.CurrentUrl || url == "ClosePopup")
		{
			yield return ClosePopup();
			mNavigate = false;
			yield break;
		}

		DataNode pMenu = DataManager.GetInstance().GetNode(url);

		// A popup node opens over the current page and leaves CurrentUrl and the breadcrumbs
		// unchanged.
		if (pMenu != null && IsPopupMenu(pMenu))
		{
			yield return CreatePopup(pMenu);
			mNavigate = false;
			yield break;
		}

		// CurrentUrl must be set before UpdateBreadcrumb and UpdateMenus, since both read it. The
		// breadcrumbs finish before the menu is swapped.
		this.CurrentUrl = url;
		yield return UpdateBreadcrumb();
		yield return UpdateMenus();

		mNavigate = false;
	}

	IEnumerator CreatePopup(DataNode pNode)
	{
		GameObject tmp;
		// PopupMenu is assigned even when creation fails; the null is then logged and left in
		// place.
		PopupMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pNode.Behaviour.MainTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out tmp);
		if (PopupMenu != null)
		{
			PopupMenu.Init(pNode, mScroll.transform, pNode.Behaviour.MainStyle);
			yield return StartCoroutine(PopupMenu.OnOpen());
		}
		else
		{
			Debug.LogError("No menu for : " + pNode.Behaviour.MainTemplate);
		}
	}

	/// <summary>
	/// Records the visit if a StatisticModule is present, closes the popup and the current menu,
	/// then builds, installs and opens the menu for CurrentUrl. If the template cannot be created,
	/// the old menu is already closed and CurrentMenu stays null.
	/// </summary>
	IEnumerator UpdateMenus()
	{
		StatisticModule statMod;
		if (BaseApplication.GetModule<StatisticModule>(out statMod))
		{
			statMod.RegisterConsultation(this.CurrentUrl);
		}

		yield return ClosePopup();
		if (CurrentMenu != null)
		{
			yield return CurrentMenu.OnClose();
			CurrentMenu = null;
		}

		DataNode pMenu = DataManager.GetInstance().GetNode(this.CurrentUrl);
		if (pMenu != null)
		{
			GameObject tmp;
			IMenu<InfosEnum, InfosEnum>	lMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(pMenu.Behaviour.MainTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out tmp);
			if (lMenu == null)
			{
				Debug.LogError("No menu for : " + pMenu.Behaviour.MainTemplate);
				yield break;
			}

			lMenu.Init(pMenu, mScroll.transform, pMenu.Behaviour.MainStyle);
			// The new menu's RectTransform becomes the ScrollRect content before it opens.
			mScroll.content = lMenu.RectTr;
			yield return lMenu.OnOpen();

			// CurrentMenu is only assigned after OnOpen completes.
			CurrentMenu = lMenu;
		}
		else
		{
			Debug.LogError("No data for url : " + this.CurrentUrl);
		}
	}
	#endregion

	#region BREADCRUMB
	private IEnumerator UpdateBreadcrumb()
	{
		// Check if we are on the root
		if (!CurrentUrl.Contains('/') || CurrentUrl.LastIndexOf('/') == 0)
		{
			// Close all breadcrumb
			foreach (string key in CurrentBreadcrumbs.Keys)
			{
				// Closes run in parallel. CloseCountBreadcrumb increments closeBreadcrumb before
				// its first yield, so the wait loop below sees every pending close.
				StartCoroutine(CloseCountBreadcrumb(CurrentBreadcrumbs[key]));
			}
			CurrentBreadcrumbs.Clear();

			while (closeBreadcrumb > 0)
			{
				yield return null;
			}
		}
		else
		{
			// Get the list of breadcrumb we want to have displayed
			List<string> urlToDisplay = new List<string>(CurrentUrl.Split(new char[] { '/' }));
			List<string> breadcrumbToRemove = new List<string>();

			// Close the no longer needed breadcrumb
			foreach (string key in CurrentBreadcrumbs.Keys)
			{
				if (!urlToDisplay.Contains(key))
				{
					breadcrumbToRemove.Add(key);
				}
				else
				{
					urlToDisplay.Remove(key);
				}
			}

			// Removal happens after the foreach, because changing the dictionary while enumerating
			// its keys would throw.
			for (int i = 0; i < breadcrumbToRemove.Count; i++)
			{
				StartCoroutine(CloseCountBreadcrumb(CurrentBreadcrumbs[breadcrumbToRemove[i]]));
				CurrentBreadcrumbs.Remove(breadcrumbToRemove[i]);
			}
			while (closeBreadcrumb > 0)
			{
				yield return null;
			}

			// Open the needed breadcrumb
			for (int i = 0; i < urlToDisplay.Count; i++)
			{
				// Each segment is looked up as a node on its own, not by its full path. Segments
				// with no node or no breadcrumb template are skipped.
				DataNode breadcrumb = DataManager.GetInstance().GetNode(urlToDisplay[i]);
				if (breadcrumb != null)
				{
					IMenu<InfosEnum, InfosEnum> breadcrumbMenu = CreateBreadcrumb(breadcrumb, BreadcrumbParent);
					if (breadcrumbMenu != null)
					{
						CurrentBreadcrumbs.Add(urlToDisplay[i], breadcrumbMenu);
						// New breadcrumbs open one after another, each awaited before the next.
						yield return breadcrumbMenu.OnOpen();
					}
				}
			}
		}

		StopCoroutine(ChangeBreadcrumbPartSize());
		// The bar resize is not awaited, so UpdateMenus starts while it animates.
		StartCoroutine(ChangeBreadcrumbPartSize());
	}

	/// <summary>
	/// Number of breadcrumb closes still running, shared by every CloseCountBreadcrumb call.
	/// </summary>
	private int closeBreadcrumb = 0;
	private IEnumerator CloseCountBreadcrumb(IMenu<InfosEnum, InfosEnum> pMenu)
	{
		closeBreadcrumb++;
		yield return pMenu.OnClose();
		closeBreadcrumb--;
	}
	/// <summary>
	/// Tracks the bar's state so the resize animates only on a change between empty and non-empty
	/// breadcrumbs.
	/// </summary>
	bool BreadcrumbPartIsVisible = false;
	private IEnumerator ChangeBreadcrumbPartSize()
	{
		UIAnim_Group anims = new UIAnim_Group(false);
		float animeTime = .2f;

		if (CurrentBreadcrumbs.Count != 0)
		{
			if (!BreadcrumbPartIsVisible)
			{
				// Showing: the bar goes to 180 high, the scroll area and its parent to 1290, and
				// the parent moves to -530, all over 0.2 s.
				anims.AddAnimation(new UIAnim_ChangeSize(animeTime, BreadcrumbPart, new Vector2(BreadcrumbPart.rect.width, 180)));
				anims.AddAnimation(new UIAnim_ChangeSize(animeTime, mScroll.GetComponent<RectTransform>(), new Vector2(mScroll.GetComponent<RectTransform>().rect.width, 1290)));
				anims.AddAnimation(new UIAnim_ChangeSize(animeTime, mScroll.transform.parent.GetComponent<RectTransform>(), new Vector2(mScroll.transform.parent.GetComponent<RectTransform>().rect.width, 1290)));
				anims.AddAnimation(new UIAnim_GoToPosition(animeTime, mScroll.transform.parent.GetComponent<RectTransform>(), new Vector3(0, -530, 0)));

				BreadcrumbPartIsVisible = true;
			}
		}
		else if (BreadcrumbPartIsVisible)
		{
			anims.AddAnimation(new UIAnim_ChangeSize(animeTime, BreadcrumbPart, new Vector2(BreadcrumbPart.rect.width, 0)));
			anims.AddAnimation(new UIAnim_ChangeSize(animeTime, mScroll.GetComponent<RectTransform>(), new Vector2(mScroll.GetComponent<RectTransform>().rect.width, 1470)));
			anims.AddAnimation(new UIAnim_ChangeSize(animeTime, mScroll.transform.parent.GetComponent<RectTransform>(), new Vector2(mScroll.transform.parent.GetComponent<RectTransform>().rect.width, 1470)));
			anims.AddAnimation(new UIAnim_GoToPosition(animeTime, mScroll.transform.parent.GetComponent<RectTransform>(), new Vector3(0, -350, 0)));

			BreadcrumbPartIsVisible = false;
		}

		// The group may be empty, for example when the bar is already visible and breadcrumbs
		// remain.
		yield return anims.DoAnimation();
	}

	/// <summary>
	/// Uses the node's breadcrumb template and style rather than the main ones. It returns null
	/// without logging if no object is created.
	/// </summary>
	private IMenu<InfosEnum, InfosEnum> CreateBreadcrumb(DataNode lNode, Transform pParent)
	{
		GameObject tmp;
		IMenu<InfosEnum, InfosEnum> lMenu = (IMenu<InfosEnum, InfosEnum>)Utils.CreateObjectWithInterface(lNode.Behaviour.BreadcrumbTemplate, typeof(IMenu<InfosEnum, InfosEnum>), out tmp);

		if (lMenu == null)
		{
			return null;
		}

		lMenu.Init(lNode, pParent, lNode.Behaviour.BreadcrumbStyle);

		return lMenu;
	}
	#endregion

	/// <summary>
	/// Requires BreadcrumbPart, so it only works after Setup has assigned it. Labels are
	/// upper-cased.
	/// </summary>
	public override void UpdateLanguage()
	{
		BreadcrumbPart.Find("NavigationsButtons/Home").GetComponentInChildren<Text>().text =
			LanguageManager.GetValue("Main_Home").ToUpper();
		BreadcrumbPart.Find("NavigationsButtons/Back").GetComponentInChildren<Text>().text =
			LanguageManager.GetValue("Main_Back").ToUpper();
	}
}
