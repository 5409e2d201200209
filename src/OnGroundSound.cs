/*
 * Plays soundName once at this transform when the object first hits a collider on the Ground
 * layer. Objects without a Rigidbody start marked as collided, so they stay silent. Disabling
 * clears the flag, so the sound can play again after the object is enabled.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class OnGroundSound : MonoBehaviour
{
    [SerializeField] private string soundName;
    private Rigidbody rigidbody;
    private bool collided;

    private void Start()
    {
        if(this.gameObject.GetComponent<Rigidbody>() != null)
        {
            rigidbody = this.gameObject.GetComponent<Rigidbody>();
            collided = false;
        }
        else
        {
            collided = true;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // NameToLayer returns -1 when no Ground layer exists, and -1 never matches an object's
        // layer.
        if(!collided && LayerMask.NameToLayer("Ground") == collision.gameObject.layer)
        {
            MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform);
            collided = true;
        }
    }

    private void OnDisable()
    {
        collided = false;
    }
}
