using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Placement d'éléments en grille, de gauche à droite puis de haut en bas.
/// </summary>
public static class GridUtils
{
    /// <summary>
    /// Une grille : taille des cellules, nombre de colonnes, espacement entre cellules et marges (gauche, haut, bas, droite).
    /// </summary>
    public struct GridParameters
    {
        public Vector2 cellSize;
        public int columnCount;
        public Vector2 spacing;
        public Vector4 padding;
    }

    /// <summary>
    /// Positions (anchoredPosition) de pCount éléments ancrés par leur coin haut gauche au coin haut gauche de leur parent.
    /// </summary>
    public static List<Vector2> GetPositionForItems(int pCount, GridParameters pParameters)
    {
        List<Vector2> lPositions = new List<Vector2>();
        for (int i = 0; i < pCount; i++)
        {
            int lColumn = i % pParameters.columnCount;
            int lRow = i / pParameters.columnCount;
            lPositions.Add(new Vector2(pParameters.padding.x + lColumn * (pParameters.cellSize.x + pParameters.spacing.x),
                -(pParameters.padding.y + lRow * (pParameters.cellSize.y + pParameters.spacing.y))));
        }
        return lPositions;
    }
}
