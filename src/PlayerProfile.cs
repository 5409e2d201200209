using NSGameData;

namespace Profile
{
    public static class PlayerProfile
    {
        // True when the game started with no saved GameData (loads it if not loaded yet).
        public static bool FirstStart => GameData.Instance.FirstStart;
    }
}
