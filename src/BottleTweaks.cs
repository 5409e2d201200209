/*
 * Exposes the bottle's flight parameters through TweakableFloat sliders and keeps the
 * PlayerBottleManager in step with them. Start subscribes each slider's reactive value to the
 * matching bottle field or setter. Show then syncs in two directions: gravity and the kick vector
 * are pushed from the sliders into the bottle, while overshoot and flip speed are pulled from the
 * bottle into the sliders. Hide and Awake only toggle the panel.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class BottleTweaks : MonoBehaviour
{
    [SerializeField]
    private TweakableFloat gravity;

    [SerializeField]
    private TweakableFloat horizontalSpeed;

    [SerializeField]
    private TweakableFloat verticalSpeed;

    [SerializeField]
    private TweakableFloat speedFlip;
    [SerializeField]
    private TweakableFloat overshootKoeff;

    [SerializeField]
    private PlayerBottleManager _playerBottle;

    [SerializeField]
    private GameObject rootView;

    private void Awake()
    {
        rootView.SetActive(false);
    }

    public void Hide()
    {
        rootView.SetActive(false);
    }

    public void Show()
    {
        rootView.SetActive(true);
        
        // Kick power is pinned to 1 so the kick vector's components alone set the launch speed.
        _playerBottle.firstKickPower = 1f;
        _playerBottle.gravity = gravity.FloatValue.Value;
        _playerBottle.firstKickVector = new Vector3(horizontalSpeed.FloatValue.Value, verticalSpeed.FloatValue.Value, 0);
        // Writing FloatValue directly does not move the slider or save to PlayerPrefs; only
        // subscribers see the value.
        overshootKoeff.FloatValue.Value = _playerBottle.overshootTimeKoeff;
        speedFlip.FloatValue.Value = _playerBottle.speedKoeff;
    }

    void Start()
    {
        // Subscribing to a UniRx ReactiveProperty emits its current value at once, so the bottle
        // gets the slider values as soon as Start runs.
        gravity.FloatValue.Subscribe(a => _playerBottle.gravity = a);
        horizontalSpeed.FloatValue.Subscribe(UpdateKick);
        verticalSpeed.FloatValue.Subscribe(UpdateKick);
        speedFlip.FloatValue.Subscribe(_playerBottle.SetSpeedMultiplier);
        overshootKoeff.FloatValue.Subscribe(_playerBottle.SetOvershootMultiplier);
    }

    /// <summary>
    /// Ignores its argument and rebuilds the whole vector from both sliders, so one handler serves
    /// both.
    /// </summary>
    private void UpdateKick(float v)
    {
        _playerBottle.firstKickVector = new Vector3(horizontalSpeed.FloatValue.Value, verticalSpeed.FloatValue.Value, 0);
    }
}
