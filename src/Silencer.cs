/*
 * Mirrors the saved sound setting onto MasterAudio's global mute, once in Start and again whenever
 * the game data reports a sound-state change.
 */
using UnityEngine;

public class Silencer : MonoBehaviour
{
    void Awake()
    {
        NSGameData.GameData.Instance.OnSoundStateChanged += UpdateSound;
    }

    void Start()
    {
        UpdateSound();
    }

    public void UpdateSound()
    {
        if (NSGameData.GameData.Instance.SoundEnabled)
            DarkTonic.MasterAudio.MasterAudio.UnmuteEverything();
        else
            DarkTonic.MasterAudio.MasterAudio.MuteEverything();
    }
}
