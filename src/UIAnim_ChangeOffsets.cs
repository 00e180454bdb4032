using System.Collections;
using UnityEngine;

/// <summary>
/// Fait passer les marges d'un élément à ses ancres (offsetMin, offsetMax) de celles du moment aux nouvelles en pDuration secondes.
/// </summary>
public class UIAnim_ChangeOffsets : UIAnimation
{
    private readonly float mDuration;
    private readonly RectTransform mTarget;
    private readonly Vector2 mOffsetMin;
    private readonly Vector2 mOffsetMax;

    public UIAnim_ChangeOffsets(float pDuration, RectTransform pTarget, Vector2 pOffsetMin, Vector2 pOffsetMax) : base(false)
    {
        mDuration = pDuration;
        mTarget = pTarget;
        mOffsetMin = pOffsetMin;
        mOffsetMax = pOffsetMax;
    }

    protected override IEnumerator Play()
    {
        Vector2 lStartMin = mTarget.offsetMin;
        Vector2 lStartMax = mTarget.offsetMax;
        yield return Progress(mDuration, pProgress =>
        {
            if (mTarget != null)
            {
                mTarget.offsetMin = Vector2.Lerp(lStartMin, mOffsetMin, pProgress);
                mTarget.offsetMax = Vector2.Lerp(lStartMax, mOffsetMax, pProgress);
            }
        });
    }
}
