/*
 * Ends the room when a Player-tagged collider enters the trigger.
 */
using UnityEngine;

public class FinishTrigger : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            GameController.Instance.FinishRoom();
        }
    }
}
