using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Puts its term's text in the current language into the Text on this object.
/// </summary>
public class TextReplacer : MonoBehaviour
{
    [SerializeField] private string term;

    private void OnEnable()
    {
        Force();
    }

    public void Force()
    {
        GetComponent<Text>().text = LocalizationManager.GetTermTranslation(term);
    }
}
