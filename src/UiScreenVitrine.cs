/*
 * The skin showcase screen. It fills the GroupPlayersPanel pages from PlayersSettings and shows
 * the selected player's model in the centre. It also handles three ways to unlock a skin: spending
 * gems on a random locked currency skin, watching rewarded ads for an ads skin, or opening the
 * Instagram link. The unlock and ad-gift buttons are shown only while a currency page is snapped,
 * and they follow the gem balance through OnChangeGems. After any change, GameData is saved and
 * PlayerUpdate redraws the affected tiles. The instagramClicked flag bridges the trip out to the
 * link and the app's return through OnApplicationPause.
 */
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

using NSGameData;

public class UiScreenVitrine : UIScreen
{
    [SerializeField]
    private RectTransform smallBackTransform;

    [SerializeField]
    private Transform currentBottleRoot;

    [SerializeField]
    private Button unlockRandomButton;
    [SerializeField]
    private GameObject unlockRandomButtonDisable;
    [SerializeField]
    private DOTweenAnimation unlockRandomButtonTween;

    [SerializeField]
    private Button giftAdsButton;
    [SerializeField]
    private GameObject giftAdsButtonDisable;

    [SerializeField]
    private Text diamondsValueText;

    [SerializeField]
    private GroupPlayersPanel _groupPlayersPanel;

    [SerializeField]
    private GameObject buyItemPrefab;

    [SerializeField]
    private PlayersSettings _playersSettings;

    [SerializeField]
    private CurrencyAnimating flyingGems;
    [SerializeField]
    private Text unlockText;
    [SerializeField]
    private Text ad_value_text;

    [SerializeField]
    private Text flying_gems_text;

    GameObject currentBottleModel;

    bool instagramClicked = false;

    protected override void OnAwake()
    {
        // Subscribed in OnAwake and removed in OnDestroy.
        GameData.Instance.OnChangeGems += OnCurrencyChanged;
        // When a rewarded ad finishes loading, the gift button may need to appear.
        AdsController.Instance.OnRewardedLoaded += OnAdGetLoaded;

        // The same reward value appears on the gift button and on the flying-gems text shown after
        // the reward.
        string ad_reward = RemoteSettingsProvider.Instance.SHOP_COINS_AD_VALUE.ToString();
        ad_value_text.text = ad_reward;
        flying_gems_text.text = "+"+ ad_reward;
    }

    private void OnDestroy()
    {
        GameData.Instance.OnChangeGems -= OnCurrencyChanged;
        AdsController.Instance.OnRewardedLoaded -= OnAdGetLoaded;
    }

    private void OnAdGetLoaded()
    {
        // The gift button is visible only on a currency page, and only while a rewarded ad is
        // loaded.
        giftAdsButton.gameObject.SetActive(_groupPlayersPanel.CurrentPlayerGroupType == EPlayerGroupType.ForCurrency && RewardVideoAds.Instance.IsLoaded());
    }

    protected override void OnStart()
    {
        _groupPlayersPanel.onScrolled = ScrollerScrolledCallback;
    }
    private void OnCurrencyChanged(int gems)
    {
        // The passed value is ignored, and the balance is read from VipGems instead.
        diamondsValueText.text = GameData.Instance.VipGems.ToString();
        UpdateBtnUnlockStatus();
    }

    void UpdateBtnUnlockStatus()
    {
        // The price is FIRST_BOTTLE_PRICE while at most one bottle state is unlocked and
        // NEXT_BOTTLE_PRICE from two onward. The button is disabled when gems are below that
        // price, or when the visible page has no gem-unlockable player.
        if (GameData.Instance.VipGems < (GameData.Instance.bottlesStates.FindAll(f => f.isUnlocked).Count>1 ? RemoteSettingsProvider.Instance.NEXT_BOTTLE_PRICE : RemoteSettingsProvider.Instance.FIRST_BOTTLE_PRICE) || !_groupPlayersPanel.ArePlayersCurrentGroupAvailable())
        {
            unlockRandomButton.interactable = false;
            unlockRandomButtonDisable.SetActive(true);
            // Rewinding before pausing puts the idle animation back to its start pose while the
            // button is disabled.
            unlockRandomButtonTween.DORewind();
            unlockRandomButtonTween.DOPause();
        }
        else
        {
            unlockRandomButton.interactable = true;
            unlockRandomButtonDisable.SetActive(false);
            unlockRandomButtonTween.DOPlay();
        }

        unlockText.text = (GameData.Instance.bottlesStates.FindAll(f => f.isUnlocked).Count > 1 ? RemoteSettingsProvider.Instance.NEXT_BOTTLE_PRICE : RemoteSettingsProvider.Instance.FIRST_BOTTLE_PRICE).ToString();
    }

