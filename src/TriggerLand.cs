/*
 * Whenever anything not tagged Player enters this trigger, plays this object's particle system and
 * vibrates the device if vibration is enabled in game data.
 */
using NSGameData;
using UnityEngine;

public class TriggerLand : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        
        if (!other.CompareTag("Player"))
        {
            GetComponent<ParticleSystem>().Play();

            if (GameData.Instance.VibroEnabled)
            {
                Handheld.Vibrate();
            }
        }
    }
}
