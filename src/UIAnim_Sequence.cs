/*
 * Plays each added animation in turn: the next starts only after the previous DoAnimation, with
 * its own frame wait and delay, has finished; an empty sequence ends at once.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Animations jouées l'une après l'autre.
/// </summary>
public class UIAnim_Sequence : UIAnimation
{
    private readonly List<UIAnimation> mAnimations = new List<UIAnimation>();

    public UIAnim_Sequence(bool pWaitFrame = true) : base(pWaitFrame)
    {
    }

    public void AddAnimation(UIAnimation pAnimation)
    {
        mAnimations.Add(pAnimation);
    }

    protected override IEnumerator Play()
    {
        foreach (UIAnimation lAnimation in mAnimations)
        {
            yield return lAnimation.DoAnimation();
        }
    }
}
