/*
 * On Player contact, tweens the chair's rigidbody to a Z rotation of rotation degrees over time
 * seconds, then makes it non-kinematic so it falls. inRotate lets the tween start only once.
 * OnDisable kills the tween, clears the flag and makes the body kinematic again, so the chair can
 * run once more after re-enable.
 */
using DG.Tweening;
using UnityEngine;

public class DropChair : MonoBehaviour {
    [SerializeField] private float rotation = 45f;
    [SerializeField] private float time = 1f;

    private Rigidbody rBody;
    private bool inRotate;
    private Tweener tweener;

    private void Awake() {
        rBody = GetComponent<Rigidbody>();
    }

    private void OnCollisionEnter(Collision c) {
        if (c.gameObject.CompareTag("Player")) {
            RotateIt();
        }
    }

    private void RotateIt() {
        if (inRotate) {
            return;
        }

        inRotate = true;
        tweener = rBody.DORotate(new Vector3(0f, 0f, rotation), time).OnComplete(() => {
            rBody.isKinematic = false;
        });
    }

    private void OnDisable() {
        tweener.Kill();
        inRotate = false;
        rBody.isKinematic = true;
    }
}
