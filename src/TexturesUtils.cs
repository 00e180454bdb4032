using System.IO;
using UnityEngine;

/// <summary>
/// Textures lues depuis des fichiers images.
/// </summary>
public static class TexturesUtils
{
    /// <summary>
    /// Texture d'un fichier PNG ou JPEG. Un fichier absent ou illisible donne, comme Unity, la texture d'erreur 8x8.
    /// </summary>
    public static Texture2D TextureFromFile(string pPath, FilterMode pFilter, TextureWrapMode pWrap)
    {
        byte[] lData = new byte[0];
        if (!string.IsNullOrEmpty(pPath) && File.Exists(pPath))
        {
            lData = File.ReadAllBytes(pPath);
        }
        Texture2D lTexture = new Texture2D(2, 2);
        if (!lTexture.LoadImage(lData))
        {
            Debug.LogWarning("Image illisible : " + pPath);
        }
        lTexture.filterMode = pFilter;
        lTexture.wrapMode = pWrap;
        lTexture.name = Path.GetFileNameWithoutExtension(pPath ?? "");
        return lTexture;
    }
}
