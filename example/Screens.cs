/*
 * Builds the game's UI in code and hands it to UIController. Canvas stores the prefabs holder and
 * skin settings in static fields, then makes the canvas roots. It fills a new UISettings with a
 * HUD prefab and one UIData per screen type, and attaches UIController, ScreenRefactor and
 * UITutorial to the canvas. Each screen builder starts from Screen<T>, which gives the screen its
 * component, type and a Root content object, then adds labels, images and buttons to that content.
 * Buttons get persistent listeners that name a method of a target as a string. Every builder reads
 * holder or players, so Canvas must set both before calling any of them.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// The canvas with UIController and the screen prefabs of its UISettings: one for every
    /// EUIType the code shows. Screens that no script of src/ defines are plain UIScreens.
    /// </summary>
    public static partial class Screens
    {
        /// <summary>
        /// Set from the prefabs argument at the start of each Canvas call. Screen&lt;T&gt; and Page
        /// pass it to Ui, so a builder run before Canvas would pass null.
        /// </summary>
        static Transform holder;
        /// <summary>
        /// Skin settings given to the main menu, shop and tile components; like holder, it must be
        /// set before those builders run.
        /// </summary>
        static PlayersSettings players;

        /// <summary>
        /// The order matters: the static fields first, then the screen prefabs while the list is
        /// built, then UIController, which receives the finished settings.
        /// </summary>
        public static void Canvas(Transform scene, Transform prefabs, StateGameManager state, GameController game, PlayersSettings playersSettings)
        {
            // Must stay above the builder calls in the list below, which read these two fields.
            holder = prefabs;
            players = playersSettings;
            var canvas = Ui("Canvas", scene);
            var screensRoot = Ui("Screens", canvas.transform);
            var ui = ScriptableObject.CreateInstance<UISettings>();
            ui.hudPrefab = Hud();
            // Fourteen entries, one per type named here, while the HUD sits apart in hudPrefab.
            // Plain screens carry only a title. Dialog adds a Close button, and a Quit button only
            // for ExitScreen, where quit is true.
            ui.screensPrefabs = new List<UIData>
            {
                Data(EUIType.MainMenuScreen, MainMenu()),
                Data(EUIType.GameOverScreen, GameOver(state)),
                Data(EUIType.SecondChanceScreen, SecondChance()),
                Data(EUIType.ShopScreen, Shop()),
                Data(EUIType.VipReminderScreen, Plain(EUIType.VipReminderScreen, "VIP: more coins every level")),
                Data(EUIType.WaitingScreen, Plain(EUIType.WaitingScreen, "Please wait")),
                Data(EUIType.RateUsScreen, RateUs()),
                Data(EUIType.MapScreen, Map()),
                Data(EUIType.ExitScreen, Dialog<UIExit>(EUIType.ExitScreen, "Leave the game?", true)),
                Data(EUIType.PauseScreen, Dialog<UIPause>(EUIType.PauseScreen, "Paused")),
                Data(EUIType.GdprScreen, Hello()),
                Data(EUIType.ChinaStartScreen, Plain(EUIType.ChinaStartScreen, "健康游戏忠告")),
                Data(EUIType.ChinaID, ChinaId()),
                Data(EUIType.ChinaEndTime, Plain(EUIType.ChinaEndTime, "今日游戏时间已用完 / Your play time for today is up")),
            };
            // screensRoot is shared. UIController gets the object and ScreenRefactor, on the next
            // line, gets its RectTransform, so both work on the same root.
            canvas.Add<UIController>().Set("screensRoot", screensRoot).Set("hudRoot", Ui("Hud", canvas.transform))
                .Set("waitingRoot", Ui("Waiting", canvas.transform)).Set("_uiSettings", ui).Set("gamePlay", game)
                .Set("_stateGameManager", state).Set("_testScreen", Ui("TestScreen", canvas.transform));
            canvas.Add<ScreenRefactor>().Set("screenRoot", screensRoot.GetComponent<RectTransform>());
            canvas.Add<UITutorial>().Set("tint", Ui("TutorialTint", canvas.transform, typeof(Image)));
        }

        static UIData Data(EUIType type, GameObject prefab)
        {
            return new UIData { screenType = type, screenPrefab = prefab };
        }

        /// <summary>
        /// Gives every screen the same shape: an object named after the type that holds the T
        /// component, plus a Root object returned through content that the builder fills and that
        /// becomes rootView. It returns the component so callers can keep chaining Set.
        /// </summary>
        static T Screen<T>(EUIType type, out Transform content) where T : UIScreen
        {
            var go = Ui(type.ToString(), holder);
            content = Ui("Root", go.transform).transform;
            return go.Add<T>().Set("screenType", type).Set("rootView", content.gameObject);
        }

        /// <summary>
        /// The UIScreen component is not kept here, so the screen object is reached from
        /// content.parent instead.
        /// </summary>
        static GameObject Plain(EUIType type, string title)
        {
            Screen<UIScreen>(type, out var content);
            Label("Title", content, title);
            return content.parent.gameObject;
        }

        /// <summary>
        /// Continue calls NextRoom on the StateGameManager passed in rather than on the screen, so
        /// a plain UIScreen is enough here.
        /// </summary>
        static GameObject GameOver(StateGameManager state)
        {
            var over = Screen<UIScreen>(EUIType.GameOverScreen, out var content);
            Label("Title", content, "Level over");
            Press("Continue", content, state, "NextRoom");
            return over.gameObject;
        }

        /// <summary>
        /// Public, unlike the other helpers; text defaults to empty for labels that their screen
        /// fills in later.
        /// </summary>
        public static Text Label(string name, Transform parent, string text = "")
        {
            var label = Ui(name, parent).Add<Text>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// fill becomes Image.fillAmount, which runs from 0 to 1. The default 1 shows the whole
        /// image, and 0 starts the level progress bar and the map bottle fills empty.
        /// </summary>
        static Image Picture(string name, Transform parent, float fill = 1f)
        {
            var image = Ui(name, parent).Add<Image>();
            image.fillAmount = fill;
            return image;
        }

        /// <summary>A button wired in the scene to a method of target, as the inspector does.</summary>
        static Button Press(string name, Transform parent, Object target, string method, object argument = null)
        {
            var button = Ui(name, parent).Add<Button>();
            // A null target leaves the button without a listener. Map relies on this for room
            // buttons, which it hands to UILevelButton instead.
            if (target != null)
            {
                // The optional argument is passed along with the method name. RateUs uses it to
                // send each star's number.
                button.onClick.AddPersistentListener(target, method, argument);
            }
            return button;
        }

        /// <summary>
        /// Made through Screen&lt;T&gt; like a screen, but Canvas stores it in hudPrefab rather
        /// than in the screens list.
        /// </summary>
        static GameObject Hud()
        {
            var hud = Screen<UiScreenIngame>(EUIType.GamePlayHUD, out var content);
            var fillRoot = Ui("LevelProgress", content);
            // UIFill gets two level labels and a fill picture that starts at 0, and the HUD then
            // receives the UIFill on the next line.
            var fill = fillRoot.Add<UIFill>().Set("labelA", Label("LevelA", fillRoot.transform)).Set("labelB", Label("LevelB", fillRoot.transform))
                .Set("levelProgress", Picture("Fill", fillRoot.transform, 0));
            hud.Set("levelProgress", fill).Set("gemsLabel", Label("Gems", content));
            return hud.gameObject;
        }

        /// <summary>
        /// The sound and vibration buttons also act as icons. An Image is added to each button's
        /// object and handed to the menu with on and off sprites, so the menu can swap the sprite
        /// in place.
        /// </summary>
        static GameObject MainMenu()
        {
            var menu = Screen<UiScreenMain>(EUIType.MainMenuScreen, out var content);
            var top = Ui("TopPanel", content);
            var settings = Ui("Settings", content);
            var panel = Ui("ButtonsPanel", settings.transform);
            var sound = Press("Sound", panel.transform, menu, "OnBtnSoundClick");
            var vibro = Press("Vibro", panel.transform, menu, "OnBtnVibroClick");
            // The restore-purchase and rate buttons are created inside this chain. They are
            // reached only through SettingsBack's transform fields and their own listeners.
            var back = settings.Add<SettingsBack>().Set("settingsBg", settings.GetComponent<RectTransform>())
                .Set("buttonsPanel", panel.GetComponent<RectTransform>()).Set("soundButtonTransform", sound.transform)
                .Set("restorePurchaseButtonTransform", Press("RestorePurchase", panel.transform, menu, "OnBtnRestorePutchaseClick").transform)
                .Set("vibroButtonTransform", vibro.transform)
                .Set("rateButtonTransform", Press("Rate", panel.transform, menu, "OnBtnRateClick").transform);
            // restorePurchaseBtn is a separate plain object under content, not the RestorePurchase
            // button inside the settings panel. enoughMoneyIconRoot is given a label's object.
            menu.Set("topPanelRectTr", top.GetComponent<RectTransform>()).Set("diamondsValueText", Label("Gems", top.transform))
                .Set("_settingsBack", back).Set("_playersSettings", players)
                .Set("enoughMoneyIconRoot", Label("CoinIcon", top.transform, "coin").gameObject)
                .Set("soundIcon", sound.gameObject.Add<Image>())
                .Set("soundOnSprite", Art("SoundOn")).Set("soundOffSprite", Art("SoundOff"))
                .Set("vibroIcon", vibro.gameObject.Add<Image>())
                .Set("vibroOnSprite", Art("VibroOn")).Set("vibroOffSprite", Art("VibroOff"))
                .Set("restorePurchaseBtn", Ui("RestorePurchaseBtn", content));
            // The title's object also gets LocalizeReplaceFont with a font made by name in code.
            Label("Title", content, "Tap to play").gameObject.Add<LocalizeReplaceFont>().Set("font", new Font("Cyrillic"));
            Press("SettingsButton", top.transform, menu, "OnBtnSettingsClick");
            Press("Shop", content, menu, "OnBtnPlayersShopClick");
            Press("Map", content, menu, "OnBtnMapClick");
            Press("NoAds", content, menu, "OnBtnNoAdsClick");
            Press("Vip", content, menu, "OnBtnVipClick");
            Press("VipMode", content, menu, "OnBtnVipModeClick");
            Press("Privacy", content, menu, "OnBtnPolicyClick");
            return menu.gameObject;
        }

        /// <summary>
        /// UiScreenFail gets a 3 second second-chance time and a 1 second thanks delay. The
        /// countdown picture starts full because Picture's fill defaults to 1.
        /// </summary>
        static GameObject SecondChance()
        {
            var fail = Screen<UiScreenFail>(EUIType.SecondChanceScreen, out var content);
            var chance = Ui("SecondChance", content);
            fail.Set("noThanksBtn", Press("NoThanks", content, fail, "OnBtnRegretClick").gameObject)
                .Set("diamondsValueText", Label("Gems", content)).Set("completePercentText", Label("Percent", content))
                .Set("secondChanceRoot", chance).Set("secondChanceTimeImage", Picture("Countdown", chance.transform))
                .Set("secondChanceTime", 3f).Set("showThanksDelay", 1f);
            // Continue sits inside the second-chance root, next to the countdown, while NoThanks
            // sits on content.
            Press("Continue", chance.transform, fail, "OnContinueClick");
            return fail.gameObject;
        }

        static GameObject RateUs()
        {
            var rate = Screen<UIRateUs>(EUIType.RateUsScreen, out var content);
            var stars = new List<Image>();
            // i runs from 1 to 5, so names and the button argument use star numbers while stars[i
            // - 1] indexes the zero-based list. For example, star 3 is StarButton3 with argument
            // 3, and its picture is stars[2].
            for (int i = 1; i <= 5; i++)
            {
                Press("StarButton" + i, content, rate, "OnBtnStarClicked", i);
                stars.Add(Picture("Star" + i, content));
                Label("Star", stars[i - 1].transform, "*" + i);
            }
            // The Ok button is created inside the chain and stored as btnOk along with the five
            // star pictures.
            rate.Set("starsUpvote", stars).Set("btnOk", Press("Ok", content, rate, "OnOkClicked"));
            Press("Close", content, rate, "OnCloseClicked");
            return rate.gameObject;
        }

        static GameObject Map()
        {
            var map = Screen<UIMap>(EUIType.MapScreen, out var content);
            // One room object per entry of GamePresets.ROOM_SEQUENCE, in that order, so the map
            // follows the same sequence that GameData uses for room progress.
            foreach (var room in GamePresets.ROOM_SEQUENCE)
            {
                var go = Ui("Room_" + room, content);
                var button = Press(room.ToString(), go.transform, null, null);
                // UILevelButton gets the room type, the button and three pictures, each with an
                // active and an inactive sprite.
                var level = go.Add<UILevelButton>().Set("roomType", room).Set("button", button)
                    .Set("buttonIcon", Picture("Icon", go.transform)).Set("buttonOutline", Picture("Outline", go.transform))
                    .Set("buttonGradient", Picture("Gradient", go.transform))
                    .Set("activeIcon", Art("IconOn")).Set("inactiveIcon", Art("IconOff"))
                    .Set("activeOutline", Art("OutlineOn")).Set("inactiveOutline", Art("OutlineOff"))
                    .Set("activeGradient", Art("GradientOn")).Set("inactiveGradient", Art("GradientOff"));
                // Three bottles per room. Each fill's name joins the room name, "Fill" and the
                // index, so names differ across rooms, and every fill starts at 0.
                for (int i = 0; i < 3; i++)
                {
                    var bottle = Ui("Bottle" + i, go.transform);
                    bottle.Add<UIBottle>().Set("outline", Picture("Outline", bottle.transform)).Set("inline", Picture(room + "Fill" + i, bottle.transform, 0))
                        .Set("activeOutline", Art("BottleOn")).Set("inactiveOutline", Art("BottleOff"));
                }
            }
            // Room objects and the Exit button share content, which UIMap receives as
            // levelButtonRoot.
            map.Set("levelButtonRoot", content);
            Press("Exit", content, map, "OnBtnExitClick");
            return map.gameObject;
        }

        /// <summary>
        /// The listeners name OnCloseClicked, and OnQuitClicked when quit is true, so T must have
        /// those methods.
        /// </summary>
        static GameObject Dialog<T>(EUIType type, string title, bool quit = false) where T : UIScreen
        {
            var dialog = Screen<T>(type, out var content);
            Label("Title", content, title);
            Press("Close", content, dialog, "OnCloseClicked");
            if (quit)
            {
                Press("Quit", content, dialog, "OnQuitClicked");
            }
            return dialog.gameObject;
        }

        static GameObject Hello()
        {
            var hello = Screen<UiScreenHello>(EUIType.GdprScreen, out var content);
            var pages = new List<UiScreenHello.HelloPage>();
            // Pages are made in Enum.GetValues order and read back by position:
            // (int)PageType.Select for the toggles, and 0, 1 and 3 for the buttons below. The enum
            // therefore needs at least four values.
            foreach (UiScreenHello.PageType type in System.Enum.GetValues(typeof(UiScreenHello.PageType)))
            {
                var page = Ui(type.ToString(), content);
                // Each page's text gets a TextReplacer term built from "Consent/" and the page
                // type's name.
                Label("Text", page.transform).gameObject.Add<TextReplacer>().Set("term", "Consent/" + type);
                pages.Add(new UiScreenHello.HelloPage { type = type, body = page });
            }
            var select = pages[(int)UiScreenHello.PageType.Select].body.transform;
            ((UnityEngine.Events.UnityEvent)hello.Get("showBegin")).AddPersistentListener(pages[0].body, "SetActive", true);
            // Both consent toggles sit on the Select page, and the screen gets the pages as an
            // array.
            hello.Set("pages", pages.ToArray())
                .Set("analyticsToggle", Ui("Analytics", select).Add<Toggle>())
                .Set("advertisingToggle", Ui("Advertising", select).Add<Toggle>());
            // The page flow: Next on page 0 calls DescriptionCanvOn, Next on page 1 calls
            // SelectCanvOn, Start on Select calls StartHello, and Pass on page 3 calls
            // WarningPass.
            Press("Next", pages[0].body.transform, hello, "DescriptionCanvOn");
            Press("Next", pages[1].body.transform, hello, "SelectCanvOn");
            Press("Start", select, hello, "StartHello");
            Press("Pass", pages[3].body.transform, hello, "WarningPass");
            return hello.gameObject;
        }

        static GameObject ChinaId()
        {
            var china = Screen<ChinaID>(EUIType.ChinaID, out var content);
            // The pop-up holds the response message and its own OK button.
            var popUp = Ui("PopUp", content);
            china.Set("popUp", popUp).Set("respMessage", Label("Message", popUp.transform))
                .Set("inputField_name", Ui("Name", content).Add<InputField>())
                .Set("inputField_ID", Ui("ID", content).Add<InputField>())
                .Set("confirm_Button", Press("Confirm", content, china, "ConfirmID"));
            Label("Title", content, "实名认证 / Real-name check");
            // The pop-up's button calls ConfirmButton, while confirm_Button, set above, calls
            // ConfirmID.
            Press("PopUpOk", popUp.transform, china, "ConfirmButton");
            return china.gameObject;
        }
    }
}
