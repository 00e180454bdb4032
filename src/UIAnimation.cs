using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Animation d'interface, jouée dans une coroutine par DoAnimation ; si pWaitFrame, elle attend une image avant de commencer.
/// </summary>
public abstract class UIAnimation
{
    private readonly bool mWaitFrame;

    protected UIAnimation(bool pWaitFrame)
    {
        mWaitFrame = pWaitFrame;
    }

    public IEnumerator DoAnimation()
    {
        if (mWaitFrame)
        {
            yield return null;
        }
        yield return Play();
    }

    protected abstract IEnumerator Play();

    /// <summary>
    /// Appelle pStep à chaque image avec la progression de 0 à 1 pendant pDuration secondes ; le dernier appel reçoit 1.
    /// Lerp, seul type d'interpolation : la progression suit le temps.
    /// </summary>
    protected static IEnumerator Progress(float pDuration, Action<float> pStep)
    {
        float lStart = Time.time;
        float lProgress = 0f;
        while (lProgress < 1f)
        {
            yield return null;
            lProgress = pDuration > 0f ? Mathf.Clamp01((Time.time - lStart) / pDuration) : 1f;
            pStep(lProgress);
        }
    }
}
