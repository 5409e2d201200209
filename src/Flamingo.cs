using UnityEngine;
using DG.Tweening;

/// <summary>
/// Player trigger bounce: restores jumps, punches the bottle and squashes this object on y.
/// </summary>
public class Flamingo : MonoBehaviour
{
    Vector3 scaleDown = new Vector3(0f, 0.25f, 0f);

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.CompareTag("Player"))
        {
            PlayerBottleManager.Instance.ResetPlayerJumps();
            PlayerBottleManager.Instance.Punch();

            SFX.Flamingo();
            // Zero vibrato with elasticity 1 gives a single squash of 0.25 on y that springs back
            // over 0.5 seconds. A punch still running is completed first, so the new one starts
            // from the rest scale.
            transform.DOKill(true);
            transform.DOPunchScale(-scaleDown, 0.5f, 0, 1);
        }
    }
}
