using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Animation d'interface, jouée dans une coroutine par DoAnimation ; si pWaitFrame, elle attend une image avant de commencer,
/// puis pDelay secondes.
/// </summary>
public abstract class UIAnimation
{
    private readonly bool mWaitFrame;
    private readonly float mDelay;

    protected UIAnimation(bool pWaitFrame, float pDelay = 0f)
    {
        mWaitFrame = pWaitFrame;
        mDelay = pDelay;
    }

    public IEnumerator DoAnimation()
    {
        if (mWaitFrame)
        {
            yield return null;
        }
        if (mDelay > 0f)
        {
            yield return new WaitForSeconds(mDelay);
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
