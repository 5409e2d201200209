/*
 * Second-chance screen after a failed level: showing it starts a countdown, fills in the
 * completion percent and gem count, and offers a rewarded ad that resets the room. When the
 * countdown ends or the player declines, the offer closes and the game-over screen is pushed.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class UiScreenFail : UIScreen
{
    [SerializeField] private GameObject noThanksBtn = null;
    [SerializeField] private Text diamondsValueText = null;
    [SerializeField] private Text completePercentText = null;

    [SerializeField] private GameObject secondChanceRoot = null;
    [SerializeField] private Image secondChanceTimeImage = null;
    [SerializeField] private float secondChanceTime = 3f;
    [SerializeField] private float showThanksDelay = 1f;

    private float secondChanceCounter = 0f;

    private void Update()
    {
        if (secondChanceRoot.activeInHierarchy)
        {
            secondChanceCounter -= Time.deltaTime;
            // The ring drains from full to empty; e.g. with a 3 second window it is full at 3 and
            // half at 1.5.
            secondChanceTimeImage.fillAmount = secondChanceCounter / secondChanceTime;

            // The decline button appears once showThanksDelay has passed; with the defaults 3 and
            // 1 that is when 2 seconds remain.
            if(secondChanceCounter <= (secondChanceTime - showThanksDelay))
            {
                noThanksBtn.SetActive(true);
            }
            
            // Deactivating the root stops the countdown branch in Update, so the game-over screen
            // is pushed only once.
            if (secondChanceCounter <= 0f)
            {
                secondChanceRoot.SetActive(false);
                noThanksBtn.SetActive(false);

                UIController.ShowWindow(EUIType.GameOverScreen);
            }
        }
    }

    public void OnContinueClick()
    {
        Debug.Log("[UiScreenFail::OnContinueClick] Second chance");

        // The first callback resets the room; the last two log the revive ad's start and cancel to
        // analytics.
        AdsController.Instance.ShowRewarded(
            () =>
            {
                StateGameManager.Instance.RoomReset();
            }, 
            () => {}, 
            () =>
			{
                AppAnalytics.VideoAdsStarted(AppAnalytics.AdType.rewarded, "revive", "start");
            },
            () =>
			{
                AppAnalytics.VideoAdsStarted(AppAnalytics.AdType.rewarded, "revive", "cancel");
            }
            );
    }

    public void OnBtnRegretClick()
    {
        Debug.Log("[UiScreenFail::OnBtnRegretClick] No ads");
        secondChanceRoot.SetActive(false);
        noThanksBtn.SetActive(false);

        UIController.ShowWindow(EUIType.GameOverScreen);
    }

    protected override void OnUpdateStart()
    {
        ContinueBegin();
        
        var progress = (int)(GameController.Instance.ProgressChecker.CurrentProgressNormalized * 100);
        // Capped at 99 so a failed level never reads 100%; e.g. a normalized 1.0 gives 100, shown
        // as 99.
        if (progress >= 100) progress = 99;
        completePercentText.text = string.Format("{0}%", progress);
        diamondsValueText.text = NSGameData.GameData.Instance.VipGems.ToString();
    }

    private void ContinueBegin()
    {
        secondChanceCounter = secondChanceTime;
        secondChanceRoot.SetActive(true);
        noThanksBtn.SetActive(false);
    }
}
