/*
 * Bobs a rigidbody up and down relative to its parent's world position, using an endless DOTween
 * yoyo of localY between minY and maxY written through MovePosition. Init and OnEnable both call
 * Move, which kills any earlier tween so one loop runs at a time.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class TopBotMover : InteractPrimitive
{
    public float minY = -0.5f;
    public float maxY = 0.5f;
    public float timeAnim = 3f;
    public float timeAnimRndBias = 0.5f;
    
    private Rigidbody body;
    private Vector3 initLocalPos;
    private Vector3 initGlobalPos;
    private float localY;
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

        localY = minY;
        // The duration is drawn once per call: timeAnim 3 and bias 0.5 give each leg between 2.5
        // and 3.5 seconds.
        mover = DOTween
            .To(() => localY, a => localY = a, maxY, timeAnim + Random.Range(-timeAnimRndBias, timeAnimRndBias))
            .SetEase(Ease.InOutSine)
            .SetLoops(-1, LoopType.Yoyo)
            .OnUpdate(() => {
                body.MovePosition(transform.parent.position + new Vector3(0f, localY, 0f));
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