    protected override void OnUpdateStart()
    {
        diamondsValueText.text = GameData.Instance.VipGems.ToString();

        unlockText.text = (GameData.Instance.bottlesStates.FindAll(f => f.isUnlocked).Count > 1 ? RemoteSettingsProvider.Instance.NEXT_BOTTLE_PRICE : RemoteSettingsProvider.Instance.FIRST_BOTTLE_PRICE).ToString();

        // Rebuilding the pages resets the scroller to page 0, so the button status and gift button
        // below are computed for the first currency page.
        ContentVitrineList();

        UpdateBtnUnlockStatus();

        CurrentPlayerViewUpdate();

        giftAdsButton.gameObject.SetActive(_groupPlayersPanel.CurrentPlayerGroupType == EPlayerGroupType.ForCurrency && RewardVideoAds.Instance.IsLoaded());
    }

    public void OnBtnGiftClick()
    {
        if (RewardVideoAds.Instance.IsLoaded())
        {
            AppAnalytics.VideoAdsAvailable(AppAnalytics.AdType.rewarded, "gift_ads", "success");
        }
        else
        {
            AppAnalytics.VideoAdsAvailable(AppAnalytics.AdType.rewarded, "gift_ads", "not_available");
        }
        // The first callback grants the reward currency, hides the gift button and plays the
        // flying gems. The second callback does nothing, and the third and fourth log start and
        // cancel analytics.
        AdsController.Instance.ShowRewarded(() =>
        {
            GameData.Instance.AddCurrency(RemoteSettingsProvider.Instance.SHOP_COINS_AD_VALUE);
            giftAdsButton.gameObject.SetActive(false);
            flyingGems.On();

        }, () =>
        {
        }, () =>
        {
            AppAnalytics.VideoAdsStarted(AppAnalytics.AdType.rewarded, "gift_ads", "start");

        }, () => {
            AppAnalytics.VideoAdsStarted(AppAnalytics.AdType.rewarded, "gift_ads", "cancel");
        }
        );
    }

    public void OnBtnUnlockClick()
    {
        EPlayerType unlockedPlayer = _groupPlayersPanel.GetRandomPlayerToShow();

        if (unlockedPlayer != EPlayerType.BottleDefault)
        {
            // The price is read before the lock status changes, so it uses the count of unlocked
            // states from before this purchase.
            int needMoney =
                (GameData.Instance.bottlesStates.FindAll(f => f.isUnlocked).Count > 1
                    ? RemoteSettingsProvider.Instance.NEXT_BOTTLE_PRICE
                    : RemoteSettingsProvider.Instance.FIRST_BOTTLE_PRICE);

            GameData.Instance.SetPlayerLockStatus(unlockedPlayer, true);
            GameData.Instance.MinusCurrency(needMoney);
            GameData.Instance.Save();
            AppAnalytics.LogSkinUnlock(unlockedPlayer.ToString(), "gems");

            // Only that tile is redrawn. The button status is refreshed by OnCurrencyChanged if
            // the gem change raises OnChangeGems.
            _groupPlayersPanel.PlayerUpdate(unlockedPlayer);
        }
    }

    public void OnBtnExitClick()
    {
        Return();
    }

    private void ContentVitrineList()
    {
        // Splitting by group type fixes the pages: two currency pages from the first 18 currency
        // entries, then one ads page.
        List<PlayerData> forCurrencyBottleDataList = _playersSettings.bottleList.FindAll(x => x.groupType == EPlayerGroupType.ForCurrency);
        List<PlayerData> forAdsBottleDataList = _playersSettings.bottleList.FindAll(x => x.groupType == EPlayerGroupType.ForAds);

        _groupPlayersPanel.GroupUpdate(forCurrencyBottleDataList, forAdsBottleDataList);
        _groupPlayersPanel.onBottleClick = OnPlayerClick;
    }

    private void ScrollerScrolledCallback(EPlayerGroupType playerGroupType)
    {
        // The ads page has no gem unlock or gift, so both buttons are hidden there.
        unlockRandomButton.gameObject.SetActive(playerGroupType == EPlayerGroupType.ForCurrency);
        giftAdsButton.gameObject.SetActive(playerGroupType == EPlayerGroupType.ForCurrency && RewardVideoAds.Instance.IsLoaded());

        if (playerGroupType == EPlayerGroupType.ForCurrency)
        {
            UpdateBtnUnlockStatus();
        }
    }

