using System.Collections;
using UnityEngine;

/// <summary>
/// Fait passer l'opacité d'un élément (son CanvasGroup, ajouté s'il n'en a pas) de celle du moment à pAlpha en pDuration secondes.
/// </summary>
public class UIAnim_ChangeAlphaGroup : UIAnimation
{
    private readonly float mDuration;
    private readonly RectTransform mTarget;
    private readonly float mAlpha;

    public UIAnim_ChangeAlphaGroup(float pDuration, RectTransform pTarget, float pAlpha, bool pWaitFrame = true) : base(pWaitFrame)
    {
        mDuration = pDuration;
        mTarget = pTarget;
        mAlpha = pAlpha;
    }

    protected override IEnumerator Play()
    {
        CanvasGroup lGroup = mTarget.GetComponent<CanvasGroup>();
        if (lGroup == null)
        {
            lGroup = mTarget.gameObject.AddComponent<CanvasGroup>();
        }
        float lStart = lGroup.alpha;
        yield return Progress(mDuration, pProgress =>
        {
            if (lGroup != null)
            {
                lGroup.alpha = Mathf.Lerp(lStart, mAlpha, pProgress);
            }
        });
    }
}
