/*
 * Plays a 3D MasterAudio sound when a non-kinematic rigidbody object hits the ground layer, once
 * until it is disabled again. Contacts with the Player tag also play the sound, but only until the
 * first ground hit sets the flag.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class CubesSound : MonoBehaviour {
    [SerializeField]
    private string soundName;

    private bool collided;
    private bool hasRigidbody;
    private Rigidbody rigidbody;
    private void Start() {
        if (gameObject.GetComponent<Rigidbody>() != null) {
            rigidbody = gameObject.GetComponent<Rigidbody>();
        }
        // Objects with no rigidbody or a kinematic one stay silent, because hasRigidbody stays
        // false.
        if (rigidbody != null) {
            if (!rigidbody.isKinematic) {
                hasRigidbody = true;
            } else hasRigidbody = false;
        }
    }

    private void OnCollisionEnter(Collision collision) {
        if (hasRigidbody) {
            if (!collided && LayerMask.NameToLayer("Ground") == collision.gameObject.layer) {
                MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform); 

                collided = true;
            }

            // A ground hit in this same call has already set collided, so this branch is skipped
            // for it.
            if (!collided && collision.gameObject.CompareTag("Player")) {
                MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform);
            }
        }
    }

    /// <summary>
    /// Clearing the flag lets the sound play again when the object is re-enabled.
    /// </summary>
    private void OnDisable() {
        collided = false;
    }
}
