using UnityEngine;
using DG.Tweening;

/// <summary>
/// Collision version of the Flamingo bounce with the tire sound.
/// </summary>
public class Tire : MonoBehaviour
{
    Vector3 scaleDown = new Vector3(0f, 0.25f, 0f);

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            PlayerBottleManager.Instance.ResetPlayerJumps();
            PlayerBottleManager.Instance.Punch();

            SFX.Tire();
            // A punch still running is completed first, so the new one starts from the rest scale.
            transform.DOKill(true);
            transform.DOPunchScale(-scaleDown, 0.5f, 0, 1);
        }
    }
}
