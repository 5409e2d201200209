/*
 * Slider-backed tweak value that persists to PlayerPrefs under "pp" plus the parameter name.
 * Slider moves update the reactive FloatValue, the value text and the saved preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweakableFloat : MonoBehaviour
{
    [SerializeField]
    private Slider slider;

    [SerializeField]
    private Text label;

    [SerializeField]
    private Text value;

    [SerializeField]
    private float minValue = 0f;

    [SerializeField]
    private float maxValue = 1f;

    [SerializeField]
    private float stepValue = 0.1f;

    [SerializeField]
    private string nameParam;

    public UniRx.ReactiveProperty<float> FloatValue = new UniRx.ReactiveProperty<float>();

    void Start()
    {
        // Uses minValue when nothing is saved yet.
        float defValue = PlayerPrefs.GetFloat("pp" + nameParam, minValue);
        slider.minValue = minValue;
        slider.maxValue = maxValue;
        // Set before the listener is added, so the value is pushed once by the explicit call
        // below.
        slider.value = defValue;
        slider.onValueChanged.AddListener(OnSliderChange);

        label.text = nameParam;
        OnSliderChange(defValue);
    }

    private void OnSliderChange(float v)
    {
        FloatValue.Value = v;
        // Rounds down to three decimals for display: 0.12345 shows as 0.123.
        value.text = (Mathf.Floor(v * 1000) / 1000f).ToString();
        PlayerPrefs.SetFloat("pp" + nameParam, v);
        // Saves on every slider move, so dragging writes the preference many times.
        PlayerPrefs.Save();
    }
}
