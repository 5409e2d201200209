/*
 * Holds the object still as kinematic from Start until the Player first touches it, then hands it
 * to physics so it drops. The sand sound plays on the first Player contact only, since collided is
 * never cleared.
 */
using UnityEngine;

public class BoxerDrop : MonoBehaviour
{
    Rigidbody rigidbody;
    bool collided;
    
    void Start()
    {
        rigidbody = gameObject.GetComponent<Rigidbody>();
        rigidbody.isKinematic = true;
        collided = false;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player") && rigidbody.isKinematic)
        {
            rigidbody.isKinematic = false;
        }

        if (!collided && collision.gameObject.CompareTag("Player"))
        {
            SFX.SandDrop();
            collided = true;
        }
    }
}
