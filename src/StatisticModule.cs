using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Statistiques de consultation : chaque page ouverte ajoute une ligne "date;url" au fichier StreamingAssets/statistics.csv.
/// </summary>
public class StatisticModule : MonoBehaviour, IModule
{
    public const string cFileName = "statistics.csv";

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        Debug.Log("Statistiques : " + Path.Combine(Application.streamingAssetsPath, cFileName));
        yield break;
    }

    public void RegisterConsultation(string pUrl)
    {
        string lLine = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ";" + pUrl + Environment.NewLine;
        File.AppendAllText(Path.Combine(Application.streamingAssetsPath, cFileName), lLine);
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
        // Les consultations sont écrites quand elles arrivent.
    }

    public void UpdateLanguage()
    {
        // L'adresse consultée suffit, quelle que soit la langue.
    }
}
