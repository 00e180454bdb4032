using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sélection des zones de la carte : celles dont le polygone contient un point du monde (vu de dessus).
/// </summary>
public class ZoneModule : MonoBehaviour, IModule
{
    private readonly List<DataNode> mZones = new List<DataNode>();

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        mZones.Clear();
        if (pNode != null)
        {
            foreach (DataNode lNode in pNode)
            {
                // Comme MenuManager pour les points et les traces : une zone non sélectionnable n'est pas proposée.
                if (lNode.MapObject is Zone && (lNode.ModulesNode[ModulesInfos.selectable.Value] == null || lNode.ModulesNode[ModulesInfos.selectable.Value].AsBool))
                {
                    mZones.Add(lNode);
                }
            }
        }
        yield break;
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return false;
    }

    public void UpdateModule()
    {
        // Les zones ne changent pas d'une image à l'autre.
    }

    public void UpdateLanguage()
    {
        // Les zones de toutes les langues sont gardées ; la recherche ne rend qu'une zone par adresse.
    }

    /// <summary>
    /// Les zones qui contiennent le point (x, z), la plus proche de son bord d'abord ; une seule par adresse
    /// (les langues partagent les adresses).
    /// </summary>
    public DataNode[] GetHorizontallyNearestZoneFromWorldPoint(Vector3 pPosition)
    {
        Vector3 lFlatPosition = new Vector3(pPosition.x, 0f, pPosition.z);
        List<KeyValuePair<float, DataNode>> lFound = new List<KeyValuePair<float, DataNode>>();
        HashSet<string> lUrls = new HashSet<string>();
        foreach (DataNode lNode in mZones)
        {
            Zone lZone = lNode.MapObject as Zone;
            if (lZone == null || lUrls.Contains(lNode.Url))
            {
                continue;
            }
            float lBorderDistance = float.PositiveInfinity;
            bool lInside = false;
            foreach (List<List<Vector3>> lPolygon in lZone.PointsList)
            {
                bool lInPolygon = false;
                foreach (List<Vector3> lRing in lPolygon)
                {
                    List<Vector3> lFlatRing = lRing.ConvertAll(pPoint => new Vector3(pPoint.x, 0f, pPoint.z));
                    float lDistance;
                    Mathfx.GetNearestPoint(lFlatPosition, lFlatRing, out lDistance);
                    lBorderDistance = Mathf.Min(lBorderDistance, lDistance);
                    // Pair-impair sur tous les anneaux : un trou retire sa surface du contour.
                    lInPolygon ^= RingContains(lFlatRing, lFlatPosition);
                }
                lInside |= lInPolygon;
            }
            if (lInside)
            {
                lUrls.Add(lNode.Url);
                lFound.Add(new KeyValuePair<float, DataNode>(lBorderDistance, lNode));
            }
        }
        lFound.Sort((pA, pB) => pA.Key.CompareTo(pB.Key));
        return lFound.ConvertAll(pPair => pPair.Value).ToArray();
    }

    internal static bool RingContains(List<Vector3> pRing, Vector3 pPosition)
    {
        bool lInside = false;
        for (int i = 0, j = pRing.Count - 1; i < pRing.Count; j = i++)
        {
            if ((pRing[i].z > pPosition.z) != (pRing[j].z > pPosition.z)
                && pPosition.x < (pRing[j].x - pRing[i].x) * (pPosition.z - pRing[i].z) / (pRing[j].z - pRing[i].z) + pRing[i].x)
            {
                lInside = !lInside;
            }
        }
        return lInside;
    }
}
