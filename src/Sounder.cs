/*
 * On Player contact, fires the Loudspeaker animation trigger and asks the game state manager to
 * play its sounder.
 */
using UnityEngine;

public class Sounder : MonoBehaviour {
    [SerializeField] private Animator thisAnimator;

    private void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.CompareTag("Player")) {
            thisAnimator.SetTrigger("Loudspeaker");
            StateGameManager.Instance.PlaySounder();
        }
    }
}
