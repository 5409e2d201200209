/*
 * Controls the player's bottle: each Punch launches it with a configured velocity and a scripted
 * flip, and collisions decide whether it lands or shatters. While it is airborne, FixedUpdate
 * applies its own gravity, caps upward speed and turns the body along an angle computed from the
 * time since the kick. A contact with an upward-facing surface ends the flight. A small state
 * machine tracks Grounded and Died, and entering Died raises OnPlayerLand and swaps the model for
 * a shattered copy. Each Update publishes, through PlayerStatusAsObservable, the furthest x
 * distance from the respawn point and whether the bottle is landed.
 */
using MonsterLove.StateMachine;
using UniRx;
using UnityEngine;

public class PlayerBottleManager : MonoBehaviour
{
    public struct BottleStatus
    {
        public float travelledDistance;
        public bool isLanded;
    }

    public delegate void PlayerLandDelegate();

    public event PlayerLandDelegate OnPlayerLand;

    /// <summary>
    /// Counts landings since the last reset: ResetAtPosition zeroes it, and each accepted landing
    /// contact adds one.
    /// </summary>
    public int TotalLanded { get; private set; }

    public bool StillPlaying => _stillPlaying;

    /// <summary>
    /// NewWayUpdate raises values of 1 or less to 1, so only larger values change how fast the flip
    /// turns.
    /// </summary>
    public void SetSpeedMultiplier(float v)
    {
        speedKoeff = v;
    }

    public void SetOvershootMultiplier(float v)
    {
        overshootTimeKoeff = v;
    }

    public enum State
    {
        Grounded,
        InAir,
        Died,
        Undefined,
    }

    [SerializeField] private Rigidbody body = default;
    [SerializeField] private Transform modelRoot = default;
    [SerializeField] private ShatteredBottleController ShatteredPrefab = default;
    ShatteredBottleController shatteredRoot = default;
    [SerializeField] private Collider collider;
    [SerializeField] private BoxCollider box = default;

    [SerializeField] public float firstKickPower = 1f;
    [SerializeField] public Vector3 firstKickVector = new Vector3(2.615f, 11.138f, 0);

    [SerializeField] public float secondKickPower = 1f;
    [SerializeField] public Vector3 secondKickVector = new Vector3(2.615f, 11.138f, 0);

    /// <summary>
    /// Converted to radians in Punch and used as the body's maxAngularVelocity.
    /// </summary>
    [SerializeField] private float torqPower = -720;
    /// <summary>
    /// Number of kicks allowed before landing; further punches are refused unless the bottle is
    /// airborne yet almost motionless.
    /// </summary>
    [SerializeField] public int flips = 2;
    /// <summary>
    /// Stretches the rotation time beyond the time to the apex, so the flip finishes during the
    /// fall.
    /// </summary>
    [SerializeField] public float overshootTimeKoeff = 1.6f;
    /// <summary>
    /// Used only while airborne; otherwise the body gets a fixed 9.8 instead.
    /// </summary>
    [SerializeField] public float gravity = 25.082f;
    [SerializeField] public float speedKoeff = 1;

    private bool _stillPlaying = false;
    private bool stabilizeArmed = false;
    private int jumps = 0;
    private float tmpAngle = 0;

    [SerializeField] private PlayersSettings _playersSettings;
    [SerializeField] private TrailRenderer trail = default;

    private float jumpTimer = 0;
    private float jumpHalfTime = 0;
    private float startAngle = 0;
    private float finishAngle = 0;
    private float startX;

    /// <summary>
    /// Both start far from any real frame number, so early contacts are not taken as coming right
    /// after a kick or as a second contact in the same frame.
    /// </summary>
    int lastKickFrame = -999;
    int lastCollideFrame = -999;

    private StateMachine<State> fsm;

    public static PlayerBottleManager Instance { get; private set; }
    /// <summary>
    /// Reads the live state through the latest instance, so it throws if no bottle has awakened
    /// yet.
    /// </summary>
    public static State ActiveState => Instance.fsm.State;

    private void Awake()
    {
        Instance = this;
        subjBottleStatus = new Subject<BottleStatus>();
        fsm = StateMachine<State>.Initialize(this);
        // In Undefined, both FixedUpdate and Update return at once; the bottle leaves that state
        // when ResetAtPosition moves it to Grounded.
        fsm.ChangeState(State.Undefined);

        NSGameData.GameData.Instance.OnCurrentPlayerChanged += UpdatePlayerObj;

        // One shattered copy is created up front and reused: it is hidden on reset and shown at
        // the bottle's pose when it dies.
        shatteredRoot = Instantiate(ShatteredPrefab);
    }

