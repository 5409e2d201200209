/*
 * Shows one bottle's fill: Set stores a fraction, fills the inner image by it, and picks the
 * active outline for any value above zero; OnValidate reapplies this on inspector edits.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBottle : MonoBehaviour {

    [SerializeField] Image outline;
    [SerializeField] Image inline;

    [SerializeField] Sprite activeOutline;
    [SerializeField] Sprite inactiveOutline;

    [Range(0f, 1f)]
    public float fillAmount;

    public void Set(float fillAmount = 0f) {
        this.fillAmount = fillAmount;
        inline.fillAmount = this.fillAmount;
        outline.sprite = this.fillAmount > 0f ? activeOutline : inactiveOutline;
    }

    void OnValidate() {
        Set(fillAmount);
    }

}
