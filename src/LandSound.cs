/*
 * Plays the configured MasterAudio sound at this transform the first time the object touches
 * something on the Ground layer. Disabling resets the flag so the next activation can play it
 * again.
 */
using UnityEngine;

public class LandSound : MonoBehaviour {
    [SerializeField] string soundName;
    bool collided;

    private void OnCollisionEnter(Collision collision) {
        if (!collided && LayerMask.NameToLayer("Ground") == collision.gameObject.layer)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform);
            collided = true;
        }
        
    }

    private void OnDisable() {
        collided = false;
    }
}