    private void Start()
    {
        UpdatePlayerObj();
    }

    #region State
    private void Died_Enter()
    {
        Debug.Log("Bottle died");
        // The event is raised first, so GameController ends the run; then the body's velocity is
        // cleared and it is given a random tumble of up to 150 on each axis.
        OnPlayerLand?.Invoke();
        body.velocity = Vector3.zero;
        float roll = 150;
        body.angularVelocity = new Vector3(
            UnityEngine.Random.Range(-roll, roll),
            UnityEngine.Random.Range(-roll, roll),
            UnityEngine.Random.Range(-roll, roll));
    }
    #endregion

    private float NormClpAngle(float a)
    {
        // C#'s % keeps the sign of the dividend, so negatives are shifted up: -30 stays -30 after
        // the modulo and the loop makes it 330.
        a = a % 360;
        while (a < 0) a = a + 360;
        return a;
    }

    private float ClpAngle(float a)
    {
        a = a % 360;
        return a;
    }

    private Vector3 GetVelocity(int jumpNumber)
    {
        // Only jump 1 uses the first kick; every other jump number uses the second.
        if (jumpNumber == 1) return firstKickVector * firstKickPower;
        return secondKickVector * secondKickPower;
    }

    public void ResetPlayerJumps()
    {
        jumps = 0;
    }

    private void FixedUpdate()
    {
        if (fsm.State == State.Undefined) { return; }
        if (_stillPlaying)
        {
            body.AddForce(0, -gravity, 0, ForceMode.Acceleration);
            var velocity = body.velocity;
            // Punch has already incremented jumps, so this is the current jump's kick; any upward
            // speed above its y is cut back, so with the default first kick nothing rises faster
            // than 11.138.
            var resultVelocity = GetVelocity(jumps);
            if (velocity.y > resultVelocity.y)
            {
                Debug.LogWarning("Catched vy as " + velocity.y);
                velocity.y = resultVelocity.y;
            }
            body.velocity = velocity;
        }
        else
        {
            body.AddForce(0, -9.8f, 0, ForceMode.Acceleration);
        }

        NewWayUpdate();

        // An inactive shattered copy means the swap has not happened yet, so this runs once per
        // death; hiding the model and disabling the collider stop further contacts.
        if (fsm.State == State.Died && !shatteredRoot.gameObject.activeSelf)
        {
            float roll = 4;
            float roll2 = 9;
            body.angularVelocity = new Vector3(
                UnityEngine.Random.Range(-roll, -roll2),
                UnityEngine.Random.Range(roll, roll2),
                UnityEngine.Random.Range(-roll, -roll2));

            shatteredRoot.gameObject.SetActive(true);
            shatteredRoot.transform.SetPositionAndRotation(transform.position, transform.rotation);
            SFX.GlassBreak();
            modelRoot.gameObject.SetActive(false);
            collider.enabled = false;
        }
    }

    private float easeIOQuint(float t)
    {
        if (t < 0.5) return 16 * t * t * t * t * t;
        t--;
        return 1 + 16 * t * t * t * t * t;
    }

    private float easeIOQuart(float t)
    {
        if (t < 0.5) return 8 * t * t * t * t;
        t--;
        return 1 - 8 * t * t * t * t;
    }

    private float easeOQuart(float t)
    {
        t--;
        return 1 - (t) * t * t * t;
    }

    private float easeOCubic(float t)
    {
        t--;
        return (t) * t * t + 1;
    }

    float NormalizeAngle()
    {
        return NormClpAngle(-(body.rotation.eulerAngles.z));
    }

    #region states

    public void Died()
    {
        fsm.ChangeState(State.Died);
    }


    private void NewWayUpdate()
    {
        if (_stillPlaying)
        {
            if (speedKoeff <= 1)
            {
                speedKoeff = 1;
            }
            // Raising progress to the power 1/speedKoeff front-loads the turn: with speedKoeff 2
            // the bottle is 0.707 of the way round at half time, and with 1 progress is linear.
            var curJumpTime = Mathf.Pow(jumpTimer / jumpHalfTime, 1 / speedKoeff); //0 to 1
            // Lerp clamps its parameter and jumpTimer is capped at jumpHalfTime, so once the time
            // is up the angle holds at startAngle + finishAngle.
            var angleIO = startAngle + Mathf.Lerp(0, finishAngle, curJumpTime);

            // The timer advances after the angle is computed, so each step applies the angle for
            // the time before it.
            jumpTimer += Time.deltaTime;

            if (jumpTimer > jumpHalfTime)
            {
                jumpTimer = jumpHalfTime;
            }

            // Angles are tracked with clockwise as positive, so the z rotation is negated here,
            // and NormalizeAngle negates it back when reading.
            body.MoveRotation(Quaternion.Euler(0, 0, -angleIO));
        }
    }

