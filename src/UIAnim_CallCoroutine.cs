using System.Collections;

/// <summary>
/// Joue une coroutine comme une animation : elle finit quand la coroutine finit.
/// </summary>
public class UIAnim_CallCoroutine : UIAnimation
{
    private readonly IEnumerator mRoutine;

    public UIAnim_CallCoroutine(IEnumerator pRoutine, bool pWaitFrame = true) : base(pWaitFrame)
    {
        mRoutine = pRoutine;
    }

    protected override IEnumerator Play()
    {
        yield return mRoutine;
    }
}
