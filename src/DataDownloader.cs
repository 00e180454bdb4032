/*
 * Downloads the JSON data for each language and the style files into folders under
 * StreamingAssets, one file per URL, each file name starting with the current day. Setup awaits
 * each step in turn through CoroutineObject: French first, then the other configured languages,
 * then the styles. DownloadFiles clears the shared static noError flag at the start of a run and
 * ANDs each request's result into it. The calling method then reads noError to decide whether to
 * delete files from earlier days. On a demo machine whose folder already holds files, the download
 * is skipped and noError is set false, so the cached files survive the purge.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class DataDownloader
{
    /// <summary>
    /// When true, Setup returns at once and leaves every folder untouched.
    /// </summary>
    public static bool ignoreDownload = false;

    /// <summary>
    /// Shared by all download runs: DownloadFiles writes it, the demo branches force it false, and
    /// the purge loops read it, so it reflects only the most recent run.
    /// </summary>
    private static bool noError = true;

    private const string cDefaultLanguage = "fr";

    public static IEnumerator Setup()
    {
        if (ignoreDownload)
        {
            yield break;
        }

        List<string> languages = Config.Flux.GetLanguages();

        // Load first the French language
        yield return CoroutineObject.GetInstance().StartCoroutine(DownloadLanguage(cDefaultLanguage));

        // Then the rest
        languages.Remove(cDefaultLanguage);
        // List.Remove drops the first "fr" entry, so French is not fetched twice; if the list has
        // no "fr", French is still downloaded first.
        for (int i = 0; i < languages.Count; ++i)
        {
            yield return CoroutineObject.GetInstance().StartCoroutine(DownloadLanguage(languages[i]));
        }

        yield return CoroutineObject.GetInstance().StartCoroutine(DownloadStyles());
    }

    /// <summary>
    /// Target folder is "json-" plus the language code, e.g. "json-en" under StreamingAssets.
    /// </summary>
    private static IEnumerator DownloadLanguage(string language = cDefaultLanguage)
    {
        LoadingManager.SetInfo("Chargements des langues (" + language + ")");

        string jsonDirPath = Path.Combine(Application.streamingAssetsPath, "json-" + language);

        // CreateDirectory does nothing if the folder exists; it ensures the later
        // Directory.GetFiles calls have a folder to read.
        Directory.CreateDirectory(jsonDirPath);

        List<string> urls = Config.Flux.GetDataUrl(language);

        // With no URLs the method returns before the purge, so existing files are kept.
        if (urls.Count == 0)
        {
            yield break;
        }

        // Downloads unless this is a demo machine that already has files; a demo machine with an
        // empty folder still downloads.
        if (!Config.IsDemoMachine() || Directory.GetFiles(jsonDirPath).Length == 0)
        {
            yield return CoroutineObject.GetInstance().StartCoroutine(DownloadFiles(jsonDirPath, urls));
        }
        else
        {
            noError = false;
        }

        // Old files are collected first and deleted afterwards; deletion happens only when the
        // last run ended with noError still true.
        List<string> toDelete = new List<string>();
        string currentDate = System.DateTime.Now.ToString("yyyyMMdd");
        foreach (string file in Directory.GetFiles(jsonDirPath))
        {
            // A file written on an earlier day has a different yyyyMMdd prefix, so it is deleted,
            // while files written today are kept.
            if (!Path.GetFileName(file).StartsWith(currentDate) && noError)
            {
                toDelete.Add(file);
            }
        }

        for (int i = 0; i < toDelete.Count; ++i)
        {
            File.Delete(toDelete[i]);
        }



    }

    /// <summary>
    /// Requests run one at a time; LoadingManager.isDownloading stays true for the whole loop.
    /// </summary>
    private static IEnumerator DownloadFiles(string dirTarget, List<string> urls, string nameFile = "_data_")
    {
        LoadingManager.isDownloading = true;
        noError = true;

        // Seconds allowed per request when cached files already exist to fall back on.
        int lTimeout = 60;
        if (Directory.GetFiles(dirTarget).Length == 0)
        {
            lTimeout = int.MaxValue; // if there is no file in the target folder, it's not a Auto-update check. So we need to wait the results
        }

        for (int i = 0; i < urls.Count; ++i)
        {
            // Quotes are stripped and the production suffix is appended in the caller's list
            // itself, so the caller sees the edited URLs.
            urls[i] = urls[i].Replace("\"", string.Empty);
            if (UtilsProd.IsProduction())
            {
                urls[i] += "?ping=true";
            }

            UnityEngine.Debug.Log("urls : " + urls[i]);

            LoadingManager.SetInfo("Téléchargements des données (00%)");
            // Yields a frame so the status text is shown before the request starts.
            yield return null;

            UnityWebRequest lWWW = UnityWebRequest.Get(urls[i]);

            lWWW.timeout = lTimeout;

            UnityWebRequestAsyncOperation waiter = lWWW.SendWebRequest();
            // Polls once per frame; progress runs from 0 to 1 and "00%" formats it, e.g. 0.42
            // becomes "42%".
            while (!waiter.isDone)
            {
                LoadingManager.SetInfo("Téléchargements des données (" + waiter.progress.ToString("00%") + ")");
                yield return null;
            }

            // Once any request fails, noError stays false, so the later responses in this run are
            // not written either.
            noError &= lWWW.result == UnityWebRequest.Result.Success;
            string currentDate = System.DateTime.Now.ToString("yyyyMMdd");
            // The index comes from the URL's position, e.g. the third language URL gives
            // "<today>_data_2.json", and a second run on the same day overwrites it.
            string filename = currentDate + nameFile + i.ToString() + ".json";
            if (noError)
            {
                LoadingManager.SetInfo("Ecritures des fichiers");
                yield return null;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                File.WriteAllText(Path.Combine(dirTarget, filename), lWWW.downloadHandler.text);
                stopwatch.Stop();
                UnityEngine.Debug.Log("Ecritures des fichiers : " + stopwatch.ElapsedMilliseconds + "ms");
                yield return null;
            }
            else
            {
                UnityEngine.Debug.LogError("erreur lors du chargement du fichier de données " + urls[i] + " : " + lWWW.error);
            }
            lWWW.Dispose();
        }

        LoadingManager.isDownloading = false;
    }


    /// <summary>
    /// Follows the same steps as DownloadLanguage, but uses the project_styles folder, the URLs
    /// from Config.Styles and the "_styles_" file name part.
    /// </summary>
    private static IEnumerator DownloadStyles()
    {
        LoadingManager.SetInfo("Chargements des styles");
        string stylesDirPath = Path.Combine(Application.streamingAssetsPath, "project_styles");

        Directory.CreateDirectory(stylesDirPath);

        List<string> urls = Config.Styles();

        if (urls.Count == 0)
        {
            yield break;
        }

        // Yields a frame so the styles status text is shown.
        yield return null;

        if (!Config.IsDemoMachine() || Directory.GetFiles(stylesDirPath).Length == 0)
        {
            yield return CoroutineObject.GetInstance().StartCoroutine(DownloadFiles(stylesDirPath, urls, "_styles_"));
        }
        else
        {
            noError = false;
        }

        // Same purge rule as for languages: earlier-day files go only if noError is still true.
        List<string> toDelete = new List<string>();
        string currentDate = System.DateTime.Now.ToString("yyyyMMdd");
        foreach (string file in Directory.GetFiles(stylesDirPath))
        {
            if (!Path.GetFileName(file).StartsWith(currentDate) && noError)
            {
                toDelete.Add(file);
            }
        }

        for (int i = 0; i < toDelete.Count; ++i)
        {
            File.Delete(toDelete[i]);
        }
    }
}
