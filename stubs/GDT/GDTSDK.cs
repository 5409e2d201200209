// Stand-in for the Tencent GDT ad SDK (Tencent.GDT + GDTSDKGenaral; no network, nothing drawn): ads answer
// LoadAd and Show through their listener on the next frame, as the native SDK's callbacks come later.
// A load fails while the device's network is unreachable; showing an ad that is not loaded fails.
using System;
using System.Collections.Generic;
using GDTSDKGenaral;
using Tencent.GDT;
using UnityEngine;

namespace GDTSDKGenaral
{
    // Hidden object that hands the SDK's answers to the game one frame after they were posted.
    internal class CallbackRunner : MonoBehaviour
    {
        private static CallbackRunner runner;
        private readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();

        internal static void Post(params Action[] callbacks)
        {
            if (runner == null)
            {
                runner = new GameObject("GDTSDK Callbacks").AddComponent<CallbackRunner>();
            }
            foreach (var callback in callbacks)
            {
                runner.pending.Add(new KeyValuePair<int, Action>(Time.frameCount, callback));
            }
        }

        internal static void Load(Action onLoaded, Action<AdError> onError)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Post(() => onError(new AdError(3001, "Network error: no connection")));
            }
            else
            {
                Post(onLoaded);
            }
        }

        private void Update()
        {
            var due = pending.FindAll(p => p.Key < Time.frameCount);
            pending.RemoveAll(p => p.Key < Time.frameCount);
            foreach (var p in due)
            {
                p.Value();
            }
        }
    }
}

namespace Tencent.GDT
{
    public class AdError
    {
        private readonly int code;
        private readonly string message;

        internal AdError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public int GetErrorCode() => code;

        public string GetErrorMsg() => message;

        public override string ToString() => "AdError " + code + ": " + message;
    }

    public interface IRewardVideoAdListener
    {
        void OnAdLoaded();
        void OnVideoCached();
        void OnAdShown();
        void OnAdExposured();
        void OnRewarded();
        void OnAdClicked();
        void OnVideoCompleted();
        void OnAdClosed();
        void OnError(AdError error);
    }

    public interface IUnifiedInterstitialAdListener
    {
        void OnAdLoaded();
        void OnError(AdError error);
        void OnAdShown();
        void OnAdExposured();
        void OnAdClicked();
        void OnAdLeaveApp();
        void OnAdClosed();
        void OnVideoCached();
        void OnVideoInit();
        void OnVideoLoading();
        void OnVideoStarted();
        void OnVideoPaused();
        void OnVideoCompleted();
        void OnVideoError();
        void OnVideoDetailPageShown();
        void OnVideoDetailPageClosed();
    }

    public class RewardVideoAd
    {
        private readonly string posId;
        private IRewardVideoAdListener listener;
        private bool muted;
        private bool loaded;

        public RewardVideoAd(string posId)
        {
            // The placement ID is only kept here, and loading ignores it. The real SDK asks for an
            // ad for this placement.
            this.posId = posId;
        }

        public void SetListener(IRewardVideoAdListener listener) => this.listener = listener;

        /// <summary>
        /// The flag is only stored, because nothing here plays sound. The real SDK mutes the
        /// video's audio.
        /// </summary>
        public void SetVideoMuted(bool muted) => this.muted = muted;

        // No ad server here, so no eCPM level is known.
        public string GetECPMLevel() => null;

        public void LoadAd()
        {
            var l = listener;
            loaded = false;
            CallbackRunner.Load(() => { loaded = true; l.OnAdLoaded(); l.OnVideoCached(); }, l.OnError);
        }

        public void ShowAD()
        {
            var l = listener;
            if (!loaded)
            {
                CallbackRunner.Post(() => l.OnError(new AdError(4014, "Ad not loaded")));
                return;
            }
            loaded = false;
            // All five answers come on the same next frame, so the game gets the reward and the
            // close with no video in between. The real SDK sends these as the player watches and
            // then closes the ad.
            CallbackRunner.Post(l.OnAdShown, l.OnAdExposured, l.OnVideoCompleted, l.OnRewarded, l.OnAdClosed);
        }
    }

    public class UnifiedInterstitialAd
    {
        private readonly string posId;
        private IUnifiedInterstitialAdListener listener;
        private bool loaded;

        public UnifiedInterstitialAd(string posId)
        {
            this.posId = posId;
        }

        public void SetListener(IUnifiedInterstitialAdListener listener) => this.listener = listener;

        // No ad server here, so no eCPM level is known.
        public string GetECPMLevel() => null;

        public void LoadAd()
        {
            var l = listener;
            loaded = false;
            CallbackRunner.Load(() => { loaded = true; l.OnAdLoaded(); }, l.OnError);
        }

        public void Show()
        {
            var l = listener;
            if (!loaded)
            {
                CallbackRunner.Post(() => l.OnError(new AdError(4014, "Ad not loaded")));
                return;
            }
            loaded = false;
            CallbackRunner.Post(l.OnAdShown, l.OnAdExposured, l.OnAdClosed);
        }
    }
}
