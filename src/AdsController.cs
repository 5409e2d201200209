using System;
using UnityEngine;

/// <summary>
/// The game's rewarded-ad entry point over RewardVideoAds: starts loading, reports a ready ad,
/// shows it and pays its reward once.
/// </summary>
public class AdsController : MonoBehaviour
{
    public static AdsController Instance { get; private set; }

    public event Action OnRewardedLoaded;

    private Action pendingReward;
    private Action pendingClose;
    private bool wasLoaded;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        RewardVideoAds.Instance.OnAdClosed += OnAdClosed;
        RewardVideoAds.Instance.LoadRewardVideoAd();
    }

    private void Update()
    {
        // RewardVideoAds sets its flags after raising its events, so readiness is watched here.
        bool loaded = RewardVideoAds.Instance.IsLoaded();
        if (loaded && !wasLoaded)
        {
            OnRewardedLoaded?.Invoke();
        }
        wasLoaded = loaded;
    }

    public void ShowRewarded(Action onReward, Action onClose, Action onStart, Action onCancel)
    {
        if (!RewardVideoAds.Instance.IsLoaded())
        {
            onCancel?.Invoke();
            return;
        }
        pendingReward = onReward;
        pendingClose = onClose;
        onStart?.Invoke();
        RewardVideoAds.Instance.isRewardedPlaying = true;
        RewardVideoAds.Instance.ShowRewardVideoAd();
    }

    // RewardVideoAds.OnRewarded calls this when the video has earned its reward.
    public void ReceiveVideoReward()
    {
        Action reward = pendingReward;
        pendingReward = null;
        reward?.Invoke();
    }

    private void OnAdClosed()
    {
        Action close = pendingClose;
        pendingClose = null;
        close?.Invoke();
    }
}
