/*
 * Animates a settings panel open and closed. The background RectTransform grows from height 45 to
 * panelHeight while the buttons scale in from a staggered coroutine, and closing reverses this
 * before deactivating the object. StateChange toggles between the two and drops calls while
 * isTweening is set, while ToLeftFast resets to the closed state at once. Start forces vibration
 * off in GameData, saves that, and hides the rate, vibration and restore-purchase buttons.
 */
using System.Collections;
using UnityEngine;
using NSGameData;
using DG.Tweening;

public class SettingsBack : MonoBehaviour {
    [SerializeField]
    private RectTransform settingsBg;
    [SerializeField]
    private RectTransform buttonsPanel;
    [SerializeField]
    private Transform soundButtonTransform;
    [SerializeField]
    private Transform restorePurchaseButtonTransform;
    [SerializeField]
    private Transform vibroButtonTransform;
    [SerializeField]
    private Transform rateButtonTransform;
    /// <summary>
    /// isShow turns true only when the final scale-in tween completes and false as soon as a
    /// collapse begins; isTweening spans each animation and is cleared by a completion callback or
    /// by ToLeftFast.
    /// </summary>
    private bool isShow;
    private bool isTweening;

    private float timeToShowPanel = 0.18f;
    /// <summary>
    /// Target background height: 490 when GameData.RateShowed is set, otherwise 390; the open and
    /// close paths reassign it each time.
    /// </summary>
    private float panelHeight = 390f;
    public bool IsShow {
        get {
            return isShow;
        }
    }

