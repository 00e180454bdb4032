using System;
using System.Collections;

/// <summary>
/// Appelle une action à son tour dans une séquence ou un groupe.
/// </summary>
public class UIAnim_CallAction : UIAnimation
{
    private readonly Action mAction;

    public UIAnim_CallAction(Action pAction, bool pWaitFrame) : base(pWaitFrame)
    {
        mAction = pAction;
    }

    protected override IEnumerator Play()
    {
        mAction();
        yield break;
    }
}
