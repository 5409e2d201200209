/*
 * Central game flow singleton built on a MonsterLove state machine with MainMenu, GamePlay and
 * GameFinish states. The library calls the State_Enter methods by name, and Fsm_Changed
 * republishes every transition on a UniRx subject for listeners. Start enters MainMenu, which
 * respawns the bottle. A backdrop click in MainMenu moves to GamePlay and launches the bottle.
 * GameController's Finish moves to GameFinish, which counts the session and raises progress on a
 * win. The next-room, restart and reset methods rebuild the level and return to MainMenu or
 * GamePlay. The class also computes rewards, ad and VIP status, and throttles loudspeaker sounds.
 */
using System;
using System.Collections;
using MonsterLove.StateMachine;
using UniRx;
using UnityEngine;
using DarkTonic.MasterAudio;
using NSGameData;

public class StateGameManager : MonoBehaviour {
    public enum State {
        MainMenu,
        GamePlay,
        GameFinish
    }

    public struct StateChange {
        public State oldState;
        public State newState;
    }

    [SerializeField]
    private ShaderVariantCollection lightLagFix;

    [SerializeField]
    private GameController gamePlay;

    [SerializeField]
    private PlayerBottleManager _playerBottle;

    /// <summary>
    /// Indexed by room number in RoomColorizer; each entry holds that room's color palette.
    /// </summary>
    public RoomColorData[] levelColors;

    private StateMachine<State> fsm;

    private Subject<StateChange> subjStateChange;

    [SerializeField]
    private LevelsControl _levels;

    private GameData gameData;

    private bool canJump;

    private static StateGameManager _instance;

    [HideInInspector]
    public int SessionCrashed;

    [HideInInspector]
    public int LevelJumps;

    /// <summary>
    /// Set in Awake, so other objects can read it from their Start.
    /// </summary>
    public static StateGameManager Instance => _instance;
    public bool ResetUsed { get => false; private set { } }

    private bool loudspeakersEnabled = true;
    [SerializeField]
    private AudioClip[] loudspeakerSounds;
    
    /// <summary>
    /// The random chance is rolled again on every read, so two reads in one frame can differ.
    /// </summary>
    public bool NeedRevive =>
        GameSettings.Instance.ReviveEnabled
        && !ResetUsed
        && _playerBottle.TotalLanded >= RemoteSettingsProvider.Instance.TOUCHES_TO_REVIVE
        && UnityEngine.Random.value <= RemoteSettingsProvider.Instance.SECOND_CHANCE_PROBABILITY
        && RewardVideoAds.Instance.IsLoaded();

    public bool FirstBoot { get; private set; }

    private int _sessionsPlayedCount;

    public int SessionsPlayedCount
    {
        get => _sessionsPlayedCount;
        // Every assignment also increments and saves the persistent Played counter, whatever the
        // value.
        set
        {
            _sessionsPlayedCount = value;
            GameData.Instance.Played++;
            GameData.Instance.Save();
        }
    }

    public int CurrencyReward
    {
        get
        {
            int level = GameData.Instance.ProgressLvl;
            int income = 0;
            // Reward tiers: levels 0 to 4 give 25, levels up to 29 give 50, up to 59 give 75, and
            // higher levels give 100. VIP multiplies the tier, so level 10 gives 150 with a factor
            // of 3. Negative levels fall into the 50 tier.
            if (level >= 0 && level < 5)
            {
                income = 25;
            }
            else if (level < 30)
            {
                income = 50;
            }
            else if (level < 60)
            {
                income = 75;
            }
            else
            {
                income = 100;
            }

            if (GameData.Instance.IsVip)
            {
                income *= GamePresets.VIP_LEVEL_UP_REWARD_COEF;
            }

            return income;
        }
    }

    public bool NoAds => GameSettings.Instance.NoAdsEnabled || GameData.Instance.IsNoAds || GameData.Instance.IsVip;

    public bool IsVipOn => GameData.Instance.VipEnabled && GameSettings.Instance.VipModeEnabled && GameData.Instance.IsVip;

    public void PlaySounder()
    {
        if (loudspeakersEnabled)
        {
            // Random.Range with ints excludes the maximum, so the index stays within the array.
            int randomIndex = UnityEngine.Random.Range(0, loudspeakerSounds.Length);
            MasterAudio.PlaySoundAndForget(loudspeakerSounds[randomIndex].name);
            // Blocks further loudspeaker sounds and ducks for 10 seconds, until EnableSounders
            // clears the flag.
            loudspeakersEnabled = false;
            StartCoroutine(EnableSounders());
        }
    }

    public void PlayDuck()
    {
        // Only checks the cooldown; ducking does not start one.
        if (loudspeakersEnabled)
        {
            SFX.Duck();
        }
    }

    IEnumerator EnableSounders()
    {
        yield return new WaitForSeconds(10);
        loudspeakersEnabled = true;
    }


