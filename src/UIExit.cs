/*
 * Exit confirmation screen that stops game time and mutes all audio while shown, and restores both
 * when hidden; quitting sends the Android task to the background instead of ending the app.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class UIExit : UIScreen
{
    protected override void OnAwake()
    {
        base.OnAwake();
    }

    public void OnCloseClicked()
	{
		Return();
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

	public void OnQuitClicked()
	{
		Debug.Log("Application.MoveTaskToBack");
		// Return pops the top screen first, so when this screen is on top its Off restores time
		// scale and audio before the task moves back.
		Return();
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call<bool>("moveTaskToBack", true);
		currentActivity.Dispose();
		unity.Dispose();
	}
}
