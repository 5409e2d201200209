/*
 * Pause screen: while shown, game time is stopped and all audio muted; hiding it resumes both, and
 * the close button pops it from the screen stack.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class UIPause : UIScreen
{
    protected override void OnAwake()
    {
        base.OnAwake();
    }

    public override void On()
    {
        base.On();
        Time.timeScale = 0f;
        MasterAudio.MuteEverything();
    }

    public override void Off()
    {
        base.Off();
        Time.timeScale = 1f;
        MasterAudio.UnmuteEverything();
    }

    public void OnCloseClicked()
    {
        Return();
    }
}