    private void WayUpdate()
    {
        if (_stillPlaying && body.velocity.y < 0 && body.angularVelocity.z < 0)
        {
            var angle = NormalizeAngle();
            if (!stabilizeArmed)
            {
                tmpAngle = angle;
                stabilizeArmed = true;
            }

            if (stabilizeArmed && angle < tmpAngle)
            {
                //Corecting angularVelocity to avoid overshooting
                body.angularVelocity = Vector3.zero;
            }
        }
    }
    #endregion

    public void Punch()
    {
        if (fsm.State == State.Died) { return; }

        if (jumps >= flips)
        {
            //Если джампов больше чем фликов то можно прыгать только при определенных условиях
            if (StillPlaying)
            {
                //Если нет скорости по одной оси, то считаем все стабильным и разрешаем прыгать
                if ((body.velocity.sqrMagnitude < 0.0001f))
                {
                    // A speed under 0.01 (squared magnitude under 0.0001) while the bottle is
                    // still marked airborne counts as stuck, so the extra jump goes ahead.
                    Debug.Log("Bottle stucks");
                    //В этом случае разрешаем прыжок
                }
                else
                {
                    //Иначе пока заперщаем
                    return;
                }
            }
            else
            {
                return;
            }
        }

        body.ResetInertiaTensor();

        // jumps counts the kicks already made, so jumps + 1 selects the kick about to happen.
        Vector3 v = GetVelocity(jumps + 1);

        body.velocity = v;
        body.maxAngularVelocity = torqPower * Mathf.Deg2Rad;
        // Rotation time is the time to reach the apex times overshootTimeKoeff: with the defaults,
        // 11.138 / 25.082 ≈ 0.444 s, times 1.6 ≈ 0.711 s.
        jumpHalfTime = Mathf.Abs(v.y / gravity) * overshootTimeKoeff;
        jumpTimer = 0;

        startAngle = NormalizeAngle();
        // This is the turn needed to come back upright: from 300 it is 60, and from 0 it is a full
        // 360.
        finishAngle = 360 - NormalizeAngle();

        // A turn under 90 degrees gets a full extra turn, so 60 becomes 420 and the bottle
        // finishes at 720; a kick while already airborne always adds a turn as well.
        if (finishAngle < 90 || _stillPlaying)
        {
            finishAngle += 360f;
        }

        jumps++;

        // From the next physics step on, FixedUpdate applies the custom gravity and the scripted
        // rotation.
        _stillPlaying = true;
        stabilizeArmed = false;

        currentStatus.isLanded = false;

        // Remembered so that contact with the launch surface in the following frames is not taken
        // as a landing.
        lastKickFrame = Time.frameCount;

        SFX.Jump();
    }


    private void OnCollisionEnter(Collision c)
    {
        // Touching the Ground layer kills the bottle, and Died_Enter then ends the run; the
        // contact still goes through the landing check below.
        if (c.gameObject.layer == LayerMask.NameToLayer("Ground"))
        {
            HapticFeedback.DoHaptic(HapticFeedback.HapticForce.Heavy);
            fsm.ChangeState(State.Died);
        }

        if (Mathf.Abs(lastKickFrame - Time.frameCount) <= 2)
        {
            return;
        }

        Vector3 norm = c.contacts[0].normal;
        // The normal's angle in the x-y plane gives the surface orientation: a floor normal (0, 1)
        // gives 90 and counts as a landing, while wall normals give 0 or 180 and fall outside the
        // 15 to 165 window.
        float angle = Mathf.Atan2(norm.y, norm.x) * Mathf.Rad2Deg;

        if (angle > 15 && angle < 165 && lastCollideFrame != Time.frameCount)
        {
            HapticFeedback.DoHaptic(HapticFeedback.HapticForce.Medium);
            var velocity = body.velocity;
            // Horizontal speed and all spin are dropped, so the bottle stays where it touched
            // down; vertical speed is kept.
            velocity.x = 0;

            body.ResetInertiaTensor();
            body.inertiaTensorRotation = Quaternion.identity;
            body.velocity = velocity;
            body.angularVelocity = Vector3.zero;

            // Landing refills the jump allowance and ends the flight, so the next Punch starts
            // from the first kick.
            jumps = 0;
            _stillPlaying = false;

            currentStatus.isLanded = true;
            TotalLanded++;

            // A ground hit sets Died just above, so the shatter swap can happen within this
            // contact instead of waiting for FixedUpdate.
            if (fsm.State == State.Died)
            {
                float roll = 4;
                float roll2 = 9;
                body.angularVelocity = new Vector3(
                    UnityEngine.Random.Range(-roll, -roll2),
                    UnityEngine.Random.Range(roll, roll2),
                    UnityEngine.Random.Range(-roll, -roll2));

                shatteredRoot.gameObject.SetActive(true);
                shatteredRoot.transform.SetPositionAndRotation(transform.position, transform.rotation);
                SFX.GlassBreak();
                modelRoot.gameObject.SetActive(false);
                collider.enabled = false;
            }

            // Only accepted landings record the frame, so a second upward contact in the same
            // frame is skipped.
            lastCollideFrame = Time.frameCount;
        }
    }

