/*
 * Exercises the ad, purchase, remote-settings, analytics, level-file and sound services, by
 * calling them directly or through `Game.Run` clicks and then matching lines of the captured log.
 * `Log` strips carriage returns so that multi-line expectations can use "\n", and `Count` counts
 * whole log lines equal to a given text. Several tests reach private members through reflection or
 * the `Get`/`Set` helpers, and set public flags directly to put a service into the state under
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using DarkTonic.MasterAudio;
using Example;
using NSGameData;
using Tencent.GDT;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServicesTests
    {
        static string Log => Game.Log.ToString().Replace("\r", "");

        /// <summary>
        /// `Regex.Escape` makes brackets and dots match literally, and the multiline anchors
        /// require the whole line to match, so a line with extra text is not counted.
        /// </summary>
        static int Count(string line) => Regex.Matches(Log, "^" + Regex.Escape(line) + "$", RegexOptions.Multiline).Count;

        static RewardVideoAds Ads => RewardVideoAds.Instance;

        [Fact]
        public void RewardedAdPaysOnceAndReloadsAfterCloseAndFocus()
        {
            var game = Game.Start();
            int rewards = 0, closes = 0;
            // An ad is loaded by the time the game starts.
            Assert.True(Ads.IsLoaded());
            AdsController.Instance.ShowRewarded(() => rewards++, () => closes++, null, null);
            // Showing clears both flags at once, before any callback has run.
            Assert.False(Ads.isLoaded || Ads.isCached);
            Game.Run(game, "frames 3");
            AdsController.Instance.ReceiveVideoReward();
            // The callbacks must appear as consecutive lines in exactly this order.
            Assert.Contains("GDT_UNITY_LOG: rewardad ecpmlevel=\nOnAdShown\nOnAdExposured\nOnVideoCompleted\nOnRewarded\nOnAdClosed\n", Log);
            // Two load lines: the one from start and the reload after the close.
            Assert.Equal((1, 1, 2), (rewards, closes, Count("OnAdLoaded Rewarded")));
            Assert.True(Ads.IsLoaded());
            Game.Run(game, "pause", "resume", "frames 2", "pause", "resume", "frames 2");
            // Two pause-and-resume cycles add only one more load line, for 3 in total.
            Assert.Equal(3, Count("OnAdLoaded Rewarded"));
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        [InlineData(true, true)]
        public void OnlyBothFlagsMakeTheRewardedAdReady(bool loaded, bool cached)
        {
            var game = Game.Start();
            int ready = 0, cancels = 0;
            // The frame after clearing both flags runs before the listener is attached, so nothing
            // from that state is counted.
            Ads.isLoaded = Ads.isCached = false;
            Game.Run(game, "frames 1");
            AdsController.Instance.OnRewardedLoaded += () => ready++;
            (Ads.isLoaded, Ads.isCached) = (loaded, cached);
            Game.Run(game, "frames 1");
            AdsController.Instance.ShowRewarded(null, null, null, () => cancels++);
            // With both flags set the ready event fires once and nothing is cancelled. With either
            // flag alone the show cancels instead.
            Assert.Equal(loaded && cached ? (1, 0) : (0, 1), (ready, cancels));
        }

        [Fact]
        public void WithoutNetworkTheNextAdFailsAndTheErrorReloadLoadsIt()
        {
            var game = Game.Start();
            AdError error = null;
            Ads.OnError += e => error = e;
            // With the network off, the show fails with code 3001 and both flags are cleared.
            Game.Run(game, "net off", "click RewardVideoAds.ShowRewardVideoAd", "frames 3");
            Assert.Contains("OnErrorNetwork error: no connectionError_Code:3001", Log);
            Assert.False(Ads.isLoaded || Ads.isCached);
            Game.Run(game, "net on");
            // The error captured through `OnError` is passed back in, and its reload succeeds now
            // that the network is on.
            Ads.LoadRewardVideoAdOnError(error);
            Game.Run(game, "frames 2");
            Assert.Contains("Error: AdError 3001: Network error: no connection", Log);
            Assert.True(Ads.IsLoaded());
        }

        [Theory]
        [InlineData("RewardVideoAds", "ShowRewardVideoAd", "isLoaded", false)]
        [InlineData("RewardVideoAds", "ShowRewardVideoAd", "isLoaded", true)]
        [InlineData("InterstititaVideoAd", "ShowVideoAd", "isInterstitialLoaded", true)]
        [InlineData("InterstititalNoVideoAd", "ShowNoVideoAd", "isInterstitialLoaded", true)]
        public void ShowingWithNoAdObjectLogsAndLoadsOnlyIfAFlagWasLeft(string type, string show, string flag, bool set)
        {
            var game = Game.Start();
            var t = typeof(AdsController).Assembly.GetType(type);
            // A second instance on a fresh object, built by type name, with its flag preset before
            // showing.
            var ad = new GameObject("Second" + type).AddComponent(t);
            t.GetField(flag).SetValue(ad, set);
            t.GetMethod(show).Invoke(ad, null);
            Game.Run(game, "frames 2");
            // With the flag preset, the log says "Wait Until" and the flag stays true. Without it,
            // the log says "Before load" and the flag stays false.
            Assert.Contains(set ? "GDT_UNITY_LOG: Wait Until " : "GDT_UNITY_LOG: Before load ", Log);
            Assert.Equal(set, t.GetField(flag).GetValue(ad));
        }

        [Theory]
        [InlineData("InterstititaVideoAd", "ShowVideoAd", "InterstititaVideoAd")]
        [InlineData("InterstititalNoVideoAd", "ShowNoVideoAd", "UnifiedInterstitialNoVideoAd")]
        public void InterstitialLoadsOnceShowsAndReloadsOnClose(string type, string show, string ecpm)
        {
            var game = Game.Start();
            // `dynamic` lets the same code read `isInterstitialLoaded` from either ad type.
            dynamic ad = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Single(c => c.GetType().Name == type);
            // Showing before any load only logs "Before load"; the load after it then sets the
            // flag.
            Game.Run(game, $"click {type}.{show}", "frames 2", $"click {type}.LoadInterstitials", "frames 2");
            Assert.Contains("GDT_UNITY_LOG: Before load ", Log);
            Assert.True(ad.isInterstitialLoaded);
            // Baseline of ad callback lines, to check that later steps add none or exactly four.
            int callbacks = Count("GDT_UNITY_LOG");
            // A second load does nothing: no new ad answers.
            Game.Run(game, $"click {type}.LoadInterstitials", "frames 2");
            Assert.Equal(callbacks, Count("GDT_UNITY_LOG"));
            // The flag drops as soon as the ad is shown, before any frame passes.
            game.Run($"click {type}.{show}");
            Assert.False(ad.isInterstitialLoaded);
            Game.Run(game, "frames 3");
            Assert.Contains($"GDT_UNITY_LOG: {ecpm} ecpmlevel=", Log);
            // Shown, exposed and closed through the listener, and the close loads a new ad.
            Assert.Equal(callbacks + 4, Count("GDT_UNITY_LOG"));
            Assert.True(ad.isInterstitialLoaded);
        }

        [Fact]
        public void PurchasesInitializeRestoreOnlyLogsAndNothingGrantsVip()
        {
            var game = Game.Start();
            var before = DateTime.UtcNow;
            Game.Run(game, "click IAPManager.RestorePurchases", "click IAPManager.OnInitialized");
            // Initialization stores a server time that falls between the test's start and now.
            Assert.InRange((DateTime)IAPManager.Instance.Get("serverDateTime"), before, DateTime.UtcNow);
            Assert.Contains("[IAPManager::InitializePurchasing]</color> Already initialized", Log);
            Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Log);
            Assert.False(GameData.Instance.IsVip || GameData.Instance.IsNoAds);
            int fails = 0;
            // The private purchase callback is replaced by a counter.
            IAPManager.Instance.Set("purchaseCallback", (Action<bool>)(ok => fails++));
            var failed = typeof(IAPManager).GetMethod("PurchaseFailed", BindingFlags.NonPublic | BindingFlags.Instance);
            failed.Invoke(IAPManager.Instance, new object[] { "vip", "cancelled" });
            failed.Invoke(IAPManager.Instance, new object[] { "vip", "cancelled" });
            // Two failures call the callback only once; the second failure does not reach it.
            Assert.Equal(1, fails);
        }

        [Theory]
        [InlineData(null, false, 40f, 250, true)]
        [InlineData("{\"INTERSTITIAL_INTERVAL\":12.5,\"COIN_REWARD_ENABLED\":false}", true, 12.5f, 250, false)]
        [InlineData("{\"FIRST_BOTTLE_PRICE\":99}", true, 40f, 99, true)]
        public void RemoteSettingsTakeTheCachedKeysAndKeepTheRest(string json, bool ready, float interval, int price, bool coins)
        {
            Game.Start(setup: () =>
            {
                if (json != null)
                {
                    File.WriteAllText(Path.Combine(Application.persistentDataPath, "RemoteSettings.json"), json);
                }
            });
            var r = RemoteSettingsProvider.Instance;
            Assert.Equal((ready, interval, price, coins), (r.Ready, r.INTERSTITIAL_INTERVAL, r.FIRST_BOTTLE_PRICE, r.COIN_REWARD_ENABLED));
        }

        [Fact]
        public void ASecondRemoteSettingsProviderDestroysItsOwnObject()
        {
            var game = Game.Start();
            var first = RemoteSettingsProvider.Instance;
            var second = new GameObject("SecondProvider");
            second.AddComponent<RemoteSettingsProvider>();
            Game.Run(game, "frames 1");
            // Unity's `==` treats a destroyed object as null, so this checks the second object is
            // gone while the first remains.
            Assert.True(second == null && first != null);
            Assert.Same(first, RemoteSettingsProvider.Instance);
        }

        [Fact]
        public void AnalyticsEventsLogTheirFields()
        {
            var game = Game.Start();
            Game.Run(game, "tap", "frames 60", "click AppAnalytics.LevelFinish", "click AppAnalytics.LevelFailed");
            AppAnalytics.LogSkinUnlock("Bottle3", "gems");
            // `LogPaymentSucced` is private and static, so it is invoked through reflection.
            typeof(AppAnalytics).GetMethod("LogPaymentSucced", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "vip", "CNY", "6", "subscription" });
            AppAnalytics.VideoAdsAvailable(AppAnalytics.AdType.rewarded, "gift_ads", "success");
            AppAnalytics.VideoAdsStarted(AppAnalytics.AdType.interstitial, "revive", "start");
            AppAnalytics.VideoAdsWatch(AppAnalytics.AdType.banner, "menu", "watched");
            // The lines must match exactly, including the "Error:" prefix of the video-ad lines,
            // the missing space after `VideoAdsStarted`'s bracket and the trailing space of
            // `SkinUnlock`.
            foreach (var line in new[]
            {
                "<color=purple>[AppAnalytics::LevelStart]</color> Bethroom 0",
                "<color=purple>[AppAnalytics::LevelFinish]</color> True: Bethroom 0 33%",
                "<color=purple>[AppAnalytics::LevelFinish]</color> False: Bethroom 0 33%",
                "<color=purple>[AppAnalytics::SkinUnlock]</color> Bottle3: gems ",
                "<color=purple>[AppAnalytics::LogPaymentSucced]</color> vip: CNY 6 subscription",
                "Error: [AppAnalytics::VideoAdsAvailable] rewarded: gift_ads success",
                "Error: [AppAnalytics::VideoAdsStarted]interstitial: revive start",
                "Error: [AppAnalytics::VideoAdsWatch] banner: menu watched",
            })
            {
                // Each line must appear once, no more.
                Assert.Equal(1, Count(line));
            }
        }

        [Fact]
        public void CompositeLevelsSaveOneLinePerLevelAndLoadBack()
        {
            var cwd = Directory.GetCurrentDirectory();
            // `Save` and `Load` use relative paths, so they run in a temporary working directory.
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("levels").FullName);
            try
            {
                // `Load` returns an empty list when no file exists yet.
                Assert.Empty(CompositeLevelsData.Load());
                Directory.CreateDirectory("Assets/Resources");
                CompositeLevelsData.Save(new List<CompositeLevel> { new CompositeLevel(new[] { 0, 2 }), new CompositeLevel(new[] { 0, 1, 3 }) });
                // One JSON object per level, one per line.
                Assert.Equal(new[] { "{\"levelsNums\":[0,2]}", "{\"levelsNums\":[0,1,3]}" }, File.ReadAllLines("Assets/Resources/CompositeLevels.json"));
                Assert.Equal(new[] { new[] { 0, 2 }, new[] { 0, 1, 3 } }, CompositeLevelsData.Load().Select(l => l.levelsNums));
            }
            finally
            {
                // Restored in `finally` so a failed assertion does not leave later tests in the
                // temporary directory.
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void LightLagWarmsOnceAndALoudspeakerSilencesClipsAndDuckForTenSeconds()
        {
            var game = Game.Start();
            // The private "lightLagFix" collection is not warmed until the first call; the second
            // call leaves it warm.
            var lightLag = (ShaderVariantCollection)StateGameManager.Instance.Get("lightLagFix");
            Assert.False(lightLag.isWarmedUp);
            Game.Run(game, "click StateGameManager.FixLightLag", "click StateGameManager.FixLightLag");
            Assert.True(lightLag.isWarmedUp);
            // Cleared so that only the sounds from the next run are counted.
            MasterAudio.Played.Clear();
            Game.Run(game, "click StateGameManager.PlaySounder", "click StateGameManager.PlaySounder", "click StateGameManager.PlayDuck",
                "frames 590", "click StateGameManager.PlayDuck", "click StateGameManager.PlaySounder", "frames 20", "click StateGameManager.PlayDuck");
            // Of three loudspeaker presses and three ducks, only one loudspeaker clip and one duck
            // play. A duck 590 frames after the first loudspeaker is still silent, while one 20
            // frames later is not.
            Assert.Equal(2, MasterAudio.Played.Count);
            // Either of the two loudspeaker clips may be picked.
            Assert.Matches("^Loudspeaker_0[12]$", MasterAudio.Played[0]);
            Assert.Equal("Duck", MasterAudio.Played[1]);
        }
    }
}
