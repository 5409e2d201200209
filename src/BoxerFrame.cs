/*
 * Fires the Animator's "Hit" trigger each time this object's collider begins touching another
 * collider.
 */
using UnityEngine;

public class BoxerFrame : MonoBehaviour
{
    [SerializeField] private Animator Animator;

    void Awake()
    {
        Animator = GetComponent<Animator>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        Animator.SetTrigger("Hit");
    }
}
