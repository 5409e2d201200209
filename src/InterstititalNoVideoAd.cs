/*
 * Wraps a Tencent.GDT unified interstitial ad for the no-video position in a scene singleton, in
 * the same shape as the video interstitial. Awake publishes Instance. LoadNoVideoAd overwrites the
 * field with a new ad object, attaches the shared listener and starts loading, and ShowNoVideoAd
 * shows that object and then nulls the field. The listener works only through Instance: OnAdLoaded
 * sets isInterstitialLoaded, and OnAdClosed raises InterstitialOnAdClosed. The first LoadNoVideoAd
 * subscribes LoadInterstitials to that event, so each close leads to a new load once the field is
 * null.
 */
using System;
using UnityEngine;
using Tencent.GDT;

public class InterstititalNoVideoAd : MonoBehaviour
{
    /// <summary>
    /// Overwritten on every load without being cleared first. It is null before the first load
    /// and once shown.
    /// </summary>
    public UnifiedInterstitialAd interstititalNoVideoAd;
    /// <summary>
    /// Becomes true only in the listener's OnAdLoaded; LoadInterstitials, LoadNoVideoAd and
    /// ShowNoVideoAd all reset it to false.
    /// </summary>
    public bool isInterstitialLoaded;

    /// <summary>
    /// Set in Awake; the listener methods dereference it, so an SDK callback arriving before Awake
    /// would fail.
    /// </summary>
    public static InterstititalNoVideoAd Instance{ get; private set; }

    public event Action InterstitialOnAdLoaded;
    public event Action InterstitialOnAdShown;
    public event Action InterstitialOnAdExposured;
    public event Action InterstitialOnAdClicked;
    public event Action InterstitialOnAdLeaveApp;
    public event Action InterstitialOnAdClosed;
    public event Action InterstitialOnVideoInit;
    public event Action InterstitialOnVideoLoading;
    public event Action InterstitialOnVideoStarted;
    public event Action InterstitialOnVideoPaused;
    public event Action InterstitialOnVideoCompleted;
    public event Action InterstitialOnVideoError;
    public event Action InterstitialOnVideoDetailPageShown;
    public event Action InterstitialOnVideoDetailPageClosed;
    public event Action<AdError> InterstitialOnError;

    /// <summary>
    /// A single stateless listener serves every ad object this component creates, and it reaches
    /// the component only through Instance.
    /// </summary>
    UnifiedInterstitialAdListener unifiedInterstitialAdListener = new UnifiedInterstitialAdListener();

    /// <summary>
    /// Only logs the SDK callbacks, except that OnAdLoaded sets the flag and OnAdClosed raises
    /// InterstitialOnAdClosed.
    /// </summary>
    private class UnifiedInterstitialAdListener : IUnifiedInterstitialAdListener
    {
        public void OnAdLoaded()
        {
            // Records that some load finished, without tying the result to a particular ad object.
            InterstititalNoVideoAd.Instance.isInterstitialLoaded = true;
            string message = "InterstititalNoVideoAd OnAdLoaded";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnError(AdError error)
        {
            // Logs the SDK message appended directly to the prefix; the flag keeps whatever value
            // it had, which is false after LoadNoVideoAd.
            string message = "InterstititalNoVideoAd OnError" + error.GetErrorMsg();
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdShown()
        {
            string message = "InterstititalNoVideoAd OnAdShown";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdExposured()
        {
            string message = "InterstititalNoVideoAd OnAdExposured";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdClicked()
        {
            string message = "InterstititalNoVideoAd OnAdClicked";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdLeaveApp()
        {
            string message = "InterstititalNoVideoAd OnAdLeaveApp";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdClosed()
        {
            string message = "InterstititalNoVideoAd OnAdClosed";
            Debug.LogFormat(Constants.tagForLog, message);
            // Raised only if something is subscribed; after the first load, LoadInterstitials is,
            // and it reloads because ShowNoVideoAd has already nulled the field.
            InterstititalNoVideoAd.Instance.InterstitialOnAdClosed?.Invoke();
        }

        public void OnVideoCached()
        {
            string message = "InterstititalNoVideoAd OnVideoCached";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoInit()
        {
            string message = "InterstititalNoVideoAd OnVideoInit";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoLoading()
        {
            string message = "InterstititalNoVideoAd OnVideoLoading";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoStarted()
        {
            string message = "InterstititalNoVideoAd OnVideoStarted";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoPaused()
        {
            string message = "InterstititalNoVideoAd OnVideoPaused";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoCompleted()
        {
            string message = "InterstititalNoVideoAd OnVideoCompleted";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoError()
        {
            string message = "InterstititalNoVideoAd OnVideoError";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoDetailPageShown()
        {
            string message = "InterstititalNoVideoAd OnVideoDetailPageShown";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoDetailPageClosed()
        {
            string message = "InterstititalNoVideoAd OnVideoDetailPageClosed";
            Debug.LogFormat(Constants.tagForLog, message);
        }
    }

    private void Awake()
    {
        // The last component to wake becomes Instance and receives all of the listener's
        // callbacks.
        Instance = this;
    }

    /// <summary>
    /// Acts only while no ad object exists: before the first load, or after the last one was shown.
    /// </summary>
    public void LoadInterstitials()
    {
        // Example: after a show, the field is null, so the close event reaches this branch and
        // starts LoadNoVideoAd; while an ad object exists, repeated calls do nothing.
        if (interstititalNoVideoAd == null)
        {
            isInterstitialLoaded = false;
            LoadNoVideoAd();
        }
    }

    public void InitializeInterstitialAds()
    {
        // Adds a handler on each call; the initiated guard in LoadNoVideoAd keeps that to one
        // subscription.
        InterstitialOnAdClosed += LoadInterstitials;
    }

    /// <summary>
    /// Never cleared, so the close subscription is added once per component however many loads
    /// follow.
    /// </summary>
    private bool initiated;
    public void LoadNoVideoAd()
    {
        isInterstitialLoaded = false;
        // The previous object is simply overwritten here, and the new one uses the no-video
        // position id from Constants.
        interstititalNoVideoAd = new UnifiedInterstitialAd(Constants.intersititialNoVideoPosId);
        // The listener must be attached before LoadAd so that OnAdLoaded can set the flag.
        interstititalNoVideoAd.SetListener(unifiedInterstitialAdListener);
        // Only the first load wires up the reload-on-close handler.
        if (!initiated)
        {
            initiated = true;
            InitializeInterstitialAds();
        }
        // The result comes back asynchronously through the listener, which sets the flag or logs
        // an error.
        interstititalNoVideoAd.LoadAd();
    }

    public void ShowNoVideoAd()
    {
        // A null field covers both the state before the first load and the state after a show.
        if (interstititalNoVideoAd == null)
        {
            string message = "Before load interstititalNoVideoAd";
            // Only a true flag starts a load from here; otherwise the method logs and returns
            // without showing.
            if (isInterstitialLoaded)
            {
                message = "Wait Until interstititalNoVideoAd will be loaded";
                LoadNoVideoAd();
            }
            Debug.unityLogger.Log(Constants.tagForLog, message);
            return;
        }
        // The flag is cleared before Show, so the component reports not loaded while this ad is on
        // screen.
        isInterstitialLoaded = false;
        // The eCPM level is read before showing and used only for the log line.
        Debug.unityLogger.Log(Constants.tagForLog, "UnifiedInterstitialNoVideoAd ecpmlevel=" + interstititalNoVideoAd.GetECPMLevel());
        interstititalNoVideoAd.Show();
        // A shown ad is spent, so the reload after its close creates a new one.
        interstititalNoVideoAd = null;
    }
}
