/*
 * Shows the on material while the player touches the microwave, and the off material once contact
 * ends or the object is disabled. The microwave sound plays only on the first player hit, at the
 * player's transform. isPlayed is never reset here.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class Microwave : MonoBehaviour
{
    [SerializeField] private MeshRenderer microwaveMesh;
    [SerializeField] private Material microwaveOffMat;
    [SerializeField] private Material microwaveOnMat;

    private bool isPlayed;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            if (!isPlayed)
            {
                isPlayed = true;


                MasterAudio.PlaySound3DAtTransformAndForget(
                "Microwave",
                collision.gameObject.transform,
                1f
                );
            }

            // This is set on every player hit, not only the first, so the on look returns with
            // each contact.
            microwaveMesh.sharedMaterial = microwaveOnMat;
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            microwaveMesh.sharedMaterial = microwaveOffMat;
        }
    }

    /// <summary>
    /// The off material is restored so the microwave never stays lit while disabled.
    /// </summary>
    private void OnDisable()
    {
        microwaveMesh.sharedMaterial = microwaveOffMat;
    }
}
