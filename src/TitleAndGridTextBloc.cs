/*
 * Builds a block with a title and a grid of bullet text lines, from the same prefab name that
 * TitleAndTextBloc uses. SetInfos binds the Title and Grid children, sets and styles the title,
 * then adds one line per string through CreateText.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TitleAndGridTextBloc : MonoBehaviour
{
    private const string cTitleAndTextBlocPrefab = "TitleAndTextBloc";

    private Text mTitle;
    private Transform mGrid;
    public static TitleAndGridTextBloc Create()
    {
        return Utils.CreateObjectWithComponent<TitleAndGridTextBloc>(cTitleAndTextBlocPrefab);
    }

    private void FindAndLinkObjects()
    {
        mTitle = transform.Find("Title").GetComponent<Text>();
        mGrid = transform.Find("Grid");
     
    }

    public void SetInfos(string pTitle, List<string> pTexts, string pTitleStyle, string pTxtStyle)
    {
        FindAndLinkObjects();

        mTitle.text = pTitle;
        Style.ApplyOnText(pTitleStyle, mTitle);
        for (int i = 0; i < pTexts.Count; i++)
        {
            CreateText(pTexts[i], pTxtStyle);
        }

    }
    /// <summary>
    /// Needs mGrid to be bound by SetInfos first. Each line gets a bullet, size 14, Roboto-Light
    /// and dark grey before the style is applied.
    /// </summary>
    public void CreateText(string pText, string pTxtStyle)
    {
        GameObject lObj = new GameObject("Text");
        lObj.transform.SetParent(mGrid);
        Text lText = lObj.AddComponent<Text>();
        lText.text = "● " + pText;
        lText.fontSize = 14;
        lText.font = Resources.Load<Font>("Fonts/Roboto-Light");
        lText.color = new Color(60f / 255f, 60f / 255f, 60f / 255f);
        Style.ApplyOnText(pTxtStyle, lText);
    }
}
