using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fait passer la couleur de l'image (Graphic) d'un élément de celle du moment à pColor en pDuration secondes.
/// </summary>
public class UIAnim_ChangeColor : UIAnimation
{
    private readonly RectTransform mTarget;
    private readonly float mDuration;
    private readonly Color mColor;

    public UIAnim_ChangeColor(RectTransform pTarget, float pDuration, Color pColor) : base(false)
    {
        mTarget = pTarget;
        mDuration = pDuration;
        mColor = pColor;
    }

    protected override IEnumerator Play()
    {
        Graphic lGraphic = mTarget.GetComponent<Graphic>();
        Color lStart = lGraphic.color;
        yield return Progress(mDuration, pProgress =>
        {
            if (lGraphic != null)
            {
                lGraphic.color = Color.Lerp(lStart, mColor, pProgress);
            }
        });
    }
}