    private Subject<BottleStatus> subjBottleStatus;
    private BottleStatus currentStatus;

    public System.IObservable<BottleStatus> PlayerStatusAsObservable()
    {
        return subjBottleStatus;
    }

    private void UpdateProgress()
    {
        var dist = currentStatus.travelledDistance;

        // travelledDistance only grows: it is the furthest x reached beyond startX, so moving
        // backward never lowers progress.
        if (transform.position.x - startX > dist)
        {
            dist = transform.position.x - startX;
            currentStatus.travelledDistance = dist;
        }

        // isLanded is set again from the flight flag on every publish, overriding the values set
        // in Punch and on landing.
        currentStatus.isLanded = !_stillPlaying;

        subjBottleStatus.OnNext(currentStatus);
    }

    public void RespawnAtPos(Vector3 worldPos)
    {
        // Only a respawn moves the distance origin; ResetAtPosition on its own keeps the previous
        // startX.
        startX = worldPos.x;
        ResetAtPosition(worldPos);
    }

    public void ResetAtPosition(Vector3 worldPos)
    {
        // The trail is switched off during the teleport and cleared before it is re-enabled, so no
        // streak is drawn from the old position.
        trail.enabled = false;
        transform.parent = null;

        // The bottle is placed half its box height above the given point, so worldPos is where its
        // base rests.
        var lyingOffset = Vector3.up * box.size.y * 0.5f;
        var newPos = worldPos + lyingOffset;
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector2.zero;
        body.ResetInertiaTensor();
        body.position = newPos;
        body.rotation = Quaternion.identity;

        transform.position = newPos;

        jumps = 0;
        TotalLanded = 0;

        _stillPlaying = false;

        // Leaving Undefined here turns on the per-frame processing in FixedUpdate and Update.
        fsm.ChangeState(State.Grounded);

        currentStatus.travelledDistance = 0;
        // Publishes the zeroed distance at once, without waiting for the next Update.
        UpdateProgress();

        trail.Clear();
        trail.enabled = true;

        // Undoes any shatter swap left from a previous death.
        shatteredRoot.gameObject.SetActive(false);
        modelRoot.gameObject.SetActive(true);
        collider.enabled = true;
    }

    private void Update()
    {
        if (fsm.State == State.Undefined) { return; }
        UpdateProgress();

        // Holding Left Shift slows time to 1%, and releasing it restores normal speed.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            Time.timeScale = 0.01f;
        }

        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            Time.timeScale = 1.0f;
        }

        // Falling below y = -1 counts as death, even without touching the Ground layer.
        if (fsm.State != State.Died && transform.position.y < -1f)
        {
            fsm.ChangeState(State.Died);
        }
    }

    public void UpdatePlayerObj()
    {
        // Called from Start and whenever the current player changes; if the settings have no data
        // for that player, the old model stays.
        var currentBottleData = _playersSettings.GetPlayerData(NSGameData.GameData.Instance.CurrentPlayer);
        if (currentBottleData != null)
        {
            foreach (Transform child in modelRoot)
            {
                // Destroy takes effect at the end of the frame, so the old and new models briefly
                // exist side by side as children.
                Destroy(child.gameObject);
            }
            var bottleObject = Instantiate(currentBottleData.bottlePrefab, modelRoot);
            var bottleRenderer = bottleObject.GetComponentInChildren<MeshRenderer>();

            var material = bottleRenderer.material;

            // The shattered copy takes the new model's material, so its pieces match the current
            // bottle.
            shatteredRoot.SetMaterial(material);
        }
    }
}
