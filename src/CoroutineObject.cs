using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hôte des coroutines qui ne dépendent d'aucun objet, avec des groupes nommés de coroutines parallèles.
/// </summary>
public class CoroutineObject : MonoBehaviour
{
    private static CoroutineObject mInstance;
    private static readonly Dictionary<string, int> mParallelCounts = new Dictionary<string, int>();

    public static MonoBehaviour GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new GameObject("CoroutineObject").AddComponent<CoroutineObject>();
        }
        return mInstance;
    }

    public static void StartCoroutineInParallel(string pGroup, IEnumerator pRoutine)
    {
        mParallelCounts[pGroup] = GetParallelCoroutine(pGroup) + 1;
        GetInstance().StartCoroutine(RunInGroup(pGroup, pRoutine));
    }

    /// <summary>
    /// Nombre de coroutines du groupe encore en cours.
    /// </summary>
    public static int GetParallelCoroutine(string pGroup)
    {
        int lCount;
        return mParallelCounts.TryGetValue(pGroup, out lCount) ? lCount : 0;
    }

    private static IEnumerator RunInGroup(string pGroup, IEnumerator pRoutine)
    {
        yield return pRoutine;
        mParallelCounts[pGroup] = GetParallelCoroutine(pGroup) - 1;
    }
}
