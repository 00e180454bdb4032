/*
 * Fills a prefab block holding a title and one body text. SetInfos binds both Text children by
 * name, then sets and styles each one.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitleAndTextBloc : MonoBehaviour
{
    private const string cTitleAndTextBlocPrefab = "TitleAndTextBloc";

    private Text mTitle;
    private Text mTxt;

    public static TitleAndTextBloc Create()
    {
        return Utils.CreateObjectWithComponent<TitleAndTextBloc>(cTitleAndTextBlocPrefab);
    }

    private void FindAndLinkObjects()
    {
        mTitle = transform.Find("Title").GetComponent<Text>();
        mTxt = transform.Find("Text").GetComponent<Text>();
    }

    /// <summary>
    /// Looks up the children again on every call, so it works on a freshly created block.
    /// </summary>
    public void SetInfos(string pTitle, string pText, string titleStyle, string textStyle)
    {
        FindAndLinkObjects();

        mTitle.text = pTitle;
        mTxt.text = pText;
        Style.ApplyOnText(titleStyle, mTitle);
        Style.ApplyOnText(textStyle, mTxt);
    }
}
