/*
 * Drives whole rounds of the game through `Game.Start` and `Game.Run` command strings ("tap",
 * "frames N", "click ..."), then checks the singletons the game builds, `MasterAudio`'s played
 * list and the captured log. The helpers at the top script common moves: `Taps` flies step by
 * step, `Until` steps `Host` frames until a condition holds, and `Finish` and `Crash` script the
 * winning and losing flights. Every test calls `Game.Start` first, because the static accessors
 * read singletons that only exist after it. Some tests then overwrite remote settings or saved
 * data before acting, so the code under test reads the changed values.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using Example;
using NSGameData;
using UnityEngine;
using Xunit;
using State = PlayerBottleManager.State;

namespace Tests
{
    public class RoundTests
    {
        static PlayerBottleManager Bottle => PlayerBottleManager.Instance;
        static Transform Cam => CamTrack.Instance.transform;
        /// <summary>
        /// Counts every "Jump" entry in `MasterAudio.Played` so far, so tests compare before and
        /// after values rather than expect a fixed total.
        /// </summary>
        static int Jumps => MasterAudio.Played.Count(s => s == "Jump");
        /// <summary>
        /// Parses a fresh `GameData` from the JSON in `PlayerPrefs`, so it shows what was saved,
        /// not the live `GameData.Instance`.
        /// </summary>
        static GameData Saved => JsonUtility.FromJson<GameData>(PlayerPrefs.GetString(GameData.Key));

        /// <summary>
        /// A missing top screen gives null, and null compared with an enum value is false, so this
        /// never throws.
        /// </summary>
        static bool On(EUIType screen) => UIController.Instance.TopScreen?.ScreenType == screen;

        /// <summary>
        /// Each tap is followed by 60 frames, which is enough for one flip to land. An `n` of zero
        /// or less does nothing.
        /// </summary>
        static void Taps(Commands game, int n)
        {
            for (int i = 0; i < n; i++)
            {
                Game.Run(game, "tap", "frames 60");
            }
        }

        static void Until(Func<bool> done)
        {
            // Steps at most 600 frames and stops early once `done` holds.
            for (int i = 0; i < 600 && !done(); i++)
            {
                Host.Frame();
            }
            // `done` is checked again here, so a condition that never held within 600 frames fails
            // the test instead of passing silently.
            Assert.True(done());
        }

        /// <summary>Taps flips to the finish (five from the start) and waits for the win.</summary>
        static void Finish(Commands game, int taps = 5)
        {
            // With the default of 5, this makes four timed flips. The fifth tap gets no fixed
            // wait, because `Until` waits for the win instead.
            Taps(game, taps - 1);
            Game.Run(game, "tap");
            Until(() => GameController.Instance.IsWon);
        }

        /// <summary>One flip lands on the next platform; a second tap in the air overshoots the one after into the gap.</summary>
        static void Crash(Commands game)
        {
            // Tap, 60 frames to land, tap, only 20 frames so the bottle is still airborne, then
            // the overshooting tap.
            Game.Run(game, "tap", "frames 60", "tap", "frames 20", "tap");
            Until(() => PlayerBottleManager.ActiveState == State.Died);
        }

        [Fact]
        public void ATapStartsTheRoundAndTheBottleLandsOnTheNextPlatform()
        {
            var game = Game.Start();
            // Landings are counted from the value after start rather than from zero.
            int landed = Bottle.TotalLanded;

            Game.Run(game, "tap", "frames 60");

            Assert.Contains("[AppAnalytics::LevelStart]", Game.Log.ToString());
            Assert.False(WallTitle.Instance.gameObject.activeSelf);
            Assert.Equal(1, Jumps);
            Assert.Equal(landed + 1, Bottle.TotalLanded);
            // Compared to one decimal place, so the bottle only needs to sit near one `World.Step`
            // from the origin.
            Assert.Equal(World.Step, Bottle.transform.position.x, 1);
            var look = game.Look();
            Assert.Contains("LevelA: 1", look);
            Assert.Contains("LevelB: 2", look);
            Assert.Contains("Fill fill: 0.33", look);
            // The camera stays 1.5 units ahead of the bottle on x, checked to three decimals.
            Assert.Equal(Bottle.transform.position.x + 1.5f, Cam.position.x, 3);
            Assert.NotNull(game.Find("StandardCamera"));
            Assert.Null(game.Find("VipCamera"));
        }

        [Fact]
        public void TheFinishWinsTheLevelAndPaysCoinsThenContinueBuildsTheNextLevelWithItsLavaRoll()
        {
            var game = Game.Start();
            // A lava roll every 2 levels is set before the win, so the level that Continue builds
            // reads it.
            RemoteSettingsProvider.Instance.FLOOR_IS_LAVA_EVERY_X_LEVEL = 2;

            Finish(game);

            Assert.Contains("LevelDone", MasterAudio.Played);
            Assert.Contains("[AppAnalytics::LevelFinish]</color> True", Game.Log.ToString());
            // The win has already written progress 1 to `PlayerPrefs`, not just to memory.
            Assert.Equal(1, Saved.ProgressLvl);
            Game.Run(game, "frames 25");
            // The 25 coins are still unpaid 25 frames after the win and paid by frame 35. That
            // matches the level 0 bracket of 25 in `CoinsGoByLevelBracketAndVipMultiplies`.
            Assert.Equal(0, GameData.Instance.VipGems);
            Game.Run(game, "frames 10");
            Assert.Equal(25, GameData.Instance.VipGems);
            Assert.Equal(EUIType.GameOverScreen, Game.Top);

            Game.Run(game, "click Continue", "frames 2");
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            // Continue builds only rooms 0, 2 and 4.
            Assert.Equal(new[] { "Room0(Clone)", "Room2(Clone)", "Room4(Clone)" }, LevelsControl.Instance.Rooms.Select(r => r.name));
            // The rooms that Continue builds twice over are gone before they start: the ones kept take the lava and the colours.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "LavaFloor(Clone)");
            // Reads each room's private "wallRender" renderer through `Get` on its
            // `RoomColorizer`.
            var walls = LevelsControl.Instance.Rooms.Select(r => (Renderer)r.GetComponentInChildren<RoomColorizer>().Get("wallRender")).ToArray();
            // First room: the wall colour from entry 1 of the first level colour config. Second
            // room: the wallpaper material. Third room: its wall renderer is off.
            Assert.Equal(StateGameManager.Instance.levelColors[0].configColors[1].wallColor, walls[0].sharedMaterial.GetColor("_MainColor"));
            Assert.True(walls[0].enabled);
            Assert.Equal("CustomWallpaper", walls[1].sharedMaterial.name);
            Assert.False(walls[2].enabled);
            // With the wallpaper room off, the room enabled again shows its surfaces.
            LevelsControl.Instance.Rooms[1].gameObject.SetActive(false);
            LevelsControl.Instance.Rooms[2].gameObject.SetActive(false);
            LevelsControl.Instance.Rooms[2].gameObject.SetActive(true);
            Assert.True(walls[2].enabled);
        }

        [Fact]
        public void AFallIntoTheGapKillsTheBottleAndTheRevivedRoundGoesOnToTheFinish()
        {
            var game = Game.Start();

            Crash(game);
            // The shattered bottle comes from the private "shatteredRoot" field of the bottle.
            var shards = (ShatteredBottleController)Bottle.Get("shatteredRoot");
            Assert.True(shards.gameObject.activeSelf);
            // The shards reuse the exact material instance of the bottle's mesh, so they look like
            // the same bottle.
            Assert.Same(Bottle.GetComponentInChildren<MeshRenderer>(true).sharedMaterial, shards.GetComponentInChildren<MeshRenderer>(true).sharedMaterial);
            Assert.Contains("SFX_GlassBreak", MasterAudio.Played);
            Assert.Contains("LevelLose", MasterAudio.Played);
            Assert.Contains("[AppAnalytics::LevelFinish]</color> False", Game.Log.ToString());
            Assert.Equal(1, StateGameManager.Instance.SessionCrashed);
            // The camera x and each shard's height are taken right after the crash, to compare
            // once the second-chance screen is up.
            float cam = Cam.position.x;
            var pieces = shards.GetComponentsInChildren<Rigidbody>();
            var broke = pieces.Select(p => p.position.y).ToArray();

            Until(() => On(EUIType.SecondChanceScreen));
            // The camera has not moved since the crash.
            Assert.Equal(cam, Cam.position.x);
            // The shards fell and lie still; the percent is how far into room 1 the bottle broke.
            Assert.All(pieces.Zip(broke), p => Assert.True(p.First.position.y < p.Second && p.First.velocity.sqrMagnitude < 1e-6f));
            Assert.Contains("Percent: 86%", game.Look());
            // The "NoThanks" button is absent when the screen opens and appears after 61 more
            // frames.
            Assert.Null(game.Find("NoThanks"));
            Game.Run(game, "frames 61");
            Assert.NotNull(game.Find("NoThanks"));

            // The revive puts the bottle back, grounded, on the platform it last landed on, one
            // `World.Step` along.
            Game.Run(game, "click UiScreenFail.OnContinueClick", "frames 2");
            Assert.Equal(State.Grounded, PlayerBottleManager.ActiveState);
            Assert.Equal(World.Step, Bottle.transform.position.x, 2);
            // Four taps instead of five, since one platform was already passed before the crash.
            Finish(game, 4);
        }

        [Theory]
        [InlineData("Continue")]
        [InlineData("StateGameManager.RoomRestart")]
        public void ContinueOrRestartAfterALossPutsTheSameRoomsBackWithTheBottleAtTheStart(string press)
        {
            var game = Game.Start();
            // Room names are taken before the crash, so the rebuilt level can be compared with
            // them.
            var rooms = LevelsControl.Instance.Rooms.Select(r => r.name).ToArray();
            Crash(game);
            Until(() => On(EUIType.GameOverScreen));

            Game.Run(game, "click " + press, "frames 2");

            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            Assert.Equal(rooms, LevelsControl.Instance.Rooms.Select(r => r.name));
            Assert.Equal(State.Grounded, PlayerBottleManager.ActiveState);
            // Both presses return the bottle to x 0 and leave the saved level at 0.
            Assert.Equal(0, Bottle.transform.position.x, 2);
            Assert.DoesNotContain("LevelA", game.Look());
            Assert.Equal(0, GameData.Instance.ProgressLvl);
        }

        [Fact]
        public void EachLavaRollPlacesOneLavaFloor()
        {
            var game = Game.Start();
            RemoteSettingsProvider.Instance.FLOOR_IS_LAVA_EVERY_X_LEVEL = 2;
            // With rolls every 2 games, 1 and then 3 games in the session are set before each
            // `NextRoom`.
            GameData.Instance.GamesInSession = 1;

            Game.Run(game, "click StateGameManager.NextRoom", "frames 2");
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "LavaFloor(Clone)");

            GameData.Instance.GamesInSession = 3;
            Game.Run(game, "click StateGameManager.NextRoom", "frames 2");
            // After the second roll there is still exactly one lava floor in the scene, not two.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == "LavaFloor(Clone)");
        }

        [Theory]
        [InlineData(0, false, 25)]
        [InlineData(4, false, 25)]
        [InlineData(5, false, 50)]
        [InlineData(29, false, 50)]
        [InlineData(30, false, 75)]
        [InlineData(59, false, 75)]
        [InlineData(60, false, 100)]
        [InlineData(10, true, 150)]
        public void CoinsGoByLevelBracketAndVipMultiplies(int level, bool vip, int coins)
        {
            Game.Start();
            GameData.Instance.ProgressLvl = level;
            GameData.Instance.Set("isVip", vip);

            Assert.Equal(coins, StateGameManager.Instance.CurrencyReward);
        }

        [Theory]
        [InlineData(LevelsControl.RoomType.Bethroom, 1, 1)]
        [InlineData(LevelsControl.RoomType.Undefined, 2, 1)]
        [InlineData(LevelsControl.RoomType.Undefined, 1, 0)]
        public void FixedRoomsAlwaysAdvanceRandomLevelsStopAtTheLast(LevelsControl.RoomType type, int fromEnd, int step)
        {
            Game.Start();
            var data = GameData.Instance;
            // The level is counted back from the last random level, so 1 means the last level and
            // 2 means the one before it.
            int level = LevelsControl.Instance.RandomLevelsCount - fromEnd;
            data.LastRoomType = type;
            data.ProgressLvl = level;
            data.Save();

            StateGameManager.Instance.IncreaseRoom();

            // A Bethroom at the last level still advances by 1, and an undefined room two from the
            // end advances by 1. An undefined room at the last level stays put. In these rows the
            // session's game count moves with the level.
            Assert.Equal(level + step, Saved.ProgressLvl);
            Assert.Equal(step, data.GamesInSession);
        }

        [Theory]
        [InlineData(true, 0, 1f, true, true)]
        [InlineData(false, 0, 1f, true, false)]
        [InlineData(true, 1, 1f, true, false)]
        [InlineData(true, 0, 0f, true, false)]
        [InlineData(true, 0, 1f, false, false)]
        public void ReviveNeedsItOnEnoughLandingsTheRollAndALoadedAd(bool enabled, int moreTouches, float chance, bool ad, bool revive)
        {
            Game.Start();
            GameSettings.Instance.Set("reviveEnabled", enabled);
            // The needed landings are set relative to the current count, so 0 means already enough
            // and 1 means one short.
            RemoteSettingsProvider.Instance.TOUCHES_TO_REVIVE = Bottle.TotalLanded + moreTouches;
            RemoteSettingsProvider.Instance.SECOND_CHANCE_PROBABILITY = chance;
            RewardVideoAds.Instance.isLoaded = ad;

            Assert.Equal(revive, StateGameManager.Instance.NeedRevive);
        }

        [Theory]
        [InlineData(false, 0)]
        [InlineData(true, 1)]
        public void PastTheFlipLimitOnlyAStuckBottleJumps(bool stuck, int jumps)
        {
            var game = Game.Start();
            // After one landing, two taps come only 5 frames apart, so the next tap is past the
            // limit while still airborne.
            Game.Run(game, "tap", "frames 60", "tap", "frames 5", "tap", "frames 5");
            if (stuck)
            {
                // Zeroing the velocity is what makes the bottle count as stuck, and only then does
                // the extra tap jump and log "Bottle stucks".
                Bottle.GetComponent<Rigidbody>().velocity = Vector3.zero;
            }
            int before = Jumps;

            Game.Run(game, "tap");

            Assert.Equal(before + jumps, Jumps);
            Assert.Equal(stuck, Game.Log.ToString().Contains("Bottle stucks"));
        }

        [Theory]
        [InlineData(0, -0.99f, true)]
        [InlineData(0.69f, 0, false)]
        [InlineData(-0.69f, 0, false)]
        [InlineData(0, 0.99f, false)]
        [InlineData(0, -0.99f, true, 10)]
        public void OnlyATouchFromAboveLands(float x, float y, bool lands, int layer = 0)
        {
            Game.Start();
            int landed = Bottle.TotalLanded;

            // Layer 10 shares a bit with "Ground" (8), yet only "Ground" breaks the bottle.
            Build.Box("Probe", null, Bottle.transform.position + new Vector3(x, y, 0), Vector3.one, Color.white).gameObject.layer = layer;
            Host.Frames(3);

            Assert.Equal(landed + (lands ? 1 : 0), Bottle.TotalLanded);
            // No row breaks the bottle; it stays grounded whether or not the probe counted as a
            // landing.
            Assert.Equal(State.Grounded, PlayerBottleManager.ActiveState);
        }

        [Theory]
        [InlineData(4, 5, true)]
        [InlineData(9, 5, true)]
        [InlineData(5, 5, false)]
        [InlineData(1, 1, true)]
        [InlineData(0, 1, false)]
        public void BonusLevelsComeEveryNthGameOfTheSession(int games, int every, bool bonus)
        {
            Game.Start();
            GameData.Instance.GamesInSession = games;
            RemoteSettingsProvider.Instance.FLOOR_IS_LAVA_EVERY_X_LEVEL = RemoteSettingsProvider.Instance.COIN_FRENZY_EVERY_X_LEVEL = every;

            Assert.Equal(bonus, BonusLevels.IsLava);
            Assert.Equal(bonus, BonusLevels.IsCoinFrenzy);
        }

        [Theory]
        [InlineData(-2f, 0f)]
        [InlineData(0.5f, 0.5f)]
        [InlineData(3f, 2.95f)]
        public void TheCameraJumpsForwardAndEasesBackOnlyPastOneUnit(float ahead, float after)
        {
            Game.Start();
            float x = Cam.position.x;

            Cam.position += Vector3.right * ahead;
            Host.Frame();

            Assert.Equal(x + after, Cam.position.x, 3);
        }
    }
}
