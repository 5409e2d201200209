/*
 * Main menu screen that forwards its buttons to game state, other windows and GameData toggles,
 * and keeps the gem counter and shop hint current. It subscribes to gem changes in OnAwake and to
 * ad and VIP changes in OnStart, and removes all three handlers in OnDestroy. OnUpdateStart
 * collapses the settings panel instantly and redraws icons, gem text and the shop hint. The sound
 * and vibration toggles save GameData right after changing it.
 */
using NSGameData;
using UnityEngine;
using UnityEngine.UI;

public class UiScreenMain : UIScreen {
    [SerializeField]
    private RectTransform topPanelRectTr;
    [SerializeField]
    private Text diamondsValueText;
    [SerializeField]
    private SettingsBack _settingsBack;
    [SerializeField]
    private PlayersSettings _playersSettings;
    [SerializeField]
    private GameObject enoughMoneyIconRoot;
    [SerializeField]
    private Image soundIcon;
    [SerializeField]
    private Sprite soundOnSprite;
    [SerializeField]
    private Sprite soundOffSprite;
    [SerializeField]
    private Image vibroIcon;
    [SerializeField]
    private Sprite vibroOnSprite;
    [SerializeField]
    private Sprite vibroOffSprite;
    [SerializeField]
    private GameObject restorePurchaseBtn;

    protected override void OnAwake() {
        GameData.Instance.OnChangeGems += OnChangeCurrency;

        enoughMoneyIconRoot.SetActive(false);
        // On narrow screens the top panel moves down to an anchored y of -160; other screens keep
        // the layout's position.
        if(UIController.Instance.IsNarrowScreen) {
            Vector3 topPanelPos = topPanelRectTr.anchoredPosition;
            topPanelPos.y = -160f;
            topPanelRectTr.anchoredPosition = topPanelPos;
        }
        restorePurchaseBtn.SetActive(false);
    }

    protected override void OnStart() {
        GameData.Instance.OnDisableAds += OnAdsDisable;
        GameData.Instance.OnChangeVip += OnVipUpdate;
    }

    private void OnDestroy() {
        GameData.Instance.OnChangeGems -= OnChangeCurrency;
        GameData.Instance.OnDisableAds -= OnAdsDisable;
        GameData.Instance.OnChangeVip -= OnVipUpdate;
    }

    public void OnStartClick() {
        StateGameManager.Instance.PlayStart();
    }

    public void OnBtnPlayersShopClick() {
        Debug.Log("[MainMenuUI::OnShopBtnClick]");
        UIController.ShowWindow(EUIType.ShopScreen);
        // Once saved, ShopVisited no longer forces the shop hint on; CheckCurrencyAccessibleIcon
        // reads it.
        GameData.Instance.ShopVisited = true;
        GameData.Instance.Save();
    }
    /// <summary>
    /// "map"
    /// </summary>
    public void OnBtnMapClick() {
        Debug.Log("[MainMenuUI::OnBtnMapClick]");
        UIController.ShowWindow(EUIType.MapScreen);
        // Clears the map notification flag without calling Save, unlike the toggles here.
        GameData.Instance.MapNotification = false;
    }


    public void OnBtnNoAdsClick() {
        Debug.Log("[MainMenuUI::OnBtnNoAdsClick]");
        GameData.Instance.HideAds();
    }

    public void OnBtnVipClick() {
        UIController.ShowWindow(EUIType.VipReminderScreen);
    }
    public void OnBtnSettingsClick() {
        Debug.Log("[MainMenuUI::OnBtnSettingsClick]");
        _settingsBack.StateChange();
    }

    public void OnBtnSoundClick() {
        Debug.Log("[MainMenuUI::OnBtnSoundClick]");
        // Flips the setting, persists it, then redraws the icon from the stored value.
        GameData.Instance.SoundEnabled = !GameData.Instance.SoundEnabled;
        GameData.Instance.Save();
        UpdateSoundIcon();
    }

