using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Outils des modules qui créent des données (GTFSModule, InstantSystemModule) : l'arborescence qui accroche leurs noeuds
/// au contenu, et les icônes de leurs arrêts.
/// </summary>
public static class UtilsModule
{
    private const int cPinSize = 64;
    private const float cPinInnerRadius = 0.7f;

    /// <summary>
    /// Fichier de menu { "menu": [...] } qui redonne les ancêtres du noeud (id et nom), du premier au noeud lui-même ;
    /// lastMenu est le noeud, où ajouter les noeuds créés dans son tableau "menu".
    /// </summary>
    public static JSONNode CreateParentStructure(DataNode pNode, out JSONNode lastMenu)
    {
        return CitizModule.CreateParentStructure(pNode, out lastMenu);
    }

    /// <summary>
    /// Icône d'arrêt dans le dossier des médias : un disque de la couleur de la ligne cerclé de blanc, sur fond transparent.
    /// Un fichier déjà présent n'est remplacé que si pOverwrite.
    /// </summary>
    public static void CreatePinTextureForStopPoint(Color pColor, string pFileName, bool pOverwrite)
    {
        string lPath = Path.Combine(MediaManager.GetInstance().MediaFolder, pFileName);
        // An existing file is kept as it is, even if pColor has changed since it was written.
        if (!pOverwrite && File.Exists(lPath))
        {
            return;
        }

        // The channels are truncated, not rounded, and pColor's alpha is ignored; the fill is
        // always opaque.
        Color32 lFill = new Color32((byte)(pColor.r * 255f), (byte)(pColor.g * 255f), (byte)(pColor.b * 255f), 255);
        Color32 lBorder = new Color32(255, 255, 255, 255);
        Color32[] lPixels = new Color32[cPinSize * cPinSize];
        float lRadius = cPinSize / 2f;
        for (int i = 0; i < lPixels.Length; i++)
        {
            // i % size is the column and i / size the row. The +0.5 takes the pixel centre, and
            // dividing by the radius makes 1 the edge. With a 64-pixel pin, the fill reaches 0.7 x
            // 32 = 22.4 pixels from the centre, the white ring goes out to 32, and the corners
            // stay transparent.
            float lDistance = new Vector2(i % cPinSize + 0.5f - lRadius, i / cPinSize + 0.5f - lRadius).magnitude / lRadius;
            lPixels[i] = lDistance <= cPinInnerRadius ? lFill : (lDistance <= 1f ? lBorder : new Color32(0, 0, 0, 0));
        }

        Texture2D lTexture = new Texture2D(cPinSize, cPinSize);
        lTexture.SetPixels32(lPixels);
        File.WriteAllBytes(lPath, lTexture.EncodeToPNG());
        Object.Destroy(lTexture);
    }
}
