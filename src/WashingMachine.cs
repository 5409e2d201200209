/*
 * On the first player hit, activates washingInsert and plays the washing sound at this object, and
 * isPlayed stops repeats. Sounds on this transform stop when its renderer is no longer seen by any
 * camera. Every washing sound stops when the object is destroyed.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class WashingMachine : MonoBehaviour
{
    private bool isPlayed;
    [SerializeField]
    private GameObject washingInsert;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            if (!isPlayed)
            {

                washingInsert.SetActive(true);
                MasterAudio.PlaySound3DAtTransformAndForget(
                "washing",
                gameObject.transform,
                1f
                );
                isPlayed = true;
            }
        }
    }

    private void OnDestroy()
    {
        MasterAudio.StopAllOfSound("washing");
    }

    /// <summary>
    /// Unity calls this only for objects that have a Renderer.
    /// </summary>
    private void OnBecameInvisible()
    {
        MasterAudio.StopAllSoundsOfTransform(gameObject.transform);
    }
}
