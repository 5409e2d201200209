/// <summary>
/// Decides which bonus modifiers apply to the next game from the session game count. Lava or coin
/// frenzy applies when the next game number is a multiple of a remote setting, never on the first
/// game, and lava can also be forced by overrideLava. DoubleFun also needs the roll stored by Roll,
/// which clears LavaPlaced.
/// </summary>
public static class BonusLevels
{
    public static bool IsLava => (NSGameData.GameData.Instance.GamesInSession + 1) % RemoteSettingsProvider.Instance.FLOOR_IS_LAVA_EVERY_X_LEVEL == 0 
        && NSGameData.GameData.Instance.GamesInSession != 0 || overrideLava;
    public static bool IsCoinFrenzy => (NSGameData.GameData.Instance.GamesInSession + 1) % RemoteSettingsProvider.Instance.COIN_FRENZY_EVERY_X_LEVEL == 0
        && NSGameData.GameData.Instance.GamesInSession != 0;
    public static bool overrideLava;
    public static bool overrideCoins;

    public static bool DoubleFun => IsCoinFrenzy && IsLava && roll <= RemoteSettingsProvider.Instance.DOUBLE_FUN_PROBABILITY;
    public static bool LavaPlaced;
    static float roll;
    internal static void Roll()
    {
        roll = UnityEngine.Random.Range(0, 1f);
        LavaPlaced = false;
    }
}
