/*
 * Fetches availability feeds and keeps, for each data node, the latest status per date key. Setup
 * collects every URL listed under the "dispos" key of the given nodes' module settings and starts
 * one polling coroutine per URL on the shared coroutine host. Each GetInfo run downloads one feed,
 * replaces the stored AvailableInfos of every node the feed names, then chains a successor an hour
 * later, so each URL keeps refreshing. GetAvailablity reads the shared dictionary, and
 * UpdateLanguage re-keys it after nodes are reloaded in another language.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;


public class AvailablityModule : MonoBehaviour, IModule 
{
    public class AvailableInfos
    {
        public DateTime createdTime;
        public Dictionary<string, AvailablityModule.Status> statusByDate;

        public AvailableInfos(DateTime time)
        {
            createdTime = time;
            statusByDate = new Dictionary<string, AvailablityModule.Status>();
        }
    }

    public enum Status
    {
        Open = 0,
        Close = 1,
        Unknown = 2,
    }

    /// <summary>
    /// One hour, used both between fetches of the same URL and before a retry when the feed lacks
    /// data.createdAt.
    /// </summary>
    private const int secondsBetweenUpdate = 3600;
    List <string> urls = new List<string>();

    /// <summary>
    /// Latest snapshot per node; a fetch replaces a node's entry wholesale, so when two URLs list
    /// the same node, whichever finished last wins.
    /// </summary>
    Dictionary<DataNode,AvailableInfos> allInfos = new Dictionary<DataNode, AvailableInfos>();
	public const string jsonKey = "dispos";

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode=null, string pLanguage = "fr")
    {
        Debug.Log("setup availablity");
        for(int i = 0; i < pNode.Count; i++)
        {
            if (pNode[i].Behaviour.ModulesNode != null && pNode[i].Behaviour.ModulesNode[jsonKey] != null)
                for (int j = 0; j < pNode[i].Behaviour.ModulesNode[jsonKey].Count; j++)
                { 
                    urls.Add((string) pNode[i].Behaviour.ModulesNode[jsonKey][j]);
                }
        }
        Debug.Log(urls.Count);
        for (int i = 0; i < urls.Count; i++)
        {
			// Start times are staggered by 10 ms per URL, e.g. index 249 waits 2.49 s, so the
			// requests don't all fire in the same frame.
			CoroutineObject.GetInstance().StartCoroutine(GetInfo(urls[i],i/100f));
        }
        yield break;
    }

    IEnumerator GetInfo(string refURL,float delaySeconds = 0)
    {
        yield return new WaitForSeconds(delaySeconds);
        var lWWW = UnityEngine.Networking.UnityWebRequest.Get(refURL);

        var waiter = lWWW.SendWebRequest();
        while (!waiter.isDone) { yield return null; }
        if (lWWW.result == UnityWebRequest.Result.Success)
        {
            JSONNode lRoot = JSON.Parse(lWWW.downloadHandler.text);
            lWWW.Dispose();
            try
            {
                // A payload without data.createdAt is not parsed further; a new coroutine retries
                // in an hour and this one ends, so only one poller per URL stays alive.
                if (lRoot["data"] == null || string.IsNullOrEmpty(lRoot["data"]["createdAt"]))
                {
                    CoroutineObject.GetInstance().StartCoroutine(GetInfo(refURL, secondsBetweenUpdate));
                    yield break;
                }
                DateTime createdTime = DateTime.Parse(lRoot["data"]["createdAt"]);
                Debug.Log(refURL + " createdTime : " + createdTime.ToString());
                JSONNode lNode = lRoot["data"]["dispos"];
                for(int i = 0; i < lNode.Count; i++)
                {
                    DataNode currDN = DataManager.GetInstance().GetNode(lNode[i].Key);
                    if(currDN != null)
                    { 
                        AvailableInfos currInfos = new AvailableInfos(createdTime);
                        for (int j = 0; j < lNode[i].Count; j++)
                        {
                            AvailablityModule.Status currStatus;
                            // Feed code 0 maps to Close and 1 to Open, anything else to Unknown;
                            // the enum's own numbers differ (Open is 0), so the mapping goes
                            // through this switch rather than a cast.
                            switch (lNode[i][j].AsInt)
                            {
                                case 0:
                                    currStatus = AvailablityModule.Status.Close;
                                    break;
                                case 1:
                                    currStatus = AvailablityModule.Status.Open;
                                    break;
                                default:
                                    currStatus = AvailablityModule.Status.Unknown;
                                    break;
                            }
                            // Add throws on a repeated date key within one node; the catch below
                            // then logs it, the rest of this payload is skipped, and nodes stored
                            // earlier in the loop keep their new data.
                            currInfos.statusByDate.Add(lNode[i][j].Key, currStatus);
                        }
                        if (!allInfos.ContainsKey(currDN))
                            allInfos.Add(currDN, currInfos);
                        allInfos[currDN] = currInfos;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e + " :  " + e.Message);
            }
        }
        else
        {
            Debug.LogError("Erreur lors du chargement du fichier de disponibilité " + refURL + " : " + lWWW.error);
            lWWW.Dispose();
        }
        // Success, parse error and download error all end up here: wait an hour, then chain a new
        // coroutine for the same URL.
        yield return new WaitForSeconds(secondsBetweenUpdate);
        CoroutineObject.GetInstance().StartCoroutine(GetInfo(refURL));
    }

    public AvailableInfos GetAvailablity(DataNode pNode)
    {
        if(allInfos.ContainsKey(pNode))
        {
            return allInfos[pNode];
        }
        return null;
    }

    public void UpdateLanguage()
    {
        // Les infos suivent les mêmes noeuds (même adresse) dans la nouvelle langue.
        foreach (DataNode lNode in new List<DataNode>(allInfos.Keys))
        {
            // Keys are copied first so that adding entries does not disturb the enumeration. Each
            // snapshot goes to the node now found at the same Url, or back to itself when none is
            // found; the old key stays in the dictionary.
            allInfos[DataManager.GetInstance().GetNode(lNode.Url) ?? lNode] = allInfos[lNode];
        }
    }

    public void UpdateModule()
    {
        
    }

    #region IModule implementation

    public void Activate()
    {
        gameObject.SetActive(true);
    }
    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    #endregion

    public bool SetMode(int pMode)
    {
        return true;
    }

    public bool FatherHaveAvailbity(DataNode currentData)
    {
        //si le noeud parent contient des dispo alors retourne vrai 
        string fatherUrl = currentData.Url.Substring(0,currentData.Url.LastIndexOf('/')); 
        DataNode parentNode = DataManager.GetInstance().GetNode(fatherUrl);
        if (parentNode != null && parentNode.Behaviour.ModulesNode  != null && parentNode.Behaviour.ModulesNode[jsonKey].Count>0)
            return true;
        return false;
    }
}
