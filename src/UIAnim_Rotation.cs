using System.Collections;
using UnityEngine;

/// <summary>
/// Tourne un élément de son orientation du moment vers les angles pEulerAngles (en degrés) en pDuration secondes.
/// </summary>
public class UIAnim_Rotation : UIAnimation
{
    private readonly float mDuration;
    private readonly RectTransform mTarget;
    private readonly Quaternion mRotation;

    public UIAnim_Rotation(float pDuration, RectTransform pTarget, Vector3 pEulerAngles) : base(false)
    {
        mDuration = pDuration;
        mTarget = pTarget;
        mRotation = Quaternion.Euler(pEulerAngles.x, pEulerAngles.y, pEulerAngles.z);
    }

    protected override IEnumerator Play()
    {
        Quaternion lStart = mTarget.localRotation;
        yield return Progress(mDuration, pProgress =>
        {
            if (mTarget != null)
            {
                mTarget.localRotation = Quaternion.Slerp(lStart, mRotation, pProgress);
            }
        });
    }
}
