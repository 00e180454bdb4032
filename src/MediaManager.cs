using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Debug = UnityEngine.Debug;

public class MediaManager
{
    private const string pritetroDefaultPath = "http://media.example/App/Projets/Default";
    private const string cIdKey = "id";
    private const string cUrlKey = "url";
    private Dictionary<string, string> mLocalUrlById;
    private static MediaManager mInstance;

    int downloadCount = 0;
    int downloadFinish = 0;
    private bool generateThumbnail = false;

    public static MediaManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new MediaManager();
        }
        return mInstance;
    }

    public string MediaFolder { get; private set; }

    List<string> urlsToResize = new List<string>();
    List<string> filesToDelete = new List<string>();

    private MediaManager()
    {
        var rootDirectory = "";

        if (!UtilsProd.IsProduction())
        {   // mode de developpement dans le dossier BaseApp
            rootDirectory = Directory.GetCurrentDirectory();
        }
        else
        {   // mode production dans le dossier Base
            rootDirectory = Directory.GetParent(Directory.GetCurrentDirectory()).FullName; 
        }

        MediaFolder = Path.Combine(rootDirectory, "Media");
        var cMediaFolderInfo = Directory.CreateDirectory(MediaFolder);
#if UNITY_ANDROID && !UNITY_EDITOR
        if (cMediaFolderInfo.Attributes != FileAttributes.Normal)
        {
            cMediaFolderInfo.Attributes = FileAttributes.Normal;
        }
#endif
    }

    public IEnumerator Setup()
    {
        mLocalUrlById = new Dictionary<string, string>();

        LoadingManager.SetInfo("Téléchargements des nouvelles données ...");

        generateThumbnail = Config.GetModuleActivation("Thumbnails");

        Stopwatch lTime = new Stopwatch();
        lTime.Start();
        yield return CoroutineObject.GetInstance().StartCoroutine(DownloadAllMedia());
        lTime.Stop();
        Debug.Log("Téléchargement des médias ! " + lTime.ElapsedMilliseconds + "ms");

        LoadLocalMedia();
    }

    public IEnumerator DownloadAllMedia()
    {
        Stopwatch cTestTime = new Stopwatch();
        cTestTime.Start();
        List<string> forceUrls = new List<string>();
        List<string> urls = GetLandmarksFiles();

        urlsToResize = new List<string>();

        Debug.Log(cTestTime.ElapsedMilliseconds + " : download all media");

        foreach (DataNode node in DataManager.GetInstance().GetAllNode())
        {
            if (node.ContentNode != null && node.ContentNode["images"] != null)
            {
                for (int i = 0; i < node.ContentNode["images"].Count; i++)
                {
                    urls.Add((string)node.ContentNode["images"][i]);
                    urlsToResize.Add((string)node.ContentNode["images"][i]);
                }
            }
            if (node.ContentNode != null && node.ContentNode["medias"] != null)
            {
                for (int i = 0; i < node.ContentNode["medias"].Count; i++)
                {
                    if (!string.IsNullOrEmpty(node.ContentNode["medias"][i][cUrlKey]))
                    {
                        if (node.ContentNode["medias"][i]["update"].AsBool)
                            forceUrls.Add((string)node.ContentNode["medias"][i][cUrlKey]);
                        urls.Add((string)node.ContentNode["medias"][i][cUrlKey]);
                        string cMedia = (string)node.ContentNode["medias"][i][cUrlKey];
                        if (cMedia.ToLower().Contains(".jpg") || cMedia.ToLower().Contains(".jpeg")
                            || cMedia.ToLower().Contains(".png") || cMedia.ToLower().Contains(".bmp"))
                        {
                            urlsToResize.Add((string)node.ContentNode["medias"][i][cUrlKey]);
                        }

                    }
                }
            }

            if (node.ContentNode != null && node.ContentNode["video"] != null)
            {
                urls.Add((string)node.ContentNode["video"]);
            }
            if (node.ContentNode != null && !string.IsNullOrEmpty(node.ContentNode["pdf"]))
            {
                urls.Add((string)node.ContentNode["pdf"]);
            }
        }

        Debug.Log(cTestTime.ElapsedMilliseconds + " : end download  all");
        List<Style> allsStyles = Style.GetAllStyles();
        for (int i = 0; i < allsStyles.Count; i++)
        {
            List<string> values = allsStyles[i].GetAllValues();
            for (int j = 0; j < values.Count; j++)
            {
                if (values[j].StartsWith("http"))
                {
                    urls.Add(values[j]);
                }
            }
        }

        urls.AddRange(Config.GetURLs());
        Debug.Log(cTestTime.ElapsedMilliseconds + " : end download  all 2");

        yield return CoroutineObject.GetInstance().StartCoroutine(Downloading(urls, forceUrls));
    }

    IEnumerator Downloading(List<string> urls,List<string>forceUrls)
    {
        filesToDelete = new List<string>();

        downloadFinish = 0;
        downloadCount = 0;
        var parallelDownloadLimit = 10;
        var thumbnailCount = 0;
        LoadingManager.isDownloading = true;
        Stopwatch st = new Stopwatch();
        st.Start();
        for (var i = 0; i < urls.Count; i++)
        {
            while (downloadCount >= parallelDownloadLimit)
            {
                LoadingManager.SetInfo("Téléchargement des fichiers : " + (((float)downloadFinish / (float)urls.Count).ToString("00 %")) + "\n(" + downloadFinish + "/" + urls.Count + " fichiers)");
                yield return null;
            }
            var filePath = Path.Combine(MediaFolder, Path.GetFileName(urls[i])).Replace("%","_");
            if (filePath.Contains('?'))
                filePath = filePath.Substring(0, filePath.IndexOf('?'));

            if (!File.Exists(filePath) || forceUrls.Contains(urls[i]))
            {
                if (urls[i].StartsWith("http") || urls[i].StartsWith("file"))
                {//Download progressive mode
                    CoroutineObject.GetInstance().StartCoroutine(DownloadFile(urls[i], filePath, urlsToResize.Contains(urls[i])));
                    downloadCount++;
                    continue;
                }
            }

            if (urlsToResize.Contains(urls[i]) && generateThumbnail)
            {
                if(GenerateThumbnails(filePath))
                    thumbnailCount++;
                if(thumbnailCount%20==0)
                    yield return null;
            }
            downloadFinish++;
        }
        while (downloadCount > 0)
        {
            LoadingManager.SetInfo("Téléchargement des fichiers : " + (((float)downloadFinish / (float)urls.Count).ToString("00 %")) + "\n(" + downloadFinish + "/" + urls.Count + " fichiers)");
            yield return null;
        }

        for (int i = 0; i < filesToDelete.Count; i++)
        {
            try
            {
                File.Delete(filesToDelete[i]);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Fail to delete file : " + filesToDelete[i] + " ===> " + e.Message);
            }
        }

        LoadingManager.isDownloading = false;
    }

    IEnumerator DownloadFile(string url, string lPath, bool resize = false)
    {
        UnityEngine.Networking.UnityWebRequest lrequest = new UnityWebRequest(url);
        try
        {
            lrequest.downloadHandler = new DownloadHandlerFile(lPath);
        }
        catch (System.ArgumentException e) // more than one file can be donwload at the same time...
        {
            if (!File.Exists(lPath)) // the file of the other download is its own to keep or delete
                filesToDelete.Add(lPath);

            UnityEngine.Debug.LogWarning("Issue when downloading : " + url + "\nError : " + e.Message);
            downloadCount--;
            downloadFinish++;
            UnityEngine.Debug.LogError("We have to manage case of url with parameters : " + lPath + " ||||||||||| " + e.Message);

            yield break; 
        }
        yield return lrequest.SendWebRequest();
        if (lrequest.result != UnityWebRequest.Result.Success)
        {
            filesToDelete.Add(lPath);
            UnityEngine.Debug.LogWarning("Issue when downloading : " + url + "\nError : " + lrequest.error);
        }
        else
        {
            try
            {
                if (resize)
                {
                    ConvertAndResizeImage(lPath, urlsToResize.Contains(url));
                    if (generateThumbnail)
                    {
                        GenerateThumbnails(lPath);
                    }
                }
            }
            catch (System.Exception e)
            {
                Debug.LogWarning("Error when generating thumbnail : " + e.GetType() + " : " + e.Message);
                filesToDelete.Add(lPath);
            }
        }
        lrequest.Dispose();
        downloadCount--;
        downloadFinish++;
    }

    private void ConvertAndResizeImage(string lPath, bool resize)
    {
        if (lPath.ToLower().EndsWith("jpg") || lPath.ToLower().EndsWith("jpeg")
            || lPath.ToLower().EndsWith("png") || lPath.ToLower().EndsWith("bmp"))
        {
            if (!lPath.ToLower().Contains("landmarknames"))
            {
                try
                {
                    TexturesUtils.ConvertImage(lPath, 2048, 2048, resize);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("Error when convert : " + e.GetType() + " : " + e.Message + "\nStackTrace : " + e.StackTrace);
                    filesToDelete.Add(lPath);
                }
            }
        }
    }

    private bool GenerateThumbnails(string pOriginalPath)
    {        
        string cThumbnailPath = ThumbnailPathFromOriginalPath(pOriginalPath);
        

        if (!File.Exists(cThumbnailPath))
        {
            int tw = 210;
            int th = 138;

            TexturesUtils.GenerateThumbnail(pOriginalPath, cThumbnailPath, tw, th);
            return true;
        }
        return false;
    }

    private void LoadLocalMedia()
    {
        var files = Directory.GetFiles(MediaFolder);
        foreach (var file in files)
        {
            var lId = Path.GetFileNameWithoutExtension(file);
            if (!mLocalUrlById.ContainsKey(lId))
            {
                mLocalUrlById.Add(lId, file);
            }
        }
    }

    private void LoadMedia(JSONNode pNode)
    {
        if (pNode[cIdKey] != null && pNode[cUrlKey] != null)
        {
            mLocalUrlById.Add(pNode[cIdKey], pNode[cUrlKey]);
        }
    }

    private List<string> GetLandmarksFiles()
    {
        List<string> lLandmarksPaths = new List<string>();
        string[] lSelectedDpts = Config.Modules.GetDptLandmarks();

        string lUrlFolder = "http://media.example/App/Projets/fullLandmark_v2/";
        for (int i = 0; i < lSelectedDpts.Length; i++)
        {
            lLandmarksPaths.Add(Path.Combine(lUrlFolder, lSelectedDpts[i] + "_landmarks_texture.png"));
            lLandmarksPaths.Add(Path.Combine(lUrlFolder, lSelectedDpts[i] + "_landmarks_infos.json"));
        }

        return lLandmarksPaths;
    }

    public Sprite GetSprite(string pId, FilterMode filter = FilterMode.Trilinear, TextureWrapMode wrap = TextureWrapMode.Clamp)
    {
        var lTexture = GetTexture(pId, filter, wrap);
        if (lTexture == null)
            return null;
        var lSprite = Sprite.Create(
            lTexture,
            new Rect(0, 0, lTexture.width, lTexture.height),
            new Vector2(0.5f, 0.5f)
        );
        lSprite.name = lTexture.name;

        return lSprite;
    }

    private Mesh Deserialize(string file)
    {
        using FileStream meshStream = new FileStream(file, FileMode.Open);
        using BinaryReader cMeshReader = new BinaryReader(meshStream);

        int vertCount = cMeshReader.ReadInt32();
        int trianglesCount = cMeshReader.ReadInt32();
        int normalsCount = cMeshReader.ReadInt32();
        int uvsCount = cMeshReader.ReadInt32();

        Vector3[] vertices = new Vector3[vertCount];
        int[] triangles = new int[trianglesCount];
        Vector3[] normals = new Vector3[normalsCount];
        Vector2[] uvs1 = new Vector2[uvsCount];

        Byte[] cVertbytesArray = cMeshReader.ReadBytes(vertices.Length * 3 * 4);
        float[] vertFloatArray = new float[vertices.Length * 3];
        Buffer.BlockCopy(cVertbytesArray, 0, vertFloatArray, 0, cVertbytesArray.Length);

        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = new Vector3(vertFloatArray[i * 3], vertFloatArray[i * 3 + 1], vertFloatArray[i * 3 + 2]);
        }

        Byte[] cTrianglesbytesArray = cMeshReader.ReadBytes(triangles.Length * 4);
        Buffer.BlockCopy(cTrianglesbytesArray, 0, triangles, 0, cTrianglesbytesArray.Length);

        Byte[] cNormalsbytesArray = cMeshReader.ReadBytes(normals.Length * 3 * 4);
        float[] arrayFloatNormals = new float[normals.Length * 3];
        Buffer.BlockCopy(cNormalsbytesArray, 0, arrayFloatNormals, 0, cNormalsbytesArray.Length);

        for (int i = 0; i < normals.Length; i++)
        {
            normals[i] = new Vector3(arrayFloatNormals[i * 3], arrayFloatNormals[i * 3 + 1], arrayFloatNormals[i * 3 + 2]);
        }

        Byte[] cUv1Array = cMeshReader.ReadBytes(uvs1.Length * 2 * 4);
        float[] uvsFloatArray = new float[uvs1.Length * 2];
        Buffer.BlockCopy(cUv1Array, 0, uvsFloatArray, 0, cUv1Array.Length);

        for (int i = 0; i < uvs1.Length; i++)
        {
            uvs1[i] = new Vector2(uvsFloatArray[i * 2], uvsFloatArray[i * 2 + 1]);
        }

        Mesh cMesh = new Mesh();
        cMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
        cMesh.vertices = vertices;
        cMesh.triangles = triangles;
        cMesh.normals = normals;
        cMesh.uv = uvs1;

        cMeshReader.Close();
        meshStream.Close();

        return cMesh;
    }

    public Mesh GetMesh(string pId)
    {
        if (mLocalUrlById.ContainsKey(pId))
        {
            var cFilePath = mLocalUrlById[pId];
            if (File.Exists(cFilePath))
            {
                return Deserialize(cFilePath);
            }
            else
            {
                Debug.Log("No file : " + cFilePath);
                return null;
            }
        }

        string cFileName = Path.GetFileNameWithoutExtension(pId);
        if (mLocalUrlById.ContainsKey(cFileName))
        {
            var cFilePath = mLocalUrlById[cFileName];
            cFilePath = cFilePath.Replace(".obj", "");
            if (File.Exists(cFilePath))
            {
                return Deserialize(cFilePath);
            }
            else
            {
                Debug.Log("No file : " + cFilePath);
                return null;
            }
        }
        Debug.LogWarning("No mesh for id : " + pId);
        return null;

    }

    static Texture2D failImage;
    private static Texture2D GetFailImage()
    {
        if (failImage == null)
        {
            failImage = new Texture2D(1, 1);
            byte[] color = new byte[0];
            failImage.LoadImage(color);
        }
        return failImage;
    }

    public static string ThumbnailPathFromOriginalPath(string pImgPath)
    {
        string cOriginalPath = pImgPath;
        try
        {
            var extension = pImgPath.Substring(pImgPath.LastIndexOf('.'));
            cOriginalPath = pImgPath.Replace(extension, "_thumbnail" + extension);
        }
        catch
        {

        }
        return cOriginalPath;
    }

    public static List<string> idAlreadyLog = new List<string>();
    public Texture2D GetTexture(string pId, FilterMode filter = FilterMode.Trilinear, TextureWrapMode wrap = TextureWrapMode.Clamp, bool getThumbnail = false)
    {
        //not the best way but ok for now
        if (string.IsNullOrEmpty(pId))
            return null;

        Texture2D texture;
        string path = "";

        if (pId.Contains('?'))
            pId = pId.Substring(0, pId.IndexOf('?'));

        pId = Path.GetFileNameWithoutExtension(pId).Replace("%","_");

        if (mLocalUrlById != null && mLocalUrlById.ContainsKey(pId))
            path = mLocalUrlById[pId];

        if (getThumbnail)
        {
            try
            {
                string cThumbnailPath = ThumbnailPathFromOriginalPath(path);
                if(File.Exists(cThumbnailPath)){
                    path = cThumbnailPath;
                }
                else
                {
                    Debug.LogWarning("No thumbnail for : " + path);
                }

               
            }
            catch(System.Exception e)
            {
                Debug.LogError("Error when create thumbnail : " + e.Message);
            }
        }
        texture = TexturesUtils.TextureFromFile(path, filter, wrap);

        if (texture != null)
            texture.name = "";

        if (texture != null && texture.width == 8 && texture.height == 8)
        {
            if (CompareTexture(texture, GetFailImage()))
            {
                texture = null;
            }
        }

        return texture;
    }

    private bool CompareTexture(Texture2D first, Texture2D second)
    {
        Color[] firstpixels = first.GetPixels();
        Color[] secondPixels = second.GetPixels();

        if (firstpixels.Length != secondPixels.Length)
            return false;

        for (int i = 0; i < firstpixels.Length; i++)
        {
            if (firstpixels[i] != secondPixels[i])
            {
                return false;
            }
        }

        return true;
    }

    public string GetTextureFilePath(string pId)
    {
        //not the best way but ok for now
        if (string.IsNullOrEmpty(pId))
            return null;

        string path = "";

        if (pId.Contains('?'))
            pId = pId.Substring(0, pId.IndexOf('?'));

        pId = Path.GetFileNameWithoutExtension(pId).Replace("%", "_");

        if (mLocalUrlById != null && mLocalUrlById.ContainsKey(pId))
            path = mLocalUrlById[pId];

        return path;
    }    

    public string GetThumbnailPath(string pId)
    {
        //not the best way but ok for now
        if (string.IsNullOrEmpty(pId))
            return null;

        string path = "";

        if (pId.Contains('?'))
            pId = pId.Substring(0, pId.IndexOf('?'));

        pId = Path.GetFileNameWithoutExtension(pId).Replace("%", "_");

        if (mLocalUrlById != null && mLocalUrlById.ContainsKey(pId))
            path = mLocalUrlById[pId];

        string cThumbnailPath = ThumbnailPathFromOriginalPath(path);
        if (File.Exists(cThumbnailPath))
        {
            path = cThumbnailPath;
        }

        return path;
    }

    public bool IsVideo(string URL)
    {
        if (URL.Contains('?'))
            URL = URL.Substring(0, URL.IndexOf('?'));
        string id = Path.GetFileNameWithoutExtension(URL);
        string path = "";
        if (mLocalUrlById != null && mLocalUrlById.ContainsKey(id))
            path = mLocalUrlById[id];
        return path.EndsWith(".avi") || path.EndsWith(".mp4") || path.EndsWith(".m4v");
    }

    public string GetVideo(string URL)
    {
        if (URL.Contains('?'))
            URL = URL.Substring(0, URL.IndexOf('?'));
        string id = Path.GetFileNameWithoutExtension(URL);
        string path = "";
        if (mLocalUrlById != null && mLocalUrlById.ContainsKey(id))
            path = mLocalUrlById[id];
        if (!File.Exists(path))
        {
            Debug.LogWarning("No video for : " + id);
            path = "";
        }
        return path;

    }

    public string GetFile(string pId)
    {
        string path = pId;
        string id = Path.GetFileNameWithoutExtension(pId);

        if (mLocalUrlById != null && mLocalUrlById.ContainsKey(id))
            path = mLocalUrlById[id];
        return path;
    }

    public string GetRawFile(string pId)
    {
        string lStringPath = pId;
        var lpFileName = Path.GetFileName(pId);
        var files = Directory.GetFiles(MediaFolder);
        foreach (var file in files)
        {
            if (file.EndsWith(lpFileName))
            {
                lStringPath = file;
            }
        }

        return lStringPath;
    }

    public Font GetFont(string pId)
    {
        if (string.IsNullOrEmpty(pId))
            return null;

        if (!mLocalUrlById.ContainsKey(pId))
        {
            pId = Path.GetFileNameWithoutExtension(pId);
            if (!mLocalUrlById.ContainsKey(pId))
            {
                Font cFont = Resources.Load<Font>("Fonts/" + pId);
                if (cFont != null)
                    return cFont;

                Debug.LogError("No gameobject for : " + pId);
                return null;
            }
        }

        var lBundle = AssetBundle.LoadFromFile(mLocalUrlById[pId]);

        if (lBundle == null)
        {
            Debug.LogError("Failed to load AssetBundle !");
            return null;
        }

        var lAsset = lBundle.LoadAllAssets<Font>();
        var lFont = lAsset[0];

        lBundle.Unload(false);

        return lFont;
    }

    public GameObject GetGameObjectFromAssetBundle(string pId, string pName)
    {
        if (string.IsNullOrEmpty(pId))
            return null;

        if (!mLocalUrlById.ContainsKey(pId))
        {
            pId = Path.GetFileNameWithoutExtension(pId);
            if (!mLocalUrlById.ContainsKey(pId))
            {
                Debug.LogError("No gameobject for : " + pId);
                return null;
            }
        }

        var lBundle = AssetBundle.LoadFromFile(mLocalUrlById[pId]);

        if (lBundle == null)
        {
            Debug.LogError("Failed to load AssetBundle !");
            return null;
        }

        var lAsset = lBundle.LoadAsset<GameObject>(pName);
        if (lAsset == null)
        {
            lBundle.Unload(false);
            return null;
        }
        GameObject output = GameObject.Instantiate(lAsset);
        output.name = pName;
        lBundle.Unload(false);

        return output;
    }
}
