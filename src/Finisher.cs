/*
 * Finish trigger: a Player-tagged collider ends the room through GameController and starts the
 * confetti burst.
 */
using UnityEngine;

public class Finisher : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem confettis;

    [SerializeField]
    private int confettisAmount = 100;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {

            Debug.Log("Bottle was reached the finish point");
            GameController.Instance.FinishRoom();
            confettis.Play();
            // Emit adds a burst of the configured size on top of the system's normal emission.
            confettis.Emit(confettisAmount);
        }
    }
}
