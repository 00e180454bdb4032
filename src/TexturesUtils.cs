using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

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
        // An empty array rather than skipping LoadImage, so a missing file or null path fails the
        // same way as an unreadable one: same warning, same error texture.
        byte[] lData = new byte[0];
        if (!string.IsNullOrEmpty(pPath) && File.Exists(pPath))
        {
            lData = File.ReadAllBytes(pPath);
        }
        // The 2x2 size is only a placeholder; LoadImage resizes the texture to the image it
        // decodes.
        Texture2D lTexture = new Texture2D(2, 2);
        if (!lTexture.LoadImage(lData))
        {
            Debug.LogWarning("Image illisible : " + pPath);
        }
        lTexture.filterMode = pFilter;
        lTexture.wrapMode = pWrap;
        // A null path gives an empty texture name.
        lTexture.name = Path.GetFileNameWithoutExtension(pPath ?? "");
        return lTexture;
    }

    /// <summary>
    /// Sprite de l'image du fichier pPath (la texture d'erreur si elle est absente ou illisible).
    /// </summary>
    public static Sprite SpriteFromFile(string pPath)
    {
        Texture2D lTexture = TextureFromFile(pPath, FilterMode.Trilinear, TextureWrapMode.Clamp);
        // The sprite covers the whole texture with its pivot at the centre.
        return Sprite.Create(lTexture, new Rect(0, 0, lTexture.width, lTexture.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Pose sur pImage le sprite de l'image du fichier pPath, une image de jeu plus tard (les images d'une liste se
    /// chargent ainsi l'une après l'autre), puis appelle pOnLoaded.
    /// </summary>
    public static IEnumerator SpriteFromFile_Coroutine(string pPath, Image pImage, Action pOnLoaded = null)
    {
        // The first yield delays the load by one frame. The file read and decode that follow are
        // synchronous and still block the frame they run in.
        yield return null;
        Sprite lSprite = SpriteFromFile(pPath);
        // The image may have been destroyed during the wait; the sprite is still created and
        // pOnLoaded is still called.
        if (pImage != null)
        {
            pImage.sprite = lSprite;
        }
        if (pOnLoaded != null)
        {
            pOnLoaded();
        }
    }

    /// <summary>
    /// Pose sur pImage la texture du fichier pPath, une image de jeu plus tard, comme SpriteFromFile_Coroutine.
    /// </summary>
    public static IEnumerator TextureFromFile_Coroutine(string pPath, RawImage pImage)
    {
        yield return null;
        Texture2D lTexture = TextureFromFile(pPath, FilterMode.Trilinear, TextureWrapMode.Clamp);
        if (pImage != null)
        {
            pImage.texture = lTexture;
        }
    }

    /// <summary>
    /// Réécrit sur place une image téléchargée : réduite (proportions gardées) à au plus pMaxWidth x pMaxHeight si pResize,
    /// et réencodée en PNG si ce n'est ni un PNG ni un JPEG (BMP), pour que LoadImage la lise. Une image illisible lève
    /// une exception.
    /// </summary>
    public static void ConvertImage(string pPath, int pMaxWidth, int pMaxHeight, bool pResize)
    {
        Texture2D lTexture = new Texture2D(2, 2);
        // Unlike TextureFromFile, a missing file throws here from ReadAllBytes, before any texture
        // check.
        if (!lTexture.LoadImage(File.ReadAllBytes(pPath)))
        {
            UnityEngine.Object.Destroy(lTexture);
            throw new InvalidDataException("Image illisible : " + pPath);
        }
        string lExtension = Path.GetExtension(pPath).ToLowerInvariant();
        // The file keeps its name. A .bmp file that is not resized gets PNG bytes under its .bmp
        // name, since Encode picks PNG for every extension but .jpg and .jpeg.
        bool lChanged = lExtension != ".png" && lExtension != ".jpg" && lExtension != ".jpeg";
        // A PNG or JPEG that already fits, or any PNG or JPEG when pResize is false, is left byte
        // for byte as it was.
        if (pResize && (lTexture.width > pMaxWidth || lTexture.height > pMaxHeight))
        {
            Texture2D lScaled = ScaleToFit(lTexture, pMaxWidth, pMaxHeight);
            UnityEngine.Object.Destroy(lTexture);
            lTexture = lScaled;
            lChanged = true;
        }
        if (lChanged)
        {
            File.WriteAllBytes(pPath, Encode(lTexture, pPath));
        }
        UnityEngine.Object.Destroy(lTexture);
    }

    /// <summary>
    /// Écrit dans pTarget la miniature de l'image pSource, réduite (proportions gardées) à au plus pWidth x pHeight.
    /// Une image absente ou illisible n'a pas de miniature.
    /// </summary>
    public static void GenerateThumbnail(string pSource, string pTarget, int pWidth, int pHeight)
    {
        Texture2D lTexture = new Texture2D(2, 2);
        // Checking File.Exists first turns a missing source into a warning instead of an
        // exception; pTarget is then neither written nor removed.
        if (!File.Exists(pSource) || !lTexture.LoadImage(File.ReadAllBytes(pSource)))
        {
            Debug.LogWarning("Pas de miniature pour l'image illisible : " + pSource);
            UnityEngine.Object.Destroy(lTexture);
            return;
        }
        // ScaleToFit never enlarges, so an image smaller than pWidth x pHeight is written at its
        // own size, re-encoded.
        Texture2D lThumbnail = ScaleToFit(lTexture, pWidth, pHeight);
        // The format follows the extension of pTarget, not of pSource.
        File.WriteAllBytes(pTarget, Encode(lThumbnail, pTarget));
        UnityEngine.Object.Destroy(lTexture);
        UnityEngine.Object.Destroy(lThumbnail);
    }

    private static byte[] Encode(Texture2D pTexture, string pPath)
    {
        string lExtension = Path.GetExtension(pPath).ToLowerInvariant();
        // No extension, or any extension other than .jpg and .jpeg, gives PNG. EncodeToJPG without
        // a quality argument uses Unity's default of 75.
        return lExtension == ".jpg" || lExtension == ".jpeg" ? pTexture.EncodeToJPG() : pTexture.EncodeToPNG();
    }

    /// <summary>
    /// La texture réduite (interpolation bilinéaire) pour tenir dans pMaxWidth x pMaxHeight ; jamais agrandie.
    /// </summary>
    private static Texture2D ScaleToFit(Texture2D pSource, int pMaxWidth, int pMaxHeight)
    {
        // The scale is capped at 1 so the result is never enlarged. Example: 4000x3000 into
        // 1024x1024 gives min(0.256, 0.341) = 0.256, so 1024x768.
        float lScale = Mathf.Min(1f, Mathf.Min((float)pMaxWidth / pSource.width, (float)pMaxHeight / pSource.height));
        // Max(1, ...) keeps at least one pixel, even when a maximum is zero or the image is very
        // thin.
        int lWidth = System.Math.Max(1, Mathf.RoundToInt(pSource.width * lScale));
        int lHeight = System.Math.Max(1, Mathf.RoundToInt(pSource.height * lScale));
        // Source and result both index pixels as row * width + column, in the same row order, so
        // orientation is kept.
        Color32[] lSource = pSource.GetPixels32();
        Color32[] lPixels = new Color32[lWidth * lHeight];
        for (int lRow = 0; lRow < lHeight; lRow++)
        {
            // The centre of each result row is mapped back to source pixel coordinates and clamped
            // at the edges. Example: 4 rows halved to 2, row 0 maps to 0.5, halfway between source
            // rows 0 and 1.
            float lY = Mathf.Clamp((lRow + 0.5f) * pSource.height / lHeight - 0.5f, 0f, pSource.height - 1);
            int lY0 = (int)lY;
            // At the last row lY0 is already the last index, so lY1 repeats it instead of reading
            // past the end.
            int lY1 = System.Math.Min(lY0 + 1, pSource.height - 1);
            for (int lColumn = 0; lColumn < lWidth; lColumn++)
            {
                float lX = Mathf.Clamp((lColumn + 0.5f) * pSource.width / lWidth - 0.5f, 0f, pSource.width - 1);
                int lX0 = (int)lX;
                int lX1 = System.Math.Min(lX0 + 1, pSource.width - 1);
                Color32 lTop = Color32.Lerp(lSource[lY0 * pSource.width + lX0], lSource[lY0 * pSource.width + lX1], lX - lX0);
                Color32 lBottom = Color32.Lerp(lSource[lY1 * pSource.width + lX0], lSource[lY1 * pSource.width + lX1], lX - lX0);
                lPixels[lRow * lWidth + lColumn] = Color32.Lerp(lTop, lBottom, lY - lY0);
            }
        }
        Texture2D lResult = new Texture2D(lWidth, lHeight);
        lResult.SetPixels32(lPixels);
        return lResult;
    }
}
