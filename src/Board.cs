/*
 * When the Player first enters the trigger, pushes two blocks once, one along negative Z and one
 * along positive X. The enable flag blocks repeats and is cleared on both enable and disable, so
 * each activation gets one push.
 */
using UnityEngine;

public class Board : MonoBehaviour
{
    [SerializeField] private Rigidbody block1;
    [SerializeField] private Rigidbody block2;

    private bool enable;

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.CompareTag("Player") && !enable)
        {
            Debug.Log("FORCE!!!!!!!!!!!!!!!!!!!!!");
            
            block1.AddForce(Vector3.back * 4f, ForceMode.Force);
            block2.AddForce(Vector3.right * 8f, ForceMode.Force);

            enable = true;
        }
    }

    private void OnEnable()
    {
        enable = false;
    }

    private void OnDisable()
    {
        enable = false;
    }
}
