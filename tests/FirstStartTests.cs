/*
 * Runs the game's first start through xUnit: Game.Fresh builds a new game, Game.Run feeds it text
 * commands (clicks, typed text, frame counts, network switches), and the asserts read the top
 * screen, PlayerPrefs, the Timer and the save folder. Private members of screens and controllers
 * are read through Get with the field's name. Several tests reopen a game on Game.DataPath to
 * check that a choice or an age result carries over to the next start. Timer tests read the local
 * clock and, in Curfew hours, only check that the timer stays off.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Consent, the real-name age check and the daily play-time limit for minors.</summary>
    public class FirstStartTests
    {
        /// <summary>
        /// Reads the top screen's private "pages" array and indexes it by the PageType value, so
        /// the enum's order must match the array's order.
        /// </summary>
        static GameObject Page(UiScreenHello.PageType type) =>
            ((UiScreenHello.HelloPage[])UIController.Instance.TopScreen.Get("pages"))[(int)type].body;

        /// <summary>
        /// The cast only holds while the age check screen is on top; otherwise it throws.
        /// </summary>
        static ChinaID China => (ChinaID)UIController.Instance.TopScreen;

        [Fact]
        public void ConsentPagesShowOneAtATimeAndStartLeadsToTheAgeCheck()
        {
            var game = Game.Fresh();
            Assert.Equal(EUIType.GdprScreen, Game.Top);
            Assert.True(Page(UiScreenHello.PageType.Welcome).activeSelf);
            bool raised = false;
            UiScreenHello.OnConsentDialogShownEvent += () => raised = true;

            Game.Run(game, "click Next", "click Next");
            // The expected array follows PageType in value order: after two Next clicks from
            // Welcome, only the third page is active.
            Assert.Equal(new[] { false, false, true, false }, Enum.GetValues<UiScreenHello.PageType>().Select(p => Page(p).activeSelf));
            Assert.Contains("Choose what you allow", game.Look());
            Game.Run(game, "click Start", "frames 2");

            Assert.True(raised);
            Assert.Equal(EUIType.ChinaID, Game.Top);
            Assert.True(NSGameData.GameData.Instance.AnaliticsAllowed && NSGameData.GameData.Instance.AdsAllowed);
        }

        [Fact]
        public void RefusedConsentIsSavedAndItsWarningPassesOn()
        {
            var game = Game.Fresh();
            // Clicking Advertising before Start turns the ad consent off, which leads to the
            // Warning page instead of the age check.
            Game.Run(game, "click Next", "click Next", "click Advertising", "click Start");
            Assert.True(Page(UiScreenHello.PageType.Warning).activeSelf);
            Assert.False(NSGameData.GameData.Instance.AdsAllowed);

            Game.Run(game, "click Pass", "frames 2");
            Assert.Equal(EUIType.ChinaID, Game.Top);

            // The toggles start from the saved choices.
            game = Game.Fresh(Game.DataPath);
            Game.Run(game, "click Next", "click Next");
            Assert.False(((UnityEngine.UI.Toggle)UIController.Instance.TopScreen.Get("advertisingToggle")).isOn);
        }

        /// <summary>
        /// Worked cases: 17 and 15 characters enable Confirm, 14 do not, and an empty name disables
        /// it even with 18 characters.
        /// </summary>
        [Theory]
        [InlineData("张三", "11010119900307351", true)]
        [InlineData("张三", "110101199003073", true)]
        [InlineData("张三", "11010119900307", false)]
        [InlineData("", "110101199003073511", false)]
        public void ConfirmNeedsANameAndFifteenCharacters(string name, string id, bool enabled)
        {
            var game = Game.Fresh();
            Game.Run(game, "click Next", "click Next", "click Start", "frames 2", "type Name " + name, "type ID " + id);
            Assert.Equal(enabled, ((UnityEngine.UI.Button)China.Get("confirm_Button")).interactable);
        }

        [Fact]
        public void AnAdultGoesOnAndIsNotAskedAgain()
        {
            // Counting the files first lets the check hold when earlier tests in the same process
            // have already saved.
            int saved = Directory.Exists(FileUtils.SavePath) ? Directory.GetFiles(FileUtils.SavePath).Length : 0;
            // With no argument, Start is expected to pass the check as an adult, so ID 18 is
            // stored.
            var game = Game.Start();
            Assert.Equal(18, PlayerPrefs.GetInt("ID"));
            // The answer's code and message are saved, not who was checked (the folder is fixed at
            // the first save of the process).
            Assert.Equal(saved + 1, Directory.GetFiles(FileUtils.SavePath).Length);
            Assert.All(Directory.GetFiles(FileUtils.SavePath), f => Assert.DoesNotContain(Game.AdultId, File.ReadAllText(f)));
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            Assert.False(Timer.Instance.timerEnabled);

            // Reopening on the same data path and clicking through consent lands on the main menu,
            // so the saved result skips the age check.
            Game.Run(Game.Fresh(Game.DataPath), "click Next", "click Next", "click Start", "frames 2");
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
        }

        [Fact]
        public void AMinorGetsTheTimerNowAndAtTheNextStart()
        {
            Game.Start(Game.MinorId);
            Assert.Equal(5, PlayerPrefs.GetInt("ID"));
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            // In Curfew hours the timer is expected to stay off even for a minor.
            Assert.Equal(!Curfew, Timer.Instance.timerEnabled);

            Game.Run(Game.Fresh(Game.DataPath), "click Next", "click Next", "click Start", "frames 2");
            Assert.Equal(!Curfew, Timer.Instance.timerEnabled);
        }

        [Theory]
        [InlineData("110101199003073512", true, "身份证号校验码错误 / wrong check digit")]
        [InlineData(Game.AdultId, false, "网络不给力")]
        [InlineData(Game.AdultId, true, "服务器响应为空")]
        public void ARefusalOrNoAnswerShowsThePopUp(string id, bool network, string message)
        {
            var game = Game.Fresh();
            Game.Run(game, "click Next", "click Next", "click Start", "frames 2", "type Name 张三", "type ID " + id, network ? "net on" : "net off");
            // Only the adult id with the network on reaches the service. Switching the service off
            // in that case gives the empty-answer message, and the finally turns it back on so
            // that later tests find it running.
            bool down = network && id == Game.AdultId;
            if (down)
            {
                Game.Service(false);
            }
            try
            {
                game.Run("click Confirm");
            }
            finally
            {
                if (down)
                {
                    Game.Service(true);
                }
            }
            Assert.Equal(EUIType.ChinaID, Game.Top);
            Assert.Contains("Message: " + message, game.Look());
            // A refused or unanswered check stores nothing, so ID stays 0.
            Assert.Equal(0, PlayerPrefs.GetInt("ID"));
        }

        [Fact]
        public void ChinaIdTestSendsItsRequestOnStart()
        {
            var game = Game.Start();
            // Clearing the log first means that the respCode found comes from this request and not
            // from the check made by Game.Start.
            Game.Log.GetStringBuilder().Clear();
            Game.Run(game, "prop ChinaIdTest", "frames 2");
            Assert.Contains("\"respCode\":\"4\"", Game.Log.ToString());
        }

        /// <summary>
        /// True from 22:00 through 07:59 local time.
        /// </summary>
        static bool Curfew => DateTime.Now.Hour >= 22 || DateTime.Now.Hour < 8;

        /// <summary>The timer's day rules, from the same clock the timer reads.</summary>
        [Theory]
        [InlineData(0, 100f, false, 100f)]
        [InlineData(1, 100f, false, 0f)]
        [InlineData(0, 100f, true, 100f)]
        [InlineData(0, -1f, false, 0f)]
        public void TimerDayRules(int daysAgo, float played, bool listed, float resumed)
        {
            Game.Start();
            var now = DateTime.Now;
            var timer = Timer.Instance;
            if (listed)
            {
                ((System.Collections.Generic.List<int>)timer.Get("selebrates")).Add(now.DayOfYear);
            }
            // Worked: 10800 s on listed days and weekends, 5400 s on other days, so the test
            // expects the same allowance as the timer.
            float allowance = listed || now.DayOfWeek == DayOfWeek.Saturday || now.DayOfWeek == DayOfWeek.Sunday ? 10800f : 5400f;
            PlayerPrefs.SetInt("ID", 5);
            // A daysAgo of 1 stores yesterday, and the played time is then expected to restart at
            // 0 (second case). A daysAgo of 0 keeps 100.
            PlayerPrefs.SetInt("Day", now.AddDays(-daysAgo).DayOfYear);
            // -1 stands for a used-up day.
            PlayerPrefs.SetFloat("PlayedTime", played < 0 ? allowance : played);

            timer.StartTimer();

            if (Curfew)
            {
                Assert.False(timer.timerEnabled || timer.timeEnded);
                return;
            }
            Assert.Equal(allowance, timer.playTime);
            // A used-up day resumes at the full allowance, with the timer off, timeEnded set and
            // ChinaEndTime on top.
            Assert.Equal(played < 0 ? allowance : resumed, timer.timeElapsed);
            Assert.Equal(played >= 0, timer.timerEnabled);
            Assert.Equal(played < 0, timer.timeEnded);
            Assert.Equal(played < 0 ? EUIType.ChinaEndTime : EUIType.MainMenuScreen, Game.Top);
        }

        [Fact]
        public void TheAllowanceRunsOutBehindTheEndWindow()
        {
            var game = Game.Start(Game.MinorId);
            var timer = Timer.Instance;
            if (Curfew)
            {
                Assert.False(timer.timerEnabled);
                return;
            }
            // With 2 seconds left, 130 frames are expected to use up the allowance and save
            // PlayedTime equal to playTime.
            timer.timeElapsed = timer.playTime - 2;
            game.Run("frames 130");

            Assert.True(timer.timeEnded);
            Assert.Equal(timer.playTime, PlayerPrefs.GetFloat("PlayedTime"));
            Assert.Equal(EUIType.ChinaEndTime, Game.Top);
            game.Run("tap");
            // The tap on the end screen is expected to leave the game's private state machine in
            // Undefined.
            Assert.Equal(GameController.State.Undefined, ((MonsterLove.StateMachine.StateMachine<GameController.State>)GameController.Instance.Get("fsm")).State);
        }
    }
}
