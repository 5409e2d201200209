/*
 * Moves a rigidbody back and forth along world X relative to its parent's position, using a
 * DOTween yoyo of localX between minX and maxX that runs until killed. Init and OnEnable both
 * start the loop, and Move kills any previous tween so only one runs.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class ForwardBackMove : InteractPrimitive
{
    public float minX = -0.5f;
    public float maxX = 0.5f;
    public float timeAnim = 3f;
    public float timeAnimRndBias = 1f;

    public readonly Mode mode = Mode.HorizontalMove;

    private Rigidbody body;
    private Vector3 initLocalPos;
    private Vector3 initGlobalPos;
    private float localX;
    private Tween mover;

    public override void Init()
    {
        body = GetComponent<Rigidbody>();
        initLocalPos = body.transform.localPosition;
        initGlobalPos = transform.parent.position;
        Move();
    }
    
    public void Move() {
        if (mover != null) {
            mover.Kill();
            mover = null;
        }

        localX = minX;
        // The leg duration is drawn once per call: timeAnim 3 and bias 1 give a duration between 2
        // and 4 seconds, used for every leg.
        mover = DOTween
            .To(() => localX, a => localX = a, maxX, timeAnim + Random.Range(-timeAnimRndBias, timeAnimRndBias))
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo)
            .OnUpdate(() => {
                body.MovePosition(transform.parent.position + new Vector3(localX, 0f, 0f));
            });   
    }

    public override void OnDisable() {
        if (mover != null) {
            mover.Kill();
            mover = null;
        }
    }

    public override void OnEnable() {
        Init();
        Move();
    }
}
