/*
 * Starts every added animation at once, each as its own coroutine on the shared CoroutineObject,
 * then waits a frame at a time until the count of unfinished ones reaches zero.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Animations jouées ensemble, après pDelay secondes : le groupe finit quand toutes ont fini.
/// </summary>
public class UIAnim_Group : UIAnimation
{
    private readonly List<UIAnimation> mAnimations = new List<UIAnimation>();
    private int mRunning;

    public UIAnim_Group(bool pWaitFrame = true, float pDelay = 0f) : base(pWaitFrame, pDelay)
    {
    }

    public void AddAnimation(UIAnimation pAnimation)
    {
        mAnimations.Add(pAnimation);
    }

    protected override IEnumerator Play()
    {
        // The count is reset on each Play; with no animations it starts at 0 and Play ends at
        // once.
        mRunning = mAnimations.Count;
        foreach (UIAnimation lAnimation in mAnimations)
        {
            CoroutineObject.GetInstance().StartCoroutine(Run(lAnimation));
        }
        while (mRunning > 0)
        {
            yield return null;
        }
    }

    private IEnumerator Run(UIAnimation pAnimation)
    {
        yield return pAnimation.DoAnimation();
        mRunning--;
    }
}
