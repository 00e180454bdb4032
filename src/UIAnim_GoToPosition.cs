using System.Collections;
using UnityEngine;

/// <summary>
/// Déplace un élément de sa position ancrée du moment vers pPosition en pDuration secondes (interpolation Lerp), après pDelay.
/// </summary>
public class UIAnim_GoToPosition : UIAnimation
{
    private readonly float mDuration;
    private readonly RectTransform mTarget;
    private readonly Vector3 mPosition;

    public UIAnim_GoToPosition(float pDuration, RectTransform pTarget, Vector3 pPosition, InterpolationType pInterpolation = InterpolationType.Lerp, float pDelay = 0f) : base(false, pDelay)
    {
        mDuration = pDuration;
        mTarget = pTarget;
        mPosition = pPosition;
    }

    protected override IEnumerator Play()
    {
        Vector3 lStart = mTarget.anchoredPosition3D;
        yield return Progress(mDuration, pProgress =>
        {
            if (mTarget != null)
            {
                mTarget.anchoredPosition3D = Vector3.Lerp(lStart, mPosition, pProgress);
            }
        });
    }
}
