/*
 * At Awake, adjusts the required Text for the current localization code: ru and tr swap in the
 * assigned font, jp turns off best-fit resizing, and other codes change nothing. A missing font
 * returns early with a warning, which skips the jp case too.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizeReplaceFont : MonoBehaviour
{
    [SerializeField] private Font font;
    private Text text;

    private void Awake()
    {
        if (font == null)
        {
            Debug.LogWarning("font is null on " + name, this);
            return;        
        }

        text = GetComponent<Text>();
        if (text == null)
        {
            Debug.LogWarning("text is null on " + name, this);
            return;        
        }

        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "ru":
            case "tr":
                text.font = font;
                break;
            case "jp":
                text.resizeTextForBestFit = false;
                break;
        }
    }
}
