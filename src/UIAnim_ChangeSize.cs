using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Change la taille d'un élément de celle du moment vers pSize en pDuration secondes (interpolation Lerp), après pDelay :
/// sa largeur si pAffectWidth, sa hauteur si pAffectHeight ; si affectParent, la mise en page du parent est recalculée.
/// </summary>
public class UIAnim_ChangeSize : UIAnimation
{
    private readonly float mDuration;
    private readonly RectTransform mTarget;
    private readonly Vector2 mSize;
    private readonly bool[] mAffectAxis;
    private readonly bool mAffectParent;

    public UIAnim_ChangeSize(float pDuration, RectTransform pTarget, Vector2 pSize, InterpolationType pInterpolation = InterpolationType.Lerp, float pDelay = 0f,
        bool pAffectWidth = true, bool pAffectHeight = true, bool affectParent = false) : base(false, pDelay)
    {
        mDuration = pDuration;
        mTarget = pTarget;
        mSize = pSize;
        mAffectAxis = new bool[] { pAffectWidth, pAffectHeight };
        mAffectParent = affectParent;
    }

    protected override IEnumerator Play()
    {
        Vector2 lStart = mTarget.rect.size;
        yield return Progress(mDuration, pProgress =>
        {
            if (mTarget == null)
            {
                return;
            }
            for (int lAxis = 0; lAxis < 2; lAxis++)
            {
                if (!mAffectAxis[lAxis])
                {
                    continue;
                }
                float lNewSize = Mathf.Lerp(lStart[lAxis], mSize[lAxis], pProgress);
                mTarget.SetSizeWithCurrentAnchors((RectTransform.Axis)lAxis, lNewSize);
            }
            if (mAffectParent && mTarget.parent is RectTransform lParent)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(lParent);
            }
        });
    }
}