    private void Start() {
        GameData.Instance.VibroEnabled = false;
        GameData.Instance.Save();
        if(!GameData.Instance.RateShowed) {
            panelHeight = 390f;
            rateButtonTransform.gameObject.SetActive(false);
        }
        // Whatever RateShowed holds, Start ends with height 390 and the rate button hidden.
        panelHeight = 390f;
        rateButtonTransform.gameObject.SetActive(false);
        buttonsPanel.sizeDelta = new Vector2(buttonsPanel.sizeDelta.x, panelHeight);
        vibroButtonTransform.gameObject.SetActive(false);

        restorePurchaseButtonTransform.gameObject.SetActive(false);
    }
    public void StateChange() {
        if(isTweening) {
            return;
        }
        if(isShow) {
            ToLeft();
        }
        else {
            ToRight();
        }
    }
    /// <summary>
    /// Instant collapse without tweens. It stops the button coroutine and running tweens, clears both
    /// flags and zeros every scale, so the panel always starts closed.
    /// </summary>
    public void ToLeftFast() {
        if(GameData.Instance.RateShowed) {
            panelHeight = 490f;
            buttonsPanel.sizeDelta = new Vector2(buttonsPanel.sizeDelta.x, panelHeight);
        }
        else {
            panelHeight = 390f;
            rateButtonTransform.gameObject.SetActive(false);
        }
        rateButtonTransform.gameObject.SetActive(false);
        // Coroutines stop before tweens are killed, so no pending step of ButtonsEnable or
        // ButtonsHide starts a tween after the reset. Killed tweens do not run OnComplete, which
        // is why both flags are cleared by hand.
        StopAllCoroutines();
        settingsBg.DOKill();
        soundButtonTransform.DOKill();
        restorePurchaseButtonTransform.DOKill();
        vibroButtonTransform.DOKill();
        rateButtonTransform.DOKill();
        isTweening = false;
        isShow = false;
        settingsBg.sizeDelta = new Vector2(settingsBg.sizeDelta.x, 45f);
        soundButtonTransform.localScale = Vector3.zero;
        restorePurchaseButtonTransform.localScale = Vector3.zero;
        vibroButtonTransform.localScale = Vector3.zero;
        rateButtonTransform.localScale = Vector3.zero;
    }
    private void ToRight() {
        isTweening = true;
        // The object must be active before StartCoroutine, which Unity refuses on an inactive
        // GameObject; ButtonsHide leaves it inactive.
        gameObject.SetActive(true);
        if(GameData.Instance.RateShowed) {
            panelHeight = 490f;
            buttonsPanel.sizeDelta = new Vector2(buttonsPanel.sizeDelta.x, panelHeight);
        }
        else {
            panelHeight = 390f;
        }
        settingsBg.DOKill();
        // Snaps to the collapsed pose first, so the expansion always starts from height 45 and
        // zero scale.
        settingsBg.sizeDelta = new Vector2(settingsBg.sizeDelta.x, 45f);
        soundButtonTransform.localScale = Vector3.zero;
        restorePurchaseButtonTransform.localScale = Vector3.zero;
        vibroButtonTransform.localScale = Vector3.zero;
        rateButtonTransform.localScale = Vector3.zero;
        settingsBg.DOSizeDelta(new Vector2(settingsBg.sizeDelta.x, panelHeight), timeToShowPanel).SetEase(Ease.InOutBack).SetAutoKill(true);
        StartCoroutine(ButtonsEnable());
    }
    private IEnumerator ButtonsEnable() {
        // With 0.05 s steps, the 0.15 s scale tweens start at about 0.05 s (sound), 0.10 s
        // (restore), 0.20 s (vibration), 0.25 s (rate and sound again) and 0.30 s (vibration
        // again). The last ends near 0.45 s, and its OnComplete marks the panel shown and unlocks
        // StateChange.
        yield return new WaitForSeconds(0.05f);
        soundButtonTransform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InOutBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        restorePurchaseButtonTransform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InOutBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        yield return new WaitForSeconds(0.05f);
        vibroButtonTransform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InOutBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        rateButtonTransform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InOutBack).SetAutoKill(true);
        soundButtonTransform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InOutBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        vibroButtonTransform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InOutBack).SetAutoKill(true).OnComplete(() => {
            isShow = true;
            isTweening = false;
        });
        
    }
    private void ToLeft() {
        // isShow drops at once, while isTweening stays set until a background shrink completes.
        isTweening = true;
        isShow = false;
        if(GameData.Instance.RateShowed) {
            panelHeight = 490f;
            buttonsPanel.sizeDelta = new Vector2(buttonsPanel.sizeDelta.x, panelHeight);
        }
        else {
            panelHeight = 390f;
        }
        StartCoroutine(ButtonsHide());
    }
    private IEnumerator ButtonsHide() {
        // Buttons shrink in reverse order in 0.05 s steps. The background shrink to 45 starts at
        // 0.10 s and again at 0.20 s, and each one's OnComplete deactivates the object and clears
        // both flags; the first fires about 0.28 s in.
        rateButtonTransform.DOScale(new Vector3(0f, 0f, 1f), 0.15f).SetEase(Ease.InBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        vibroButtonTransform.DOScale(new Vector3(0f, 0f, 1f), 0.15f).SetEase(Ease.InBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        settingsBg.DOSizeDelta(new Vector2(settingsBg.sizeDelta.x, 45f), timeToShowPanel).SetEase(Ease.InBack).SetAutoKill(true).OnComplete(() => {
            gameObject.SetActive(false);
            isShow = false;
            isTweening = false;
        });
        restorePurchaseButtonTransform.DOScale(new Vector3(0f, 0f, 1f), 0.15f).SetEase(Ease.InBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        soundButtonTransform.DOScale(new Vector3(0f, 0f, 1f), 0.15f).SetEase(Ease.InBack).SetAutoKill(true);
        vibroButtonTransform.DOScale(new Vector3(0f, 0f, 1f), 0.15f).SetEase(Ease.InBack).SetAutoKill(true);
        yield return new WaitForSeconds(0.05f);
        settingsBg.DOSizeDelta(new Vector2(settingsBg.sizeDelta.x, 45f), timeToShowPanel).SetEase(Ease.InBack).SetAutoKill(true).OnComplete(() => {
            gameObject.SetActive(false);
            isShow = false;
            isTweening = false;
        });
        soundButtonTransform.DOScale(new Vector3(0f, 0f, 1f), 0.15f).SetEase(Ease.InBack).SetAutoKill(true);
    }
}
