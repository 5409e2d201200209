/*
 * Slides a rigidbody sideways with DOTween. It makes one eased pass from its current local X to
 * maxX over firstPathTime, then moves back and forth without end between that point and minX, each
 * leg taking secondPathTime. Each update writes the parent's world position plus localX on the
 * world X axis through MovePosition. Init also sets the X scale of an optional hand transform from
 * game progress, and Player contact plays the vacuum sound.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class EraserMove : InteractPrimitive
{
    public float minX = -0.5f;
    public float maxX = 0.5f;
    public float firstPathTime = 2f;
    public float secondPathTime = 4f;

    public readonly Mode mode = Mode.HorizontalMove;

    [SerializeField] private Transform cleanerHand;
    
    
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
        ChangePaleSize();
        Move();
    }

    private void ChangePaleSize()
    {
        if (cleanerHand == null)
        {
            return;
        }

        var scale = cleanerHand.localScale;
        // Thresholds are checked from the top: a ProgressLvl of 70 gives width 1, 45 gives 1.5,
        // and anything under 40 leaves the scale untouched.
        if (NSGameData.GameData.Instance.ProgressLvl >= 60)
        {
            scale.x = 1f;
        }
        else if (NSGameData.GameData.Instance.ProgressLvl >= 40)
        {
            scale.x = 1.5f;
        }
        
        cleanerHand.localScale = scale;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            SFX.Vacuum();
        }
    }

    public void Move() {
        // Killing the old tween first means repeated calls, such as Init followed by Move in
        // OnEnable, leave only one tween driving the body.
        if (mover != null) {
            mover.Kill();
            mover = null;
        }

        localX = transform.localPosition.x;
        mover = DOTween
            .To(() => localX, a => localX = a, maxX, firstPathTime)
            .SetEase(Ease.InOutSine)
            .OnStart(() => { })
            .OnUpdate(() => {
                body.MovePosition(transform.parent.position + new Vector3(localX, 0f, 0f));
            })
            .OnComplete(() => {
                // The looping leg starts from where the body ended up, not from a fixed value.
                localX = transform.localPosition.x;
                mover = DOTween
                    .To(() => localX, a => localX = a, minX, secondPathTime)
                    .SetEase(Ease.InOutSine)
                    .SetLoops(-1, LoopType.Yoyo)
                    .OnUpdate(() => {
                        body.MovePosition(transform.parent.position + new Vector3(localX, 0f, 0f));
                    });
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
