using NSGameData;
using UnityEngine;

public static class HapticFeedback
{
    public enum HapticForce
    {
        Medium,
        Heavy
    }

    // Handheld.Vibrate has one strength, so every force gives the same vibration.
    public static void DoHaptic(HapticForce force)
    {
        if (GameData.Instance.VibroEnabled)
        {
            Handheld.Vibrate();
        }
    }
}
