/*
 * Drives an Animator from physical contact with objects tagged Player. Touching sets one trigger,
 * separating sets another, and disabling the component sets a third. The trigger names are
 * Inspector fields with defaults.
 */
using System;
using UnityEngine;

public class AnimateOnCollides : MonoBehaviour {
    [SerializeField] private Animator animator;
    [SerializeField] private String animTrigOnCollide = "onCollide";
    [SerializeField] private String animTrigOnLeave = "onLeave";
    [SerializeField] private String animTrigOnDisable = "onDisable";

    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.CompareTag("Player")) {
            animator.SetTrigger(animTrigOnCollide);
        }
    }

    private void OnCollisionExit(Collision collision) {
        if (collision.gameObject.CompareTag("Player")) {
            animator.SetTrigger(animTrigOnLeave);
        }
    }

    private void OnDisable() {
        animator.SetTrigger(animTrigOnDisable);
    }
}
