/*
 * Sets Animator triggers when any collider enters or leaves this object's trigger volume, and sets
 * another when the component is disabled. No tag check is made, so every overlapping collider
 * counts.
 */
using System;
using UnityEngine;

public class AnimateOnTriggers : MonoBehaviour {
    [SerializeField] private Animator animator;
    [SerializeField] private String animTrigOnCollide = "onCollide";
    [SerializeField] private String animTrigOnLeave = "onLeave";
    [SerializeField] private String animTrigOnDisable = "onDisable";

    private void OnTriggerEnter(Collider other) {
        animator.SetTrigger(animTrigOnCollide);
    }

    private void OnTriggerExit(Collider other) {
        animator.SetTrigger(animTrigOnLeave);
    }

    private void OnDisable() {
        animator.SetTrigger(animTrigOnDisable);
    }
}
