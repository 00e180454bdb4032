using SimpleJSON;
using UnityEngine;

/// <summary>
/// Un média d'une fiche, élément de content.medias ({ "url", "title", "credits" }), lu dans le dossier des médias
/// (MediaManager) : une vidéo d'après son fichier (.avi, .mp4, .m4v), sinon une image.
/// </summary>
public class MediaInfo
{
    public enum MediaType
    {
        Image,
        Video
    }

    public MediaType type;
    /// <summary>L'adresse du média dans le contenu.</summary>
    public string refURL;
    /// <summary>Son fichier dans le dossier des médias (l'adresse elle-même s'il n'y est pas).</summary>
    public string LocalUrl;
    public string title;
    public string credits;
    /// <summary>L'image ; null pour une vidéo ou une image absente ou illisible.</summary>
    public Texture2D Texture;

    public MediaInfo(JSONNode pMedia)
    {
        refURL = pMedia["url"].Value;
        title = pMedia["title"].Value;
        credits = pMedia["credits"].Value;
        LocalUrl = MediaManager.GetInstance().GetFile(refURL);
        type = MediaManager.GetInstance().IsVideo(refURL) ? MediaType.Video : MediaType.Image;
        if (type == MediaType.Image)
        {
            Texture = MediaManager.GetInstance().GetTexture(refURL);
        }
    }
}
