using System.Collections.Generic;

/// <summary>
/// Prévenu par le terrain quand l'ensemble des tuiles affichées change (noms des noeuds du quadtree).
/// </summary>
public interface INodeUpdateListener
{
    /// <summary>
    /// pNodes lists the quadtree node names of the tiles displayed after the change.
    /// </summary>
    void UpdateActiveNodes(List<string> pNodes);
}
