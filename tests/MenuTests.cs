/*
 * Drives the main menu and its windows through text commands such as "click Name", "frames N",
 * "tap" or "key Escape", sent with Run to a game built by Game.Start or Game.Fresh. Each test then
 * checks three kinds of outcome. Persisted settings are read back by deserializing the JSON stored
 * in PlayerPrefs under GameData.Key. Screen order is read from UIController and Game.Top. Side
 * effects such as muting, opened links or quitting are read as text from Game.Log. The small
 * static helpers find scene objects by name and pull out one component.
 */
using System.Linq;
using Example;
using NSGameData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The class holds no fields; each test builds its own game first, and the static helpers only
    /// read from the game passed to them or from the saved data.
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Reads the saved copy rather than GameData.Instance, so an assert on it proves a change
        /// reached PlayerPrefs and not only memory; each access deserializes afresh, so two reads
        /// can differ if the game saved in between.
        /// </summary>
        static GameData Saved => JsonUtility.FromJson<GameData>(PlayerPrefs.GetString(GameData.Key));

        /// <summary>
        /// Assumes the object exists: the tests show Find returning null for an absent object, and
        /// GetComponent on that null throws.
        /// </summary>
        static T Named<T>(Commands game, string name) => game.Find(name).GetComponent<T>();

        /// <summary>
        /// Taken from sizeDelta.y; the tests treat 45 as the collapsed panel and 390 as the fully
        /// open one.
        /// </summary>
        static float Height(Commands game) => Named<RectTransform>(game, "Settings").sizeDelta.y;

        [Fact]
        public void SoundAndVibrationButtonsSaveSwapIconsAndMute()
        {
            var game = Game.Start();
            // A fresh save starts with vibration off; each Sound click then flips both the saved
            // flag and the button sprite.
            Assert.False(Saved.VibroEnabled);
            game.Run("click Sound");
            Assert.False(Saved.SoundEnabled);
            Assert.Equal("SoundOff", Named<Image>(game, "Sound").sprite.name);
            game.Run("click Sound");
            Assert.True(Saved.SoundEnabled);
            Assert.Equal("SoundOn", Named<Image>(game, "Sound").sprite.name);
            // Carriage returns are stripped so the three log entries match as one block in this
            // exact order, whichever line ending the log uses.
            Assert.Contains("[MasterAudio] muted\n[MainMenuUI::OnBtnSoundClick]\n[MasterAudio] playing again", Game.Log.ToString().Replace("\r", ""));
            // The vibration toggle is invoked by its handler name on UiScreenMain instead of a
            // button name, and its icon is read through the vibroIcon field of the top screen.
            game.Run("click UiScreenMain.OnBtnVibroClick");
            Assert.True(Saved.VibroEnabled);
            Assert.Equal("VibroOn", ((Image)UIController.Instance.TopScreen.Get("vibroIcon")).sprite.name);
        }

        [Fact]
        public void SettingsPanelTweensOpenAndShutIgnoresPressesMidwayAndCollapsesOnShow()
        {
            var game = Game.Start();
            // Collapsed height is 45; six frames into the open tween it must sit strictly between
            // the ends, which shows it animates rather than jumps.
            Assert.Equal(45, Height(game));
            Game.Run(game, "click SettingsButton", "frames 6");
            Assert.InRange(Height(game), 46, 389);
            // Thirty more frames finish the tween: 390 to two decimals, with the Sound button
            // grown to full scale.
            game.Run("frames 30");
            Assert.Equal(390, Height(game), 2);
            Assert.Equal(1, game.Find("Sound").transform.localScale.x, 2);
            // From the open panel the first click starts closing; the second, three frames later,
            // lands mid-tween and must be ignored, so after 30 frames the panel is gone and Find
            // returns null.
            Game.Run(game, "click SettingsButton", "frames 3", "click SettingsButton", "frames 30");
            Assert.Null(game.Find("Settings"));
            // Reopening, leaving through the map and coming back must show the panel collapsed at
            // 45 again with Sound at zero scale, so showing the main screen resets it.
            Game.Run(game, "click SettingsButton", "frames 30", "click Map", "click Exit");
            Assert.Equal(45, Height(game));
            Assert.Equal(0, game.Find("Sound").transform.localScale.x);
        }

        [Fact]
        public void MenuButtonsOpenWindowsAndSetFlags()
        {
            var game = Game.Start();
            // isVip is set through Set by name; after one VipMode click the saved flag reads false
            // and the standard camera is active.
            GameData.Instance.Set("isVip", true);
            Game.Run(game, "click Privacy", "click NoAds", "click VipMode");
            // The privacy button is expected to log OpenURL with the preset privacy address.
            Assert.Contains("Application.OpenURL: " + GamePresets.PRIVACY_POLICY_URL, Game.Log.ToString());
            Assert.True(Saved.IsNoAds);
            Assert.False(Saved.VipEnabled);
            Assert.Equal("StandardCamera", CamMode.ActiveCamera.name);
            // The second click switches to the VIP camera, and the standard camera object can no
            // longer be found.
            game.Run("click VipMode");
            Assert.Equal("VipCamera", CamMode.ActiveCamera.name);
            Assert.Null(game.Find("StandardCamera"));
            // Each menu button must put its screen on top; Return pops it so the next button is
            // clicked from the main menu again.
            foreach (var (button, screen) in new[] { ("Vip", EUIType.VipReminderScreen), ("Map", EUIType.MapScreen), ("Shop", EUIType.ShopScreen) })
            {
                Game.Run(game, "click " + button);
                Assert.Equal(screen, Game.Top);
                UIController.Return();
            }
            // Opening the shop is saved, and opening the map clears the in-memory map
            // notification.
            Assert.True(Saved.ShopVisited);
            Assert.False(GameData.Instance.MapNotification);
        }

        [Theory]
        [InlineData(249, 1, true, false)]
        [InlineData(250, 1, true, true)]
        [InlineData(999, 2, true, false)]
        [InlineData(1000, 2, true, true)]
        [InlineData(1000, 18, true, false)]
        [InlineData(0, 1, false, true)]
        public void CoinIconShowsWhenGemsCoverTheNextSkinOrTheShopWasNeverOpened(int gems, int unlocked, bool visited, bool shown)
        {
            var game = Game.Start();
            GameData.Instance.ShopVisited = visited;
            // The loop starts at 1 and stops before unlocked, so unlocked = 2 unlocks only
            // EPlayerType 1 and unlocked = 1 unlocks none.
            for (int i = 1; i < unlocked; i++)
            {
                GameData.Instance.SetPlayerLockStatus((EPlayerType)i, true);
            }
            // Adding five more and then taking five away lands on the wanted total through both
            // calls, even when gems is 0.
            GameData.Instance.AddCurrency(gems + 5);
            GameData.Instance.MinusCurrency(5);
            // The gem label must show the new total in the text that Look returns, so the display
            // really updated and not only the data.
            Assert.Contains("  Gems: " + gems, game.Look());
            Assert.Equal(shown, game.Find("CoinIcon") != null);
        }

        [Fact]
        public void RateUsMarksItShownShowsStarsUpToThePressAndCloses()
        {
            var game = Game.Start();
            // StarButton4 and then StarButton2: the later press wins, so only Star1 and Star2 stay
            // shown.
            Game.Run(game, "click UiScreenMain.OnBtnRateClick", "click StarButton4", "click StarButton2");
            Assert.True(Saved.RateShowed);
            Assert.Equal(new[] { "Star1", "Star2" }, Stars());
            // Closing and reopening must start with no stars shown, so the choice is not carried
            // over to the next opening.
            Game.Run(game, "click Close", "click UiScreenMain.OnBtnRateClick");
            Assert.Empty(Stars());
            // Close alone returns to the menu without marking the game rated.
            game.Run("click Close");
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            Assert.False(Saved.Rated);
        }

        /// <summary>
        /// GetComponentsInChildren without the includeInactive flag skips inactive objects, so this
        /// lists only the stars that are shown, in hierarchy order.
        /// </summary>
        static string[] Stars() => UIController.Instance.TopScreen.GetComponentsInChildren<Image>().Select(i => i.name).Where(n => n.StartsWith("Star")).ToArray();

        [Theory]
        [InlineData(0, false)]
        [InlineData(3, false)]
        [InlineData(5, true)]
        public void OkRatesAndOpensTheStoreOnlyAtFiveStars(int stars, bool store)
        {
            var game = Game.Start();
            // For the zero row the click targets StarButton0; the expected result is that Ok then
            // keeps the rate screen on top and saves no rating.
            Game.Run(game, "click UiScreenMain.OnBtnRateClick", "click StarButton" + stars, "click Ok");
            Assert.Equal(stars > 0, Saved.Rated);
            Assert.Equal(stars > 0 ? EUIType.MainMenuScreen : EUIType.RateUsScreen, Game.Top);
            // Only the five-star row expects the store address in the log.
            Assert.Equal(store, Game.Log.ToString().Contains("play.google.com"));
        }

        [Fact]
        public void MapRoomButtonRestartsTheRoomAndReturnsAndExitReturns()
        {
            var game = Game.Start();
            // Level 7 is one where KidsRoom is enabled, as the map-fill rows show.
            GameData.Instance.ProgressLvl = 7;
            game.Run("click Map");
            // The bottle is moved away first, so the later check proves that picking the room put
            // it back at the last checkpoint's x.
            PlayerBottleManager.Instance.transform.position = new Vector3(9, 9, 0);
            game.Run("click KidsRoom");
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            Assert.Equal(LevelsControl.Instance.LastCheckpoint.x, PlayerBottleManager.Instance.transform.position.x, 3);
            // Exit on the map returns to the menu without restarting anything.
            Game.Run(game, "click Map", "click Exit");
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
        }

        [Theory]
        [InlineData(0, "0 0 0 IconOn", "0 0 0 disabled IconOff", "0 0 0 disabled IconOff")]
        [InlineData(7, "1 0.4 0 IconOn", "0.4 0 0 IconOn", "0 0 0 disabled IconOff")]
        [InlineData(13, "1 1 0.6 IconOn", "1 0.6 0 IconOn", "0.6 0 0 IconOn")]
        public void MapBottlesFillFiveLevelsEachAndLockedRoomsAreDisabled(int level, string bethroom, string kids, string garage)
        {
            var game = Game.Start();
            GameData.Instance.ProgressLvl = level;
            game.Run("click Map");
            Assert.Equal(new[] { bethroom, kids, garage }, new[] { "Bethroom", "KidsRoom", "Garage" }.Select(r => Room(game, r)));
        }

        static string Room(Commands game, string room)
        {
            // Each fill is formatted with "0.#", so 1 prints as 1, 0.4 as 0.4, and anything finer
            // is rounded to one decimal.
            var fills = Enumerable.Range(0, 3).Select(i => Named<Image>(game, room + "Fill" + i).fillAmount.ToString("0.#"));
            // interactable decides whether " disabled " or a single space goes between the fills
            // and the icon, and the icon comes from the buttonIcon field of the UILevelButton on
            // the button's parent.
            return string.Join(" ", fills) + (Named<Button>(game, room).interactable ? " " : " disabled ") + ((Image)game.Find(room).transform.parent.GetComponent<UILevelButton>().Get("buttonIcon")).sprite.name;
        }

        [Fact]
        public void ScreenStackReusesScreensReturnsToTheOneBelowAndTransitStaysOutside()
        {
            var game = Game.Start();
            var menu = UIController.Instance.TopScreen;
            var map = UIController.ShowWindow(EUIType.MapScreen);
            // Title is absent while the map is up and present again on the menu, so it belongs to
            // the main menu screen.
            Assert.Null(game.Find("Title"));
            UIController.Return();
            // Opening a screen that was already created returns the same instance.
            Assert.Same(map, UIController.ShowWindow(EUIType.MapScreen));
            // The transit overlay brings its own Title, "Please wait", without becoming TopScreen;
            // hiding it leaves Title absent again until Return shows the menu.
            UIController.ShowTransit();
            Assert.Equal("Please wait", Named<Text>(game, "Title").text);
            Assert.Same(map, UIController.Instance.TopScreen);
            UIController.HideTransit();
            Assert.Null(game.Find("Title"));
            UIController.Return();
            Assert.Same(menu, UIController.Instance.TopScreen);
            Assert.NotNull(game.Find("Title"));
        }

        [Fact]
        public void HideWindowAndCloseAllTurnNothingBackOn()
        {
            var game = Game.Start();
            var menu = UIController.Instance.TopScreen;
            UIController.ShowWindow(EUIType.MapScreen);
            UIController.ShowWindow(EUIType.ShopScreen);
            // Hiding a window below the top takes it out of the stack, so Return from the shop
            // skips the map and lands on the menu.
            UIController.HideWindow(EUIType.MapScreen);
            UIController.Return();
            Assert.Same(menu, UIController.Instance.TopScreen);
            UIController.ShowWindow(EUIType.MapScreen);
            // Hiding the top map leaves the menu as TopScreen but, unlike Return, does not turn it
            // back on: Title stays absent.
            UIController.HideWindow(EUIType.MapScreen);
            Assert.Same(menu, UIController.Instance.TopScreen);
            Assert.Null(game.Find("Title"));
            // CloseAllWindows empties the stack, so TopScreen becomes null.
            UIController.CloseAllWindows();
            Assert.Null(UIController.Instance.TopScreen);
        }

        [Theory]
        [InlineData(EUIType.ShopScreen, EUIType.MainMenuScreen)]
        [InlineData(EUIType.VipReminderScreen, EUIType.MainMenuScreen)]
        [InlineData(EUIType.RateUsScreen, EUIType.MainMenuScreen)]
        [InlineData(EUIType.MapScreen, EUIType.MainMenuScreen)]
        [InlineData(EUIType.PauseScreen, EUIType.PauseScreen)]
        public void EscapeReleasedReturnsFromTheShopVipRateAndMap(EUIType open, EUIType after)
        {
            var game = Game.Start();
            // The window is opened by invoking UIController.ShowWindow with the enum name, then
            // Escape is sent as a key.
            Game.Run(game, "click UIController.ShowWindow " + open, "key Escape");
            Assert.Equal(after, Game.Top);
            // A screen that takes no Back, such as the pause screen, quits.
            Assert.Equal(open == after, Host.QuitRequested);
        }

        [Fact]
        public void EscapeGoesBackFromTheConsentSelectPageAndQuitsElsewhere()
        {
            // Fresh starts on the hello screen; two Next clicks reach the select page, and Escape
            // must step back to the Description page.
            var game = Game.Fresh();
            Game.Run(game, "click Next", "click Next", "key Escape");
            Assert.Equal(UiScreenHello.PageType.Description, ((UiScreenHello)UIController.Instance.TopScreen).CurrentPage);
            // On the Description page Escape quits instead: Run returns false here and
            // Application.Quit shows in the log.
            Assert.False(game.Run("key Escape"));
            Assert.Contains("Application.Quit", Game.Log.ToString());
        }

        [Fact]
        public void ADestroyedSceneHearsNoMoreGemOrVipModeChanges()
        {
            var game = Game.Start();
            GameData.Instance.Set("isVip", true);
            GameData.Instance.VipEnabled = false;
            // Two separate Gems labels are captured, one on the menu and one in the shop, before
            // the scene is destroyed.
            var menuGems = Named<Text>(game, "Gems");
            Game.Run(game, "click Shop", "frames 2");
            var shopGems = Named<Text>(game, "Gems");
            var camera = CamMode.ActiveCamera;
            Object.Destroy(game.Scene);
            // Unity carries out Destroy at the end of the frame, so one frame passes before the
            // changes are made.
            Host.Frame();
            GameData.Instance.AddCurrency(5);
            GameData.Instance.VipEnabled = true;
            // Both labels must stay at 0 and the camera must stay the same, so the destroyed scene
            // no longer reacts to gem or VIP changes.
            Assert.Equal(new[] { "0", "0" }, new[] { menuGems.text, shopGems.text });
            Assert.Same(camera, CamMode.ActiveCamera);
        }

        [Theory]
        [InlineData(EUIType.PauseScreen)]
        [InlineData(EUIType.ExitScreen)]
        public void PauseAndExitStopTimeAndSoundWhileOpen(EUIType screen)
        {
            var game = Game.Start();
            game.Run("click UIController.ShowWindow " + screen);
            // Opening either window sets timeScale to 0, and the newest log entry must be the
            // mute.
            Assert.Equal(0, Time.timeScale);
            Assert.EndsWith("[MasterAudio] muted", Game.Log.ToString().TrimEnd());
            // Close restores timeScale to 1, unmutes and returns to the menu.
            game.Run("click Close");
            Assert.Equal(1, Time.timeScale);
            Assert.EndsWith("[MasterAudio] playing again", Game.Log.ToString().TrimEnd());
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
        }

        [Fact]
        public void ExitQuitReturnsAndMovesTheActivityToTheBackground()
        {
            var game = Game.Start();
            // Quit here is not Application.Quit: the expected log is the call that moves the
            // Android activity to the background, with the menu back on top and time running.
            Game.Run(game, "click UIController.ShowWindow ExitScreen", "click Quit");
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            Assert.Equal(1, Time.timeScale);
            Assert.Contains("currentActivity.moveTaskToBack(True)", Game.Log.ToString());
        }

        [Fact]
        public void TutorialTintSitsOverTheWorldPointFreezesTimeAndATapOrPauseHidesIt()
        {
            var game = Game.Start();
            // A tap and 60 frames start the round before the tint is fetched through the tint
            // field of UITutorial.
            Game.Run(game, "tap", "frames 60");
            var tint = (GameObject)UIController.Instance.GetComponent<UITutorial>().Get("tint");
            var at = new Vector3(2, 1, 0);
            UITutorial.ShowAt(at);
            Assert.True(tint.activeSelf);
            // The tint must land exactly at the point the active camera's WorldToScreenPoint gives
            // for the world point.
            Assert.Equal(CamMode.ActiveCamera.WorldToScreenPoint(at), tint.transform.position);
            Assert.Equal(0, Time.timeScale);
            // A tap hides the tint and restarts time; after a second ShowAt, Pause hides it as
            // well.
            game.Run("tap");
            Assert.False(tint.activeSelf);
            Assert.Equal(1, Time.timeScale);
            UITutorial.ShowAt(at);
            game.Run("click UITutorial.Pause");
            Assert.False(tint.activeSelf);
        }

        [Theory]
        [InlineData(1080, 1920, 0, 60f, false)]
        [InlineData(1125, 2436, 132, 70.2f, true)]
        [InlineData(1536, 2048, 0, 60f, false)]
        public void LayoutFollowsTheScreen(int w, int h, int gap, float fov, bool narrow)
        {
            // A Rect from y 0 with height h - gap leaves only the top strip outside the safe area,
            // because Unity's screen y grows upward.
            var game = Game.Start(setup: () => Host.SetScreen(w, h, new Rect(0, 0, w, h - gap)));
            // The top edge clears the notch; the bottom stays where the scene puts it (a 100-unit root).
            var root = (RectTransform)UIController.Instance.ScreensRoot.transform;
            Assert.Equal(-gap, root.offsetMax.y, 2);
            Assert.Equal(-50, root.offsetMin.y, 2);
            Assert.Equal(fov, CamMode.ActiveCamera.fieldOfView, 1);
            // On the narrow screen TopPanel drops by 160; LevelProgress is checked after a tap,
            // where it drops by 130.
            Assert.Equal(narrow ? -160 : 0, Named<RectTransform>(game, "TopPanel").anchoredPosition.y);
            game.Run("tap");
            Assert.Equal(narrow ? -130 : 0, Named<RectTransform>(game, "LevelProgress").anchoredPosition.y);
        }

        [Theory]
        [InlineData("English", null)]
        [InlineData("Russian", "Cyrillic")]
        public void RussianTextsGetTheReplacementFont(string language, string font)
        {
            // The language is set in setup, before the menu is built; the null-conditional makes a
            // Title with no font match the null row.
            var game = Game.Start(setup: () => I2.Loc.LocalizationManager.CurrentLanguage = language);
            Assert.Equal(font, Named<Text>(game, "Title").font?.name);
        }
    }
}
