/*
 * In-game HUD showing gems and level progress: the gem label refreshes whenever gems are added or
 * deducted, and the level labels refresh each time the HUD is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiScreenIngame : UIScreen
{
    [SerializeField] private UIFill levelProgress = null;
    [SerializeField] private Text gemsLabel = null;

    protected override void OnAwake()
    {
        // Subscriptions are removed in OnDestroy.
        NSGameData.GameData.Instance.OnAddGems += OnCurrencyAdd;
        NSGameData.GameData.Instance.OnDeductGems += OnCurrencyDeduct;
        // Set once up front, since the handlers only fire on later changes.
        UpdateCurrency();

        // On narrow screens, where height over width exceeds the preset limit, the progress bar
        // moves down to y = -130.
        if (UIController.Instance.IsNarrowScreen)
        {
            RectTransform r = levelProgress.GetComponent<RectTransform>();
            Vector3 pos = r.anchoredPosition;
            pos.y = -130;
            r.anchoredPosition = pos;
        }
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the game data from calling handlers on a destroyed HUD.
        NSGameData.GameData.Instance.OnAddGems -= OnCurrencyAdd;
        NSGameData.GameData.Instance.OnDeductGems -= OnCurrencyDeduct;
    }

    private void OnCurrencyAdd(int amountToAdd)
    {
        UpdateCurrency();
    }

    private void OnCurrencyDeduct(int amountToDeduct)
    {
        UpdateCurrency();
    }

    private void UpdateCurrency()
    {
        gemsLabel.text = NSGameData.GameData.Instance.VipGems.ToString();
    }

    protected override void OnUpdateStart()
    {
        base.OnUpdateStart();
        levelProgress.NewRoom();
    }
}
