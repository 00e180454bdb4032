using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Requêtes web des modules (services de mobilité).
/// </summary>
public static class WebRequestUtils
{
    /// <summary>
    /// Envoie pBody (JSON) avec la méthode pMethod, et la clé pAuthorization si elle est donnée, puis appelle
    /// pCallback(erreur, réponse).
    /// </summary>
    public static IEnumerator SendRequest(string pUrl, string pMethod, string pBody, Action<bool, string> pCallback, string pAuthorization = null)
    {
        using (UnityWebRequest lRequest = new UnityWebRequest(pUrl, pMethod))
        {
            if (!string.IsNullOrEmpty(pBody))
            {
                lRequest.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(pBody));
            }
            lRequest.downloadHandler = new DownloadHandlerBuffer();
            lRequest.SetRequestHeader("Content-Type", "application/json");
            if (!string.IsNullOrEmpty(pAuthorization))
            {
                lRequest.SetRequestHeader("Authorization", pAuthorization);
            }
            yield return lRequest.SendWebRequest();

            bool lError = lRequest.result != UnityWebRequest.Result.Success;
            if (lError)
            {
                Debug.LogWarning("Erreur de la requête " + pMethod + " " + pUrl.Split('?')[0] + " : " + lRequest.error);
            }
            pCallback?.Invoke(lError, lRequest.downloadHandler.text);
        }
    }
}
