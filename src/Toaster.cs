/*
 * The first time the Player enters the trigger, both toasts switch to dynamic physics, launch
 * upward with a slight spin, then move to the Default layer. OnDisable returns them to kinematic
 * on the IgnoreCollision layer. fired is never cleared here, so the launch happens at most once
 * per component.
 */
using System.Collections;
using UnityEngine;

public class Toaster : MonoBehaviour {
    [SerializeField] private Rigidbody firstToast;
    [SerializeField] private Rigidbody secondToast;
    
    private bool fired;

    private void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player") && !fired) {
            StartCoroutine(FryBread());
            SFX.Toaster();
            fired = true;
        }
    }

    IEnumerator FryBread() {
        // The bodies must stop being kinematic before the impulses, because forces on kinematic
        // rigidbodies have no effect.
        firstToast.isKinematic = false;
        secondToast.isKinematic = false;
        firstToast.AddForce(new Vector3(0f, 5f, 0f), ForceMode.Impulse);
        secondToast.AddForce(new Vector3(0f, 5f, 0f), ForceMode.Impulse);

        firstToast.AddTorque(new Vector3(-0.01f, 0f, 0f), ForceMode.Impulse);
        secondToast.AddTorque(new Vector3(-0.01f, 0f, 0f), ForceMode.Impulse);

        yield return firstToast.velocity.y < 0 && secondToast.velocity.y < 0;

        firstToast.gameObject.layer = LayerMask.NameToLayer("Default");
        secondToast.gameObject.layer = LayerMask.NameToLayer("Default");
    }

    private void OnDisable() {
        firstToast.isKinematic = true;
        secondToast.isKinematic = true;

        firstToast.gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
        secondToast.gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
    }
}
