/*
 * Keeps the player's persistent state in one serializable object: progress, settings flags,
 * currency, VIP and no-ads flags, the chosen skin and one state per skin. Instance loads the
 * object lazily from PlayerPrefs, and Load adds any missing skin states. Setters and currency
 * methods raise events so listeners react to changes. Only AddCurrency, MinusCurrency and HideAds
 * call Save. The property setters, VipOff, SetPlayerLockStatus and AddShowedAdsOlayer leave saving
 * to whoever calls Save later.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NSGameData
{
    /// <summary>
    /// The saved game state: one JSON object in PlayerPrefs under <see cref="Key"/>, loaded on
    /// first use of Instance and written by Save.
    /// </summary>
    [Serializable]
    public class GameData
    {
        public const string Key = "GameData";
        private static GameData instance;
        /// <summary>
        /// The first read runs Load; later reads return the same object until the process ends.
        /// </summary>
        public static GameData Instance => instance ?? (instance = Load());

        public event Action<int> OnAddGems;
        public event Action<int> OnDeductGems;
        public event Action<int> OnChangeGems;
        public event Action<bool> OnVipModeChanged;
        public event Action<bool> OnChangeVip;
        public event Action OnDisableAds;
        public event Action OnSoundStateChanged;
        public event Action OnCurrentPlayerChanged;

        public int progressLvl;
        public LevelsControl.RoomType LastRoomType;
        public int Played;
        public bool VibroEnabled = true;
        public bool RateShowed;
        public bool Rated;
        public bool AnaliticsAllowed = true;
        public bool AdsAllowed = true;
        public bool ShopVisited;
        public bool MapNotification = true;
        public List<PlayerStateData> bottlesStates = new List<PlayerStateData>();
        /// <summary>
        /// Private but serialized, so JsonUtility writes them to the save, while other code reads
        /// them through the properties below. vipGems changes only through AddCurrency and
        /// MinusCurrency.
        /// </summary>
        [SerializeField] private int vipGems;
        [SerializeField] private bool isVip;
        [SerializeField] private bool vipEnabled = true;
        [SerializeField] private bool isNoAds;
        [SerializeField] private bool soundEnabled = true;
        [SerializeField] private EPlayerType currentPlayer = EPlayerType.BottleDefault;

        // Not saved: counts the levels won since the game started.
        public int GamesInSession { get; set; }
        // True when no save existed when this data was loaded.
        internal bool FirstStart { get; private set; }

        public int ProgressLvl { get => progressLvl; set => progressLvl = value; }
        public int VipGems => vipGems;
        public bool IsVip => isVip;
        public bool IsNoAds => isNoAds;

        /// <summary>
        /// The event argument comes from StateGameManager.Instance.IsVipOn, not from the new value,
        /// so that instance must exist whenever this value actually changes.
        /// </summary>
        public bool VipEnabled
        {
            get => vipEnabled;
            set
            {
                // Setting the same value returns early, so listeners only hear real changes; the
                // other setters follow the same rule.
                if (vipEnabled == value) { return; }
                vipEnabled = value;
                OnVipModeChanged?.Invoke(StateGameManager.Instance.IsVipOn);
            }
        }

        public bool SoundEnabled
        {
            get => soundEnabled;
            set
            {
                if (soundEnabled == value) { return; }
                soundEnabled = value;
                OnSoundStateChanged?.Invoke();
            }
        }

        public EPlayerType CurrentPlayer
        {
            get => currentPlayer;
            set
            {
                if (currentPlayer == value) { return; }
                currentPlayer = value;
                OnCurrentPlayerChanged?.Invoke();
            }
        }

        /// <summary>
        /// With no save, a new object keeps the field defaults, such as sound and vibration on and
        /// the default skin chosen. Either way, the skin loop below runs.
        /// </summary>
        private static GameData Load()
        {
            bool saved = PlayerPrefs.HasKey(Key);
            GameData data = saved ? JsonUtility.FromJson<GameData>(PlayerPrefs.GetString(Key)) : new GameData();
            data.FirstStart = !saved;
            // One state per skin; skins added after the save get theirs here, locked.
            foreach (EPlayerType type in Enum.GetValues(typeof(EPlayerType)))
            {
                // A save holding states for the default skin and two others gets new entries for
                // every remaining skin except NoneBottle. Only the default skin is added unlocked.
                if (type != EPlayerType.NoneBottle && data.GetPlayerStateData(type) == null)
                {
                    data.bottlesStates.Add(new PlayerStateData { type = type, isUnlocked = type == EPlayerType.BottleDefault });
                }
            }
            return data;
        }

        public void Save()
        {
            PlayerPrefs.SetString(Key, JsonUtility.ToJson(this));
            PlayerPrefs.Save();
        }

        // Currency changes are saved at once, so earned gems survive a quit.
        public void AddCurrency(int amount)
        {
            // Nothing checks the balance, so callers must check VipGems first. Deducting 8 from 5
            // in MinusCurrency leaves -3. Saving comes before the events, so listeners see a value
            // that is already stored.
            vipGems += amount;
            Save();
            OnAddGems?.Invoke(amount);
            OnChangeGems?.Invoke(vipGems);
        }

        public void MinusCurrency(int amount)
        {
            vipGems -= amount;
            Save();
            OnDeductGems?.Invoke(amount);
            OnChangeGems?.Invoke(vipGems);
        }

        /// <summary>
        /// Raises OnChangeVip but does not save.
        /// </summary>
        public void VipOff()
        {
            isVip = false;
            OnChangeVip?.Invoke(false);
        }

        public void HideAds()
        {
            isNoAds = true;
            Save();
            OnDisableAds?.Invoke();
        }

        /// <summary>
        /// Returns null for a type with no state. After Load that is only NoneBottle, since every
        /// other skin gets an entry.
        /// </summary>
        public PlayerStateData GetPlayerStateData(EPlayerType type)
        {
            return bottlesStates.Find(s => s.type == type);
        }

        public bool IsPlayerUnlocked(EPlayerType type)
        {
            PlayerStateData state = GetPlayerStateData(type);
            return state != null && state.isUnlocked;
        }

        public void SetPlayerLockStatus(EPlayerType type, bool isUnlocked)
        {
            // Throws for a type with no state, such as NoneBottle.
            GetPlayerStateData(type).isUnlocked = isUnlocked;
        }

        // Counts one more rewarded ad watched for the skin and returns the new count.
        public int AddShowedAdsOlayer(EPlayerType type)
        {
            // Pre-increment, so a skin at 2 ads is stored and returned as 3.
            return ++GetPlayerStateData(type).adsShowed;
        }

        // Levels played in the room: negative while it is locked; all progress for Undefined.
        public int GetRoomProgress(LevelsControl.RoomType roomType)
        {
            if (roomType == LevelsControl.RoomType.Undefined)
            {
                return ProgressLvl;
            }
            // If LEVELS_TO_UNLOCK_NEXT_ROOM were 5, a room at index 2 with progress 7 would give 7
            // - 10 = -3. A room missing from ROOM_SEQUENCE gets index -1, which adds one step
            // instead.
            return ProgressLvl - GamePresets.ROOM_SEQUENCE.IndexOf(roomType) * GamePresets.LEVELS_TO_UNLOCK_NEXT_ROOM;
        }
    }

    /// <summary>
    /// One per skin in bottlesStates, matched by type; adsShowed counts rewarded ads watched for
    /// that skin.
    /// </summary>
    [Serializable]
    public class PlayerStateData
    {
        public EPlayerType type;
        public bool isUnlocked;
        public int adsShowed;
    }
}