    public void OnBtnVibroClick() {
        Debug.Log("[MainMenuUI::OnBtnVibroClick]");
        GameData.Instance.VibroEnabled = !GameData.Instance.VibroEnabled;
        GameData.Instance.Save();
        UpdateVibroIcon();
    }

    public void OnBtnRateClick() {
        Debug.Log("[MainMenuUI::OnBtnRateClick]");
        UIController.ShowWindow(EUIType.RateUsScreen);
    }

    public void OnBtnPolicyClick() {
        Debug.Log("[MainMenuUI::OnVibroBtnClick]");
        Application.OpenURL(GamePresets.PRIVACY_POLICY_URL);
    }

    public void OnBtnRestorePutchaseClick() {
        Debug.Log("[MainMenuUI::OnBtnRestorePutchaseClick]");
    }


    public void OnBtnVipModeClick() {
        GameData.Instance.VipEnabled = !GameData.Instance.VipEnabled;
        GameData.Instance.Save();
        ResetBtnVipMode();
    }



    /// <summary>
    /// Hides the transit overlay whether or not the purchase succeeded.
    /// </summary>
    private void OnBuyNoAdsCallback(bool isSuccess) {
        UIController.HideTransit();
    }

    /// <summary>
    /// The event's gem count is ignored; the text shows GameData.VipGems.
    /// </summary>
    void OnChangeCurrency(int gems) {
        diamondsValueText.text = GameData.Instance.VipGems.ToString();
        CheckCurrencyAccessibleIcon();
    }

    void CheckCurrencyAccessibleIcon() {
        // Compares against FIRST_BOTTLE_PRICE while at most one bottle state is unlocked and
        // against NEXT_BOTTLE_PRICE from two on; e.g. with one unlocked bottle and gems equal to
        // the first price, isEnoughGems is true.
        bool isEnoughGems = NSGameData.GameData.Instance.VipGems >= (NSGameData.GameData.Instance.bottlesStates.FindAll(f => f.isUnlocked).Count > 1 ? RemoteSettingsProvider.Instance.NEXT_BOTTLE_PRICE : RemoteSettingsProvider.Instance.FIRST_BOTTLE_PRICE);

        bool isNotPaidPlayersUnlocked = !_playersSettings.IsAllPaidPlayerUnlocked();

        bool state = isEnoughGems && isNotPaidPlayersUnlocked;

        // The hint shows when gems cover the price and some paid player is still locked, or
        // whenever the shop has never been visited.
        enoughMoneyIconRoot.SetActive(state || !GameData.Instance.ShopVisited);
    }

    void UpdateSoundIcon() {
        if(GameData.Instance.SoundEnabled) {
            soundIcon.sprite = soundOnSprite;
        }
        else {
            soundIcon.sprite = soundOffSprite;
        }
    }

    void UpdateVibroIcon() {
        if(GameData.Instance.VibroEnabled) {
            vibroIcon.sprite = vibroOnSprite;
        }
        else {
            vibroIcon.sprite = vibroOffSprite;
        }
    }

    void OnAdsDisable() {
        UpdateBtnNoAds();
    }

    private void OnVipUpdate(bool isVip) {
        CheckBtnVipState();
        ResetBtnVipMode();
        UpdateBtnNoAds();
    }

    void CheckBtnVipState() {
    }

    protected override void OnUpdateStart() {
        // The settings panel snaps closed first, with no animation, before icons and counters are
        // redrawn from GameData.
        _settingsBack.ToLeftFast();
        UpdateBtnNoAds();
        UpdateSoundIcon();
        UpdateVibroIcon();
        ResetBtnVipMode();
        diamondsValueText.text = GameData.Instance.VipGems.ToString();
        CheckCurrencyAccessibleIcon();
        CheckBtnVipState();
    }

    public override void On() {
        base.On();
    }
    private void ResetBtnVipMode() {
    }

    private void UpdateBtnNoAds() {
    }
}
