/*
 * A menu manager with no menus: navigation is logged, and URLs with the mobility prefix go to that
 * module when it exists.
 */
using UnityEngine;

public class EmptyMenuManager : MenuManager
{
    public override void NavigateTo(string url)
    {
        Debug.Log("Navigate to : " + url);
        MobilityModule lMobility;
        if (url.StartsWith(MobilityModule.URLStart) && BaseApplication.GetModule(out lMobility))
        {
            lMobility.UpdateMenu(url);
        }
    }

    public override void Setup()
    {
    }

    public override void UpdateLanguage()
    {
    }
}
