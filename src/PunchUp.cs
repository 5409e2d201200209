/*
 * On each player hit, calls Punch and ResetPlayerJumps on the player manager and plays SoundName
 * if one is set.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PunchUp : MonoBehaviour
{
    [SerializeField] private string SoundName;
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            PlayerBottleManager.Instance.Punch();
            PlayerBottleManager.Instance.ResetPlayerJumps();

            // A null or empty name skips the sound.
            if (!string.IsNullOrEmpty(SoundName))
            {
                MasterAudio.PlaySoundAndForget(SoundName);
            }
        }
    }
}