    public void FixLightLag()
    {
        // Warms up the shader variants once; later calls do nothing.
        if (!lightLagFix.isWarmedUp)
        {
            lightLagFix.WarmUp();
        }
    }
    
    private void Awake()
    {
        _instance = this;
        
        fsm = StateMachine<State>.Initialize(this);
        subjStateChange = new Subject<StateChange>();
        // Hooked before Start's first ChangeState, so the initial MainMenu transition is published
        // too.
        fsm.Changed += Fsm_Changed;

        gameData = GameData.Instance;

        gamePlay.StateChangeAsObservable().Subscribe(OnGamePlayChange);
        ResetUsed = false;
        // Played is read before any session is counted, so this is true only on a save with no
        // played sessions.
        FirstBoot = GameData.Instance.Played == 0;

        GameData.Instance.GamesInSession = 0;
    }

    private void OnApplicationPause(bool pause)
    {
    }

    private void OnGamePlayChange(GameController.StateChange stateObj)
    {
        var newState = stateObj.newState;
        switch (newState)
        {
            case GameController.State.Finish:
                fsm.ChangeState(State.GameFinish);
                break;
        }
    }

    private void Fsm_Changed(State obj)
    {
        Debug.Log("[GameManagerFSM] OnChange: " + obj);
        StateChange stateChange =  new StateChange();
        stateChange.newState = obj;
        // fsm.LastState gives the state the machine just left.
        stateChange.oldState = fsm.LastState;
        subjStateChange.OnNext(stateChange);
    }

    public IObservable<StateChange> StateChangeAsObservable()
    {
        return subjStateChange;
    }

    private void Start()
    {
        BonusLevels.Roll();
        fsm.ChangeState(State.MainMenu);
        // The consent screen appears only on first boot, after the menu state is entered.
        if (FirstBoot) UIController.ShowWindow(EUIType.GdprScreen);
        canJump = true;
    }

    public void MainMenu_Enter()
    {
        Debug.Log("Current time scale = " + Time.timeScale);
        StartRoom();
    }

    public void StartRoom()
    {
        ResetUsed = false;
        _levels.RefreshAll();
        _playerBottle.RespawnAtPos(_levels.LastCheckpoint);
        CamTrack.Instance.Place();
    }

    public void GamePlay_Enter()
    {
        Debug.Log("GamePlay_Enter...");
        gamePlay.RunGame();
        AppAnalytics.LevelStart();
        WallTitle.Instance.Hide();
    }

    public void GameFinish_Enter()
    {
        Debug.Log("[StateGameManager] Game finished enter - TIME SCALE == 0");
        SessionsPlayedCount++;
        if (GameController.Instance.IsWon)
        {
            IncreaseRoom();
        }
    }

    public void BackDropClick()
    {
        switch (fsm.State)
        {
            case State.MainMenu:
                PlayStart();
                break;
        }
    }

    public void PlayStart()
    {
        // The state changes before the canJump check, so gameplay starts even when the punch is
        // skipped.
        fsm.ChangeState(State.GamePlay);
        
        if (!canJump)
        {
            return;
        }
        _playerBottle.Punch();
    }

    public void NextRoom()
    {
        ResetUsed = false;
        StartRoom();
        SetStateMain();
    }

    public void IncreaseRoom()
    {
        // For a defined room type, progress always rises. For Undefined it stops at
        // RandomLevelsCount - 1; with 10 random levels it stops at 9.
        if (gameData.LastRoomType != LevelsControl.RoomType.Undefined)
        {
            gameData.ProgressLvl++;
            gameData.GamesInSession++;
            gameData.Save();
        }
        else
        {
            if (gameData.ProgressLvl < LevelsControl.Instance.RandomLevelsCount - 1)
            {
                gameData.ProgressLvl++;
                gameData.GamesInSession++;
                gameData.Save();
            }
        }
    }

    public void DecreaseRoom()
    {
        // Progress never drops below 0, and GamesInSession is left unchanged.
        if (gameData.ProgressLvl > 0)
        {
            gameData.ProgressLvl--;
            gameData.Save();
        }
    }

    public void RoomRestart()
    {
        ResetUsed = false;
        // Unlike RoomReset, this refreshes the level, respawns the bottle and returns to the menu.
        _levels.RefreshLevel();
        _playerBottle.RespawnAtPos(_levels.LastCheckpoint);
        CamTrack.Instance.Place();

        SetStateMain();
    }

    public void RoomReset()
    {
        // Revives in place: the level is revived, the bottle is reset at the checkpoint, and play
        // resumes straight in GamePlay.
        ResetUsed = true;
        _levels.ReviveLevel();
        _playerBottle.ResetAtPosition(_levels.LastCheckpoint);
        CamTrack.Instance.Place();
        
        fsm.ChangeState(State.GamePlay);
    }

    public void SetStateMain()
    {
        fsm.ChangeState(State.MainMenu);
        // Bonus levels are re-rolled each time the menu is entered through this method.
        BonusLevels.Roll();
    }
}
