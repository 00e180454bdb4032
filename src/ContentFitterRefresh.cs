using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Refait tout de suite la mise en page d'un élément dont le contenu a changé : ses enfants d'abord, puis lui-même,
/// pour que chaque ajustement à la taille du contenu voie la taille déjà refaite de ce qu'il contient.
/// </summary>
public class ContentFitterRefresh : MonoBehaviour
{
    public void RefreshContentFitters()
    {
        RectTransform[] lRects = GetComponentsInChildren<RectTransform>();
        for (int i = lRects.Length - 1; i >= 0; i--)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(lRects[i]);
        }
    }
}
