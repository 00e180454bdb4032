using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Animations jouées ensemble : le groupe finit quand toutes ont fini.
/// </summary>
public class UIAnim_Group : UIAnimation
{
    private readonly List<UIAnimation> mAnimations = new List<UIAnimation>();
    private int mRunning;

    public UIAnim_Group(bool pWaitFrame = true) : base(pWaitFrame)
    {
    }

    public void AddAnimation(UIAnimation pAnimation)
    {
        mAnimations.Add(pAnimation);
    }

    protected override IEnumerator Play()
    {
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
