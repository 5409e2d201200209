/*
 * On each player hit, fires the animator's Collide trigger, resets the player's jumps, calls
 * Punch, and calls PlayDuck on the game state manager.
 */
using UnityEngine;

public class RubberDuck : MonoBehaviour
{
    [SerializeField] private Animator thisAnimator;
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            thisAnimator.SetTrigger("Collide");
            PlayerBottleManager.Instance.ResetPlayerJumps();
            PlayerBottleManager.Instance.Punch();
            StateGameManager.Instance.PlayDuck();
        }
    }
}
