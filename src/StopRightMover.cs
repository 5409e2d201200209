/*
 * Tilts a shelf once when the Player first touches it. A DOTween drives angle from 0 to angleTurn
 * over timeAnim with an ease-out, and each update sets the body's rotation about Z through
 * MoveRotation. tweenRot is non-null while turning and triggered is set when the turn finishes, so
 * further contacts are ignored until OnDisable clears both and resets the rotation.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class StopRightMover : InteractPrimitive
{
    public float angleTurn = -30f;
    public float timeAnim = 3f;

    private Transform parent;
    private Rigidbody body;
    private Vector3 initLocalPos;
    private Vector3 initGlobalPos;
    private float angle;
    private Tween tweenRot;
    
    private bool triggered;

    public override void Init() {
        body             = GetComponent<Rigidbody>();
        initLocalPos     = body.transform.localPosition;
        initGlobalPos    = transform.parent.position;

        tweenRot = null;
    }

    private void RunPlane()
    {
        angle = 0f;
        tweenRot = DOTween
            .To(() => angle, a => angle = a, angleTurn, timeAnim)
            .SetEase(Ease.OutSine)
            .OnStart(() =>
            {
                SFX.Shelf_2();
            })
            .OnUpdate(() => {
                // Euler(0,0,angle) is an absolute rotation, so any starting tilt is replaced. With
                // angleTurn -30, the shelf ends at -30 degrees about Z.
                body.MoveRotation(Quaternion.Euler(0f, 0f, angle));
            })
            .OnComplete(() =>
            {
                tweenRot      = null;
                triggered     = true;
            });
    }


    private void OnCollisionEnter(Collision collision)
    {
        if (tweenRot != null || triggered)
        {
            return;
        }
             
        if (collision.gameObject.CompareTag("Player"))
        {
            RunPlane();
        }
    }

    /// <summary>
    /// Rotation is reset so a re-enabled shelf starts flat; OnDisable has killed any running turn.
    /// </summary>
    public override void OnEnable()
    {
        Init();
        body.rotation = Quaternion.identity;
        tweenRot = null;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        triggered = false;
        body.rotation = Quaternion.identity;
        tweenRot.Kill();
        tweenRot = null;
    }
}
