/*
 * Identifiers for screens and the gameplay HUD, numbered implicitly from 0.
 */
namespace Runtime.Constants
{
    public enum EUIType
    {
        MainMenuScreen,
        GameOverScreen,
        GamePlayHUD,
        GdprScreen,
        SecondChanceScreen,
        ShopScreen,
        VipReminderScreen,
        WaitingScreen,
        RateUsScreen,
        MapScreen,
        ExitScreen,
        PauseScreen,
        ChinaStartScreen,
        ChinaID,
        ChinaEndTime,
        /// <summary>
        /// Undefined is last, implicitly 15; an unset EUIType is MainMenuScreen, not this.
        /// </summary>
        Undefined,
    }
}
