/*
 * Drives each game run through a state machine with Idle, Start, Run, Finish and Undefined states,
 * and links it to the player bottle. The bottle's status stream feeds distance into the injected
 * ProgressChecker only while in Run. The bottle's land event, raised when it dies, ends the run as
 * a loss, while FinishRoom ends it as a win. Every state change is republished with its old and
 * new state through StateChangeAsObservable. At start the controller either waits for the consent
 * dialog or immediately chooses between starting the play timer and asking for the player's age.
 */
using UniRx;
using UnityEngine;
using Zenject;

public class GameController : MonoBehaviour
{
    public enum State
    {
        Idle,
        Start,
        Run,
        Finish,
        Undefined,
    }

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened controller and is null before any
    /// instance has woken.
    /// </summary>
    public static GameController Instance { get; private set; }

    [SerializeField] private PlayerBottleManager _playerBottle;
    [SerializeField] private LevelsControl _levels;
    [Inject] private ProgressChecker _progressChecker;


    public bool IsWon { get; private set; }
    public ProgressChecker ProgressChecker => _progressChecker;

    private bool canJump;

    public struct StateChange
    {
        public State oldState;
        public State newState;
    }

    private MonsterLove.StateMachine.StateMachine<State> fsm;
    private Subject<StateChange> subjStateChange;

    private void Awake()
    {
        Instance = this;

        // Initialize(this) lets the MonsterLove state machine find handlers by naming convention,
        // so methods such as Start_Enter and Finish_Enter run when their state is entered.
        fsm = MonsterLove.StateMachine.StateMachine<State>.Initialize(this);

        subjStateChange = new Subject<StateChange>();

        // Subscribed before any state change, so the Undefined entry made in Start is already
        // published.
        fsm.Changed += Fsm_Changed;

        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = false;
    }

    private void Start()
    {
        fsm.ChangeState(State.Undefined);

        _playerBottle.OnPlayerLand += OnPlayerBottleLand;
        // The bottle publishes status every frame, but BottleStatusUpdate drops it unless the
        // state is Run.
        _playerBottle.PlayerStatusAsObservable().Subscribe((status) => BottleStatusUpdate(status));

        canJump = true;
        NSGameData.GameData.Instance.Save();
        // On first boot the age check is put off until the consent dialog reports it was shown;
        // otherwise it starts right away.
        if (StateGameManager.Instance.FirstBoot) UiScreenHello.OnConsentDialogShownEvent += () => StartCoroutine(ChinaStartScreen());
        else StartCoroutine(ChinaStartScreen());
    }

    public void SetStatusUndefind()
    {
        fsm.ChangeState(State.Undefined);
    }

    System.Collections.IEnumerator ChinaStartScreen()
    {


        // GetInt returns 0 when the key is missing, so a player who was never asked sees the age
        // window; a stored value above 1 counts as already answered.
        int age = PlayerPrefs.GetInt("ID");
        yield return new WaitForEndOfFrame();

        if (age > 1) // asking for age before
        {
            Timer.Instance.StartTimer();

        }
        else
        {
            UIController.ShowWindow(EUIType.ChinaID);
        }
    }

    private void BottleStatusUpdate(PlayerBottleManager.BottleStatus status)
    {
        if (State.Run != fsm.State) { return; }

        _progressChecker.UpdateProgress(status.travelledDistance);        
    }

    public void FinishRoom()
    {
        // Guarding on IsWon makes a repeated call do nothing, so Finish is entered once per win.
        if (IsWon) { return; }

        IsWon = true;
        fsm.ChangeState(State.Finish);
    }

    /// <summary>
    /// fsm.LastState is read inside the Changed handler, so it reports the state that was just
    /// left.
    /// </summary>
    private void Fsm_Changed(State obj)
    {
        subjStateChange.OnNext(new StateChange
        {
            newState = obj,
            oldState = fsm.LastState,
        });
    }

    public System.IObservable<StateChange> StateChangeAsObservable()
    {
        return subjStateChange;
    }

    #region State Machine

    private void Undefined_Enter()
    {
    }

    private void Start_Enter()
    {
        // Resetting IsWon here is what lets FinishRoom and OnPlayerBottleLand act again in the
        // next run.
        IsWon = false;
        _progressChecker.Init();

        // Start passes straight on to Run after reinitializing progress, so one RunGame call
        // begins play.
        fsm.ChangeState(GameController.State.Run);
    }

    private void Run_Enter()
    {
        Debug.Log("[GPC] Eneering run state...");
    }

    private void Finish_Enter()
    {
        Debug.Log("[GPC] FInish... isWon:" + IsWon);

        if (IsWon) SFX.LevelDone();
        else SFX.LevelLose();
        if (IsWon) AppAnalytics.LevelFinish();
        else AppAnalytics.LevelFailed();
    }

    private void Die_Enter()
    {
        Debug.Log("Died....");
    }

    #endregion

    private void OnDestroy()
    {
        _playerBottle.OnPlayerLand -= OnPlayerBottleLand;
    }

    private void OnPlayerBottleLand()
    {
        // A death after the room is already won is ignored, so the win result and its sound and
        // analytics stand.
        if (IsWon) { return; }

        // Otherwise the crash counter grows and Finish is entered with IsWon false, which plays
        // the lose sound and reports a failed level.
        StateGameManager.Instance.SessionCrashed ++;

        IsWon = false;
        fsm.ChangeState(State.Finish);
    }

    public void RunGame()
    {
        fsm.ChangeState(State.Start);
    }

    public void Backdrop_PointerDown()
    {
        // Taps reach the bottle only in Run, and each accepted tap also unfreezes the tutorial.
        if (!canJump) { return; }
        if (fsm.State == State.Run)
        {
            _playerBottle.Punch();
            UITutorial.Unfreeze();
        }
    }
}
