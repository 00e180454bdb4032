using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Ouverture des pistes et des remontées : états lus dans les fichiers que nomment les noeuds (behaviour.modules.openclose,
/// liste d'adresses), chacun un objet { "id de l'objet": "open" | "close" | "soon" }.
/// </summary>
public class OpenCloseModule : MonoBehaviour, IModule
{
    public enum OpenState
    {
        OPEN,
        CLOSE,
        SOON
    }

    public const string jsonKey = "openclose";

    private readonly Dictionary<string, OpenState> mStates = new Dictionary<string, OpenState>();

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        // The HashSet makes a file named by several nodes download only once.
        HashSet<string> lUrls = new HashSet<string>();
        for (int i = 0; pNode != null && i < pNode.Count; i++)
        {
            JSONNode lFiles = pNode[i].Behaviour.ModulesNode[jsonKey];
            for (int j = 0; j < lFiles.Count; j++)
            {
                lUrls.Add(lFiles[j]);
            }
        }
        foreach (string lUrl in lUrls)
        {
            UnityWebRequest lRequest = UnityWebRequest.Get(lUrl);
            // Files are fetched one after another, not in parallel.
            yield return lRequest.SendWebRequest();
            if (lRequest.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Erreur lors du chargement du fichier d'ouverture " + lUrl + " : " + lRequest.error);
                lRequest.Dispose();
                // A failed download is logged and skipped; the remaining files still load.
                continue;
            }
            foreach (KeyValuePair<string, JSONNode> lEntry in JSON.Parse(lRequest.downloadHandler.text))
            {
                // Matching ignores case, so "open", "Open" and "OPEN" all give OPEN. Enum.TryParse
                // also accepts numbers, so "1" gives CLOSE. Any other value is ignored.
                if (Enum.TryParse(lEntry.Value.Value, true, out OpenState lState))
                {
                    // When several files give the same id, the file read last wins.
                    mStates[lEntry.Key] = lState;
                }
            }
            lRequest.Dispose();
        }
    }

    /// <summary>
    /// Vrai si l'objet pId a un état connu, rendu dans pState (sinon CLOSE).
    /// </summary>
    public bool GetInfoIfExists(string pId, out OpenState pState)
    {
        if (pId != null && mStates.TryGetValue(pId, out OpenState lState))
        {
            pState = lState;
            return true;
        }
        // An unknown id reads as CLOSE; the false return lets callers tell it from a real CLOSE.
        pState = OpenState.CLOSE;
        return false;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return false;
    }

    public void UpdateModule()
    {
        // Les états sont lus au démarrage.
    }

    public void UpdateLanguage()
    {
        // Les états ne dépendent pas de la langue.
    }
}
