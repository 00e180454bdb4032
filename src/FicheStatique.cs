/*
 * Declares the style and data keys for a static card and the card itself, which stretches under
 * its parent at a fixed height of 920. OnOpen only sets the map object to mode 1, with no
 * animation. OnClose slides the card 500 units left over 0.2 s, sets mode 0 and destroys it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class FicheStatiqueStyle : InfosEnum
{
	public static FicheStatiqueStyle HighlightColor = new FicheStatiqueStyle("FcheStatique_highlight_color", InfosType.Color, "Couleur de surbrillance");

	public FicheStatiqueStyle(string name, InfosType type, string desc) : base(name, type, desc, InfosEnum.Template.Jalrobex) { }

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Style;
	}
	public override string GetRefClassName()
	{
		return "FicheStatique";
	}
	public override MenuType GetMenuType()
	{
		return MenuType.Main;
	}
}

public class FicheStatiqueData : InfosEnum
{
	public static FicheStatiqueData HTML = new FicheStatiqueData("html", InfosType.String, "texte html servant à générer le html");

	public FicheStatiqueData(string name, InfosType type, string desc) : base(name, type, desc, InfosEnum.Template.Jalrobex) { }

	public override EnumerationType GetEnumType()
	{
		return EnumerationType.Data;
	}
	public override string GetRefClassName()
	{
		return "FicheStatique";
	}
	public override MenuType GetMenuType()
	{
		return MenuType.Main;
	}
}

public class FicheStatique : MonoBehaviour, IMenu<FicheStatiqueStyle, FicheStatiqueData>
{
	public DataNode CurrentData { get; set; }
	public RectTransform RectTr { get; set; }
	public bool IsPopup => false;
	public bool IsSelected { get; set; }

	public void Init(DataNode pData, Transform pParent, Style pStyle)
	{
		// Calling again with the node already shown leaves the layout untouched.
		if (pData == CurrentData) return;

		CurrentData = pData;
		RectTr = GetComponent<RectTransform>();
		RectTr.SetParent(pParent);
		RectTr.offsetMin = Vector2.zero;
		RectTr.offsetMax = Vector2.zero;
		RectTr.localScale = Vector3.one;
		// Zero offsets stretch the card across its anchors, then its height is fixed at 920 along
		// the current anchors.
		RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 920);
	}

	public IEnumerator OnOpen()
	{
		if(CurrentData.MapObject != null)
		{
			CurrentData.MapObject.SetMode(1);
		}
		yield break;
	}

	public IEnumerator OnClose()
	{
		float lStartTime = Time.time;
		float lTime = 0;

		while (lTime < 1)
		{
			// Progress is elapsed time divided by 0.2 s, so after 0.1 s the offsets sit halfway at
			// (-250, 0).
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

		// Destroyed only after the map object is reset.
		if (this.gameObject != null) Destroy(gameObject);
		yield return null;
	}

	public void Select(DataNode pNode)
	{
		
	}

	public void Deselect(DataNode pNode)
	{
		
	}
}