    private void OnPlayerClick(PlayerData playerData)
    {
        if (GameData.Instance.IsPlayerUnlocked(playerData.PlayerType))
        {
            if (GameData.Instance.CurrentPlayer != playerData.PlayerType)
            {
                var oldPlayerType = GameData.Instance.CurrentPlayer;

                // Selecting a skin saves right away, so the choice persists without a separate
                // confirm step.
                GameData.Instance.CurrentPlayer = playerData.PlayerType;
                GameData.Instance.Save();

                // Both the previous and the new player tiles are redrawn, since each one's view
                // may depend on which player is current.
                _groupPlayersPanel.PlayerUpdate(oldPlayerType);
                _groupPlayersPanel.PlayerUpdate(playerData.PlayerType);

                CurrentPlayerViewUpdate();
            }
        }
        else
        {
            if (playerData.isInstagram)
            {
                Debug.Log("Instagram clicked");
                // The flag lets OnApplicationPause grant the Instagram skins when the app resumes
                // after the link is opened.
                Application.OpenURL(GamePresets.INSTAGRAM_URL);

                instagramClicked = true;
            }
            else if (playerData.groupType == EPlayerGroupType.ForAds)
            {
                if (RewardVideoAds.Instance.IsLoaded())
                {
                    AppAnalytics.VideoAdsAvailable(AppAnalytics.AdType.rewarded, "unlock_bottle", "success");
                }
                else
                {
                    AppAnalytics.VideoAdsAvailable(AppAnalytics.AdType.rewarded, "unlock_bottle", "not_available");
                }

                AdsController.Instance.ShowRewarded(() =>
                {
                    // Each completed ad adds to this player's ad count. The skin unlocks once the
                    // returned count reaches SHP_ADS_COUNT_FOR_UNLOCK, and the count is saved
                    // either way.
                    if (GameData.Instance.AddShowedAdsOlayer(playerData.PlayerType) >= GamePresets.SHP_ADS_COUNT_FOR_UNLOCK)
                    {
                        GameData.Instance.SetPlayerLockStatus(playerData.PlayerType, true);
                        AppAnalytics.LogSkinUnlock(playerData.PlayerType.ToString(), "video");
                    }
                    GameData.Instance.Save();
                    _groupPlayersPanel.PlayerUpdate(playerData.PlayerType);
                }, () =>
                {
                }, () =>
                {
                    AppAnalytics.VideoAdsStarted(AppAnalytics.AdType.rewarded, "unlock_bottle", "start");

                }, () => {
                    AppAnalytics.VideoAdsStarted(AppAnalytics.AdType.rewarded, "unlock_bottle", "cancel");
                }
                );
            }
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Unity calls this with false when the app regains focus, which is the return from the
        // opened link.
        if (!pause)
        {
            if (instagramClicked)
            {
                Debug.Log("Instagram check");
                _playersSettings.bottleList.ForEach(bottleData =>
                {
                    if (bottleData.isInstagram)
                    {
                        // Every Instagram entry in PlayersSettings is handled, not only the tile
                        // that was tapped, with a save after each one.
                        GameData.Instance.SetPlayerLockStatus(bottleData.PlayerType, true);
                        GameData.Instance.Save();

                        _groupPlayersPanel.PlayerUpdate(bottleData.PlayerType);
                    }
                });

                instagramClicked = false;
                UpdateBtnUnlockStatus();
            }
        }
    }

    private void CurrentPlayerViewUpdate()
    {
        // Clearing the old model first keeps only one centre model, even when the current player
        // has no PlayersSettings entry.
        if (currentBottleModel != null)
        {
            Destroy(currentBottleModel);
            currentBottleModel = null;
        }

        PlayerData playerData = _playersSettings.GetPlayerData(GameData.Instance.CurrentPlayer);

        if (playerData != null)
        {
            currentBottleModel = Instantiate(playerData.bottlePrefab, currentBottleRoot, false);
            currentBottleModel.transform.localPosition = Vector3.zero;

            // Moving the model and all of its children to the UI layer lets it be drawn with the
            // interface.
            LayerReset(currentBottleModel, LayerMask.NameToLayer("UI"));
        }
    }

    private void LayerReset(GameObject go, int layerNumber)
    {
        if (go == null)
            return;
        go.layer = layerNumber;
        // GetComponentsInChildren with true also covers inactive children and the root itself.
        foreach (Transform trans in go.GetComponentsInChildren<Transform>(true))
        {
            trans.gameObject.layer = layerNumber;
        }
    }
}
