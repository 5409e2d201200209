/*
 * On contact with the Player, refreshes the player's jumps, plays its punch, gives the ball a
 * one-step push along negative X and plays the ball sound.
 */
using UnityEngine;

public class Ball : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        if (!collision.gameObject.CompareTag("Player"))
        {
            return;
        }
        
        PlayerBottleManager.Instance.ResetPlayerJumps();
        PlayerBottleManager.Instance.Punch();
        
        GetComponent<Rigidbody>().AddForce(Vector3.left * 3f, ForceMode.Force);
        
        SFX.Ball();
    }
}
