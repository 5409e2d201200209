/*
 * Tips the object when the player hits it: a quick 0.25 s tilt to -30 degrees on Z, then a 10 s
 * elastic swing back.
 */
using DG.Tweening;
using UnityEngine;

public class Horse : MonoBehaviour
{

  Tween tween;

  private void OnCollisionEnter(Collision collision)
  {
    // The null check blocks a new tilt while either stage of the animation runs; the final
    // callback clears it.
    if (collision.gameObject.CompareTag("Player") && tween == null)
    {
          tween = transform.DOLocalRotate(new Vector3(0, 0, -30), 0.25f).OnComplete(()=> {
            tween = transform.DOLocalRotate(new Vector3(0, 0, 0), 10f).SetEase(Ease.OutElastic).OnComplete(() => {
              tween = null;
            });
          });
    }

  }
}
