/*
 * Keeps the startup loading status in static state: a message, logged only when it changes, and a
 * progress fraction held between 0 and 1.
 */
using UnityEngine;

/// <summary>
/// État du chargement affiché au démarrage.
/// </summary>
public static class LoadingManager
{
    public static bool isDownloading = false;

    public static string Info { get; private set; } = "";

    public static float SecondCompletion { get; private set; }

    public static void SetInfo(string pInfo)
    {
        if (Info != pInfo)
        {
            Debug.Log(pInfo);
        }
        Info = pInfo;
    }

    public static void SetSecondCompletion(float pCompletion)
    {
        // Out-of-range input is clamped, so 1.4 becomes 1 and -0.2 becomes 0.
        SecondCompletion = Mathf.Clamp01(pCompletion);
    }
}
