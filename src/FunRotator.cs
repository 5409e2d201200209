/*
 * Spins the serialized transform about its local up axis at speed degrees per second until the
 * first player hit. That hit stops the spin and makes the Rigidbody non-kinematic so physics takes
 * over. Nothing here sets canRotate back to true.
 */
using UnityEngine;

public class FunRotator : MonoBehaviour
{
    
    private Rigidbody rigidbody;
    [SerializeField]
    private float speed = 20f;
    [SerializeField]
    private Transform transform;
    private bool canRotate = true;

    void Start()
    {
        rigidbody = this.gameObject.GetComponent<Rigidbody>();
        rigidbody.isKinematic = true;
        canRotate = true;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            if (canRotate)
            {
                canRotate = false;
                rigidbody.isKinematic = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if(!canRotate)
        {
            return;
        }
        // Time.deltaTime inside FixedUpdate returns the fixed step, so speed stays in degrees per
        // second.
        transform.Rotate(Vector3.up, speed * Time.deltaTime);
    }
}
