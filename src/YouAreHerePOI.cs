using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// "Vous êtes ici" : la position de la borne (Config.Other.TabCoord, Lambert-93) posée sur le terrain.
/// </summary>
public class YouAreHerePOI : MonoBehaviour, IModule
{
    public Vector3 WorldCoordinates
    {
        get
        {
            BaseApplication lApp = BaseApplication.GetInstance();
            return lApp.WorldMng.VerticalProjectPositionsOnTerrain(lApp.CoordSystem.GPSToWorld(Config.Other.TabCoord));
        }
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        Debug.Log("Vous êtes ici : " + WorldCoordinates);
        yield break;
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
        // La borne ne bouge pas.
    }

    public void UpdateLanguage()
    {
        // Une position ne dépend pas de la langue.
    }
}
