/*
 * Plays the toilet sound effect each time the player collides with this object.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Toilet : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            SFX.Toilet();
        }
    }
}
