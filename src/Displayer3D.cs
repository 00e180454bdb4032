using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Affiche et cache les objets de la carte des noeuds. Un groupe nommé réserve ses noeuds : seuls les appels
/// qui donnent ce nom les affichent ou les cachent (ShowAll, HideAll et les appels sans groupe les laissent tels quels).
/// </summary>
public class Displayer3D : MonoBehaviour
{
    private readonly Dictionary<string, HashSet<DataNode>> mGroups = new Dictionary<string, HashSet<DataNode>>();

    public void AddGroup(string pName, List<DataNode> pNodes)
    {
        HashSet<DataNode> lGroup;
        if (!mGroups.TryGetValue(pName, out lGroup))
        {
            lGroup = new HashSet<DataNode>();
            mGroups.Add(pName, lGroup);
        }
        lGroup.UnionWith(pNodes);
    }

    public void RemoveGroup(string pName, List<DataNode> pNodes)
    {
        HashSet<DataNode> lGroup;
        if (mGroups.TryGetValue(pName, out lGroup))
        {
            lGroup.ExceptWith(pNodes);
            if (lGroup.Count == 0)
            {
                mGroups.Remove(pName);
            }
        }
    }

    public void ShowAll()
    {
        foreach (MapObject lObject in MapObject.GetAllMapObjects())
        {
            SetVisible(lObject.Data, lObject, true, null);
        }
    }

    public void HideAll()
    {
        foreach (MapObject lObject in MapObject.GetAllMapObjects())
        {
            SetVisible(lObject.Data, lObject, false, null);
        }
    }

    /// <summary>
    /// Cache tout ce que le groupe permet de cacher, sauf les objets des noeuds donnés (qui restent tels quels).
    /// </summary>
    public void HideAllExcept(List<DataNode> pNodes, string pGroup)
    {
        HashSet<DataNode> lKept = new HashSet<DataNode>(pNodes);
        foreach (MapObject lObject in MapObject.GetAllMapObjects())
        {
            if (lObject.Data == null || !lKept.Contains(lObject.Data))
            {
                SetVisible(lObject.Data, lObject, false, pGroup);
            }
        }
    }

    /// <summary>
    /// Affiche l'objet du noeud et, si pRecursive, ceux de ses descendants, sauf les enfants que chaque noeud
    /// ignore (IgnoreDisplay3DChildren), à moins que pShowIgnored.
    /// </summary>
    public void ShowData(DataNode pNode, bool pRecursive, bool pShowIgnored, string pGroup = null)
    {
        Apply(pNode, pRecursive, pShowIgnored, true, pGroup);
    }

    public void ShowData(List<DataNode> pNodes, string pGroup)
    {
        foreach (DataNode lNode in pNodes)
        {
            Apply(lNode, false, false, true, pGroup);
        }
    }

    /// <summary>
    /// Cache l'objet du noeud et, si pRecursive, ceux de tous ses descendants.
    /// </summary>
    public void HideData(DataNode pNode, bool pRecursive, string pGroup = null)
    {
        Apply(pNode, pRecursive, true, false, pGroup);
    }

    public void HideData(List<DataNode> pNodes, string pGroup = null)
    {
        foreach (DataNode lNode in pNodes)
        {
            Apply(lNode, false, true, false, pGroup);
        }
    }

    private void Apply(DataNode pNode, bool pRecursive, bool pWithIgnored, bool pVisible, string pGroup)
    {
        if (pNode == null)
        {
            return;
        }
        SetVisible(pNode, pNode.MapObject, pVisible, pGroup);
        if (!pRecursive)
        {
            return;
        }
        foreach (DataNode lChild in pNode.Children)
        {
            if (pWithIgnored || !(pNode.IgnoreDisplay3DChildren.Contains(lChild.Id) || pNode.IgnoreDisplay3DChildren.Contains(lChild.Url)))
            {
                Apply(lChild, true, pWithIgnored, pVisible, pGroup);
            }
        }
    }

    /// <summary>
    /// Un noeud d'un ou plusieurs groupes ne change que par un appel qui donne l'un de ces groupes.
    /// </summary>
    private void SetVisible(DataNode pNode, MapObject pObject, bool pVisible, string pGroup)
    {
        if (pObject == null)
        {
            return;
        }
        bool lGrouped = false;
        foreach (KeyValuePair<string, HashSet<DataNode>> lGroup in mGroups)
        {
            if (pNode != null && lGroup.Value.Contains(pNode))
            {
                if (lGroup.Key == pGroup)
                {
                    pObject.gameObject.SetActive(pVisible);
                    return;
                }
                lGrouped = true;
            }
        }
        if (!lGrouped)
        {
            pObject.gameObject.SetActive(pVisible);
        }
    }
}
