/*
 * Wraps a Tencent.GDT unified interstitial video ad in a scene singleton that loads, shows and
 * reloads one ad object at a time. Awake publishes Instance. LoadVideoAd builds a fresh ad object,
 * attaches the shared nested listener and starts loading, and ShowVideoAd displays that object and
 * then drops it. The listener reaches back through Instance to set isInterstitialLoaded when the
 * SDK reports a load, and to raise InterstitialOnAdClosed on close. The first LoadVideoAd
 * subscribes LoadInterstitials to that close event, so a closed ad starts the next load. Awake
 * must run before any SDK callback, because the listener dereferences Instance.
 */
using System;
using UnityEngine;
using Tencent.GDT;

public class InterstititaVideoAd : MonoBehaviour
{
    /// <summary>
    /// Replaced by a new instance on every load and cleared once shown. It stays null until the
    /// first load is requested.
    /// </summary>
    public UnifiedInterstitialAd interstititaVideoAd;
    /// <summary>
    /// Set true only by the listener's OnAdLoaded, and reset to false whenever a load starts or an
    /// ad is shown; ShowVideoAd shows a non-null ad object without checking it.
    /// </summary>
    public bool isInterstitialLoaded;
    /// <summary>
    /// Assigned in Awake, so if several components wake, the last one wins and receives every
    /// listener callback.
    /// </summary>
    public static InterstititaVideoAd Instance{ get; private set; }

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
    /// One listener is reused for every ad object LoadVideoAd creates; it keeps no state and works
    /// only through the static Instance.
    /// </summary>
    UnifiedInterstitialAdListener unifiedInterstitialAdListener = new UnifiedInterstitialAdListener();

    /// <summary>
    /// Receives the SDK callbacks. Apart from OnAdLoaded, and OnAdClosed raising
    /// InterstitialOnAdClosed, it only logs them.
    /// </summary>
    private class UnifiedInterstitialAdListener : IUnifiedInterstitialAdListener
    {
        public void OnAdLoaded()
        {
            // The flag belongs to the component, not to a particular ad object, so it cannot tell
            // which load finished.
            InterstititaVideoAd.Instance.isInterstitialLoaded = true;
            string message = "InterstititaVideoAd OnAdLoaded";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnError(AdError error)
        {
            // The SDK message is appended with no separator; the flag is left untouched, so after
            // a failed load it keeps the false set when loading began.
            string message = "InterstititaVideoAd OnError" + error.GetErrorMsg();
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdShown()
        {
            string message = "InterstititaVideoAd OnAdShown";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdExposured()
        {
            string message = "InterstititaVideoAd OnAdExposured";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdClicked()
        {
            string message = "InterstititaVideoAd OnAdClicked";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdLeaveApp()
        {
            string message = "InterstititaVideoAd OnAdLeaveApp";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnAdClosed()
        {
            string message = "InterstititaVideoAd OnAdClosed";
            Debug.LogFormat(Constants.tagForLog, message);
            // With no subscribers nothing happens; after the first LoadVideoAd, LoadInterstitials
            // is subscribed, so each close starts a load.
            InterstititaVideoAd.Instance.InterstitialOnAdClosed?.Invoke();
        }

        public void OnVideoCached()
        {
            string message = "InterstititaVideoAd OnVideoCached";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoInit()
        {
            string message = "InterstititaVideoAd OnVideoInit";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoLoading()
        {
            string message = "InterstititaVideoAd OnVideoLoading";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoStarted()
        {
            string message = "InterstititaVideoAd OnVideoStarted";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoPaused()
        {
            string message = "InterstititaVideoAd OnVideoPaused";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoCompleted()
        {
            string message = "InterstititaVideoAd OnVideoCompleted";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoError()
        {
            string message = "InterstititaVideoAd OnVideoError";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoDetailPageShown()
        {
            string message = "InterstititaVideoAd OnVideoDetailPageShown";
            Debug.LogFormat(Constants.tagForLog, message);
        }

        public void OnVideoDetailPageClosed()
        {
            string message = "InterstititaVideoAd OnVideoDetailPageClosed";
            Debug.LogFormat(Constants.tagForLog, message);
        }
    }

    void Awake()
    {
        // Must run before the first SDK callback, since every listener method reads Instance.
        Instance = this;
    }

    /// <summary>
    /// Loads only when no ad object exists: before the first load, or after the last one was shown.
    /// </summary>
    public void LoadInterstitials()
    {
        // Trace: ShowVideoAd nulls the field, the close event fires, this check passes and a new
        // ad loads; a second call while an ad is loading or loaded finds a non-null field and
        // returns.
        if (interstititaVideoAd == null)
        {
            isInterstitialLoaded = false;
            LoadVideoAd();
        }
    }

    public void InitializeInterstitialAds()
    {
        // Each call adds one more subscription; LoadVideoAd guards it with initiated, so it
        // normally happens once per component.
        InterstitialOnAdClosed += LoadInterstitials;
    }

    /// <summary>
    /// Never reset, so the close subscription is added only on the first load for the life of the
    /// component.
    /// </summary>
    private bool initiated;
    public void LoadVideoAd()
    {
        isInterstitialLoaded = false;
        interstititaVideoAd = null;
        // A new ad object is built for every load, using the video position id from Constants.
        interstititaVideoAd = new UnifiedInterstitialAd(Constants.intersititialVideoPosId);
        // The listener is attached before LoadAd, so the load callbacks have somewhere to go.
        interstititaVideoAd.SetListener(unifiedInterstitialAdListener);
        if (!initiated)
        {
            initiated = true;
            InitializeInterstitialAds();
        }
        // Loading is asynchronous; the result arrives later through OnAdLoaded or OnError.
        interstititaVideoAd.LoadAd();
    }

    public void ShowVideoAd()
    {
        // A null field means either that nothing has been loaded yet or that the last ad has
        // already been shown.
        if (interstititaVideoAd == null)
        {
            string message = "Before load InterstititaVideoAd";
            // A reload is started here only when the flag is true. Otherwise the method just logs
            // and returns, leaving the next load to LoadInterstitials or the close event.
            if (isInterstitialLoaded)
            {
                message = "Wait Until InterstititaVideoAd will be loaded";
                LoadVideoAd();
            }
            Debug.unityLogger.Log(Constants.tagForLog, message);
            return;
        }
        // The flag is cleared before Show, so a readiness check during playback reports that
        // nothing is loaded.
        isInterstitialLoaded = false;
        // The eCPM level is read before Show and is only logged.
        Debug.unityLogger.Log(Constants.tagForLog, "InterstititaVideoAd ecpmlevel=" + interstititaVideoAd.GetECPMLevel());
        interstititaVideoAd.Show();
        // A shown ad is spent, so the reload after its close creates a new one.
        interstititaVideoAd = null;
    }
}
