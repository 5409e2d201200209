/*
 * Drives a Tencent.GDT reward video ad through a scene singleton that forwards every SDK callback
 * as a C# event. The nested listener raises the matching event on Instance and sets isLoaded or
 * isCached, and IsLoaded requires both. The first LoadRewardVideoAd subscribes
 * AdsController.Instance.ReceiveVideoReward to OnRewarded and a reload to OnAdClosed.
 * ShowRewardVideoAd clears the flags and shows the current object, and regaining application focus
 * while isRewardedPlaying is set triggers a reload.
 */
using System;
using UnityEngine;
using Tencent.GDT;

public class RewardVideoAds : MonoBehaviour
{
    /// <summary>
    /// Replaced on each load and never nulled after ShowAD, so the null check in ShowRewardVideoAd
    /// is hit only before the first load.
    /// </summary>
    private RewardVideoAd rewardVideoAd;
    RewardVideoAdListener rewardVideoAdListener = new RewardVideoAdListener();

    /// <summary>
    /// Set by OnAdLoaded; isCached is set by OnVideoCached. ShowRewardVideoAd clears both.
    /// </summary>
    public bool isLoaded;
    public bool isCached;

    /// <summary>
    /// Public; this class only reads and clears it, in OnApplicationFocus.
    /// </summary>
    public bool isRewardedPlaying;
    public static RewardVideoAds Instance{ get; private set; }

    public bool IsLoaded()
    {
        // Both callbacks must have arrived: for example, loaded but not yet cached returns false.
        if (isCached && isLoaded)
        {
            return true;
        }
        return false;
    }

    private sealed class RewardVideoAdListener : IRewardVideoAdListener
    {
        public void OnAdLoaded()
        {
            // The event fires before the flag is set, so a handler that calls IsLoaded here still
            // sees the old value.
            Instance.OnAdLoaded?.Invoke();
            Instance.isLoaded = true;

            Debug.Log("OnAdLoaded Rewarded");
        }

        public void OnVideoCached()
        {
            // Same order as OnAdLoaded: subscribers run before isCached becomes true.
            Instance.OnVideoCached?.Invoke();
            Instance.isCached = true;
            Debug.Log("OnVideoCached");
        }

        public void OnAdShown()
        {
            Instance.OnAdShown?.Invoke();
            Debug.Log("OnAdShown");
        }

        public void OnAdExposured()
        {
            Instance.OnAdExposured?.Invoke();
            Debug.Log("OnAdExposured");
        }

        public void OnRewarded()
        {
            Instance.OnRewarded?.Invoke();
            Debug.Log("OnRewarded");
        }

        public void OnAdClicked()
        {
            Instance.OnAdClicked?.Invoke();
            Debug.Log("OnAdClicked");
        }

        public void OnVideoCompleted()
        {
            Instance.OnVideoCompleted?.Invoke();
            Debug.Log("OnVideoCompleted");
        }

        public void OnAdClosed()
        {
            Instance.OnAdClosed?.Invoke();
            Debug.Log("OnAdClosed");
        }

        public void OnError(AdError error)
        {
            // Forwarded to subscribers before logging; no reload happens from this callback within
            // this class.
            Instance.OnError?.Invoke(error);
            int errorCode = error.GetErrorCode();
            string errorMessage = error.GetErrorMsg();
            Debug.Log("OnError" + errorMessage + "Error_Code:" + errorCode);
        }
    }

    public event Action OnAdLoaded;
    public event Action OnVideoCached;
    public event Action OnAdShown;
    public event Action OnAdExposured;
    public event Action OnRewarded;
    public event Action OnAdClicked;
    public event Action OnVideoCompleted;
    public event Action OnAdClosed;
    public event Action<AdError> OnError;

    void Awake()
    {
        Instance = this;
    }

    public void InitializeRewardedAds()
    {
        // AdsController.Instance must already exist on the first load, because the delegate binds
        // to that object here.
        OnRewarded += AdsController.Instance.ReceiveVideoReward;
        // Each close builds and loads a new ad object.
        OnAdClosed += LoadRewardVideoAd;
    }

    /// <summary>
    /// Never changed here, so SetVideoMuted always receives false.
    /// </summary>
    bool volumeOn = true;

    #region OnApplicationFocus
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            // On regaining focus with the flag set, the flag is cleared and a fresh ad is loaded.
            if (isRewardedPlaying)
            {
                isRewardedPlaying = false;
                LoadRewardVideoAd();
            }
        }
    }
    #endregion

    bool initiated = false;
    public void LoadRewardVideoAd()
    {
        rewardVideoAd = null;
        // A new ad object is built for every load, using the reward position id from Constants.
        rewardVideoAd = new RewardVideoAd(Constants.rewardVideoPosId);
        rewardVideoAd.SetListener(rewardVideoAdListener);
        rewardVideoAd.SetVideoMuted(!volumeOn);
        if (!initiated)
        {
            initiated = true;
            InitializeRewardedAds();
        }
        rewardVideoAd.LoadAd();
    }

    /// <summary>
    /// Same steps as LoadRewardVideoAd after logging the error; its signature matches the OnError
    /// event.
    /// </summary>
    public void LoadRewardVideoAdOnError(AdError error)
    {
        Debug.LogError(error);
        rewardVideoAd = null;
        rewardVideoAd = new RewardVideoAd(Constants.rewardVideoPosId);
        rewardVideoAd.SetListener(rewardVideoAdListener);
        rewardVideoAd.SetVideoMuted(!volumeOn);
        if (!initiated)
        {
            initiated = true;
            InitializeRewardedAds();
        }
        rewardVideoAd.LoadAd();
    }

    public void ShowRewardVideoAd()
    {
        if (rewardVideoAd == null)
        {
            string message = "Before load rewardVideoAd";
            // Clearing both flags before reloading keeps IsLoaded false until both load callbacks
            // arrive again.
            if (isLoaded || isCached)
            {
                isLoaded = false;
                isCached = false;
                message = "Wait Until rewardVideoAd will be loaded";
                LoadRewardVideoAd();
            }
            Debug.LogError(message);
            Debug.unityLogger.Log(Constants.tagForLog, message);

            return;
        }

        // The flags are cleared before ShowAD, so IsLoaded is false during playback; the next load
        // follows OnAdClosed.
        isLoaded = false;
        isCached = false;
        Debug.unityLogger.Log(Constants.tagForLog, "rewardad ecpmlevel=" + rewardVideoAd.GetECPMLevel());
        rewardVideoAd.ShowAD();
    }

}
