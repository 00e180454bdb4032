using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Simulation d'une randonnée : un marcheur suit sur le terrain le tracé du noeud choisi (SetTrack), en temps de jeu,
/// à une vitesse multipliée par speedFactor ; son altitude et la distance parcourue viennent des points du tracé.
/// </summary>
public class SimulationModule : MonoBehaviour, IModule
{
    // Vitesse du marcheur à x1, en mètres par seconde.
    private const float cSpeed = 50f;

    /// <summary>
    /// Le marcheur arrive au bout du tracé.
    /// </summary>
    public event EventHandler simulationEnded;

    /// <summary>
    /// Le marcheur, actif pendant la simulation, à sa position sur le tracé.
    /// </summary>
    public GameObject walker;

    /// <summary>
    /// Profil du tracé choisi : actif tant qu'un tracé est choisi (son profil est alors affiché).
    /// </summary>
    public GameObject mProfil;

    private DataNode mNode;
    private readonly List<Vector3> mPoints = new List<Vector3>();
    private readonly List<float> mDistances = new List<float>();
    private float mCoveredDistance;

    public bool isPlaying { get; private set; }
    public bool Paused { get; private set; }
    public float speedFactor { get; private set; } = 1f;

    /// <summary>
    /// Part du tracé parcourue, de 0 à 1.
    /// </summary>
    public float animationFrac
    {
        get { return mDistances.Count > 0 && mDistances[mDistances.Count - 1] > 0f ? mCoveredDistance / mDistances[mDistances.Count - 1] : 0f; }
    }

    /// <summary>
    /// Altitude du marcheur, en mètres.
    /// </summary>
    public float CurrentElevation { get; private set; }

    public float CoveredDistanceInKilometers
    {
        get { return mCoveredDistance / 1000f; }
    }

    public IEnumerator Setup(Style pStyle, List<DataNode> pNode = null, string pLanguage = "fr")
    {
        walker = new GameObject("Walker");
        walker.transform.SetParent(transform, false);
        walker.SetActive(false);
        mProfil = new GameObject("Profil");
        mProfil.transform.SetParent(transform, false);
        mProfil.SetActive(false);
        yield break;
    }

    /// <summary>
    /// Choisit le tracé du noeud (rien si ce n'est pas un tracé) : la simulation repart de son début.
    /// </summary>
    public void SetTrack(DataNode pNode)
    {
        Stop();
        Track lTrack = pNode.MapObject as Track;
        mNode = lTrack != null ? pNode : null;
        mPoints.Clear();
        mDistances.Clear();
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        for (int i = 0; lTrack != null && i < lTrack.Points.Count; ++i)
        {
            mDistances.Add(i == 0 ? 0f : mDistances[i - 1] + Vector3.Distance(lTrack.Points[i - 1], lTrack.Points[i]) / lScale);
            mPoints.Add(lTrack.Points[i]);
        }
        mProfil.SetActive(mNode != null);
    }

    /// <summary>
    /// Oublie le tracé du noeud s'il est choisi.
    /// </summary>
    public void UnsetTrack(DataNode pNode)
    {
        if (pNode == mNode)
        {
            Stop();
            mNode = null;
            mProfil.SetActive(false);
        }
    }

    public void SetSpeedFactor(float pSpeedFactor)
    {
        speedFactor = pSpeedFactor;
    }

    /// <summary>
    /// Lance la simulation depuis le début du tracé, ou la reprend après une pause.
    /// </summary>
    public void Play()
    {
        if (mNode == null)
        {
            return;
        }
        if (!isPlaying)
        {
            isPlaying = true;
            walker.SetActive(true);
            MoveWalker();
        }
        Paused = false;
    }

    public void Pause()
    {
        Paused = isPlaying;
    }

    public void Stop()
    {
        isPlaying = false;
        Paused = false;
        mCoveredDistance = 0f;
        walker.SetActive(false);
    }

    /// <summary>
    /// Pose le marcheur sur le tracé à la distance parcourue, à l'altitude des points qui l'entourent.
    /// </summary>
    private void MoveWalker()
    {
        int i = 1;
        while (i < mPoints.Count - 1 && mDistances[i] < mCoveredDistance)
        {
            ++i;
        }
        Vector3 lPosition = mPoints[0];
        if (i < mPoints.Count)
        {
            float lSegment = mDistances[i] - mDistances[i - 1];
            lPosition = Vector3.Lerp(mPoints[i - 1], mPoints[i], lSegment > 0f ? (mCoveredDistance - mDistances[i - 1]) / lSegment : 1f);
        }
        walker.transform.position = lPosition;
        CurrentElevation = lPosition.y / BaseApplication.GetInstance().CoordSystem.Scale;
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

    /// <summary>
    /// Fait avancer le marcheur ; au bout du tracé, la simulation s'arrête et simulationEnded est levé.
    /// </summary>
    public void UpdateModule()
    {
        if (!isPlaying || Paused)
        {
            return;
        }
        float lLength = mDistances[mDistances.Count - 1];
        mCoveredDistance = Mathf.Min(mCoveredDistance + cSpeed * speedFactor * Time.deltaTime, lLength);
        MoveWalker();
        if (mCoveredDistance >= lLength)
        {
            Stop();
            simulationEnded?.Invoke(this, EventArgs.Empty);
        }
    }

    public void UpdateLanguage()
    {
        // La simulation ne montre pas de texte.
    }
}
