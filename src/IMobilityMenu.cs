using UnityEngine;

/// <summary>
/// Ecran de mobilité du gabarit (prefab "&lt;Template&gt;_Mobility") que le MobilityModule place sur le canvas principal.
/// </summary>
public interface IMobilityMenu
{
    RectTransform RectTr { get; }

    void Init();

    /// <summary>
    /// Affiche la page de mobilité de l'adresse url ("/" : la page d'accueil).
    /// </summary>
    void UpdateMenu(string url);
}
