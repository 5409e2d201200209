/*
 * End-to-end tests of the shop screen. Each test starts a new install through Game.Start, drives
 * it with text commands through Game.Run (click, swipe, frames, pause, resume, net), and then
 * checks several things: the scene objects, the live GameData singleton, the copy saved in
 * PlayerPrefs, and the captured console log. The static helpers set up a shop with chosen unlocks
 * and gems, find a skin's tile and its hidden children, and read tints and dot alphas. All tests
 * share the GameData.Instance singleton, so they depend on test parallelization being disabled for
 * the assembly.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using I2.Loc;
using NSGameData;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Runtime.Constants.EPlayerType;

namespace Tests
{
    public class ShopTests
    {
        /// <summary>
        /// Live in-memory state of the current game; Stored below is the saved counterpart, so a
        /// test can tell an in-memory change from a persisted one.
        /// </summary>
        static GameData Data => GameData.Instance;

        // A started game with the given skins unlocked and gems added, the shop open.
        static Commands Shop(int gems = 0, params EPlayerType[] unlocked)
        {
            // Unlocks and gems are applied after the start but before the shop opens, so the shop
            // builds its tiles, price and Unlock state from them.
            var game = Game.Start();
            foreach (var type in unlocked)
            {
                Data.SetPlayerLockStatus(type, true);
            }
            // Zero or negative gems skip AddCurrency, leaving the wallet of a new install
            // untouched.
            if (gems > 0)
            {
                Data.AddCurrency(gems);
            }
            Game.Run(game, "click Shop", "frames 2");
            return game;
        }

        /// <summary>
        /// Single throws unless exactly one tile shows the type; tiles with no PlayerData are
        /// skipped by the null-conditional and never match.
        /// </summary>
        static VitrinePlayerItemView Tile(EPlayerType type) => Object.FindObjectsOfType<VitrinePlayerItemView>().Single(v => v.PlayerData?.PlayerType == type);
        /// <summary>
        /// Passing true includes inactive children, so parts such as Frame or Social can be found
        /// and checked through activeSelf; First throws if the name is absent.
        /// </summary>
        static GameObject Part(Component c, string name) => c.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;
        /// <summary>
        /// Reads the first model renderer's shared material tint; across these tests white marks an
        /// unlocked skin and black a locked one.
        /// </summary>
        static Color Model(Component c) => c.GetComponentInChildren<MeshRenderer>().sharedMaterial.color;
        static T Get<T>(Commands game, string name) => game.Find(name).GetComponent<T>();
        /// <summary>
        /// Parses the JSON stored under GameData.Key, so asserting on it proves the change was
        /// saved and not only held in memory.
        /// </summary>
        static GameData Stored => JsonUtility.FromJson<GameData>(PlayerPrefs.GetString(GameData.Key));
        /// <summary>
        /// Alphas of Dot0 to Dot2 in page order; the shown page's dot is 1 and the others 0.35.
        /// </summary>
        static float[] Dots(Commands game) => new[] { 0, 1, 2 }.Select(i => Get<Image>(game, "Dot" + i).color.a).ToArray();
        static string Shown(Commands game) => game.Find("CurrentBottle").GetComponentInChildren<MeshRenderer>().name;

        [Fact]
        public void OpensWithGemsPriceTilesAndTheCurrentModel()
        {
            var game = Shop(100);

            // 100 gems is below the first price of 250, so Unlock must be disabled.
            var look = game.Look();
            Assert.Contains("Gems: 100", look);
            Assert.Contains("Price: 250", look);
            Assert.Contains("Unlock (disabled)", look);
            var current = Tile(BottleDefault);
            var locked = Tile(Bottle1);
            Assert.Equal(Color.white, Model(current));
            Assert.Equal(Color.black, Model(locked));
            Assert.True(Part(current, "Frame").activeSelf);
            Assert.False(Part(locked, "Frame").activeSelf);
            // Bottle17 is the social skin, so its tile shows the Social part even while locked.
            Assert.True(Part(Tile(Bottle17), "Social").activeSelf);
            Assert.False(Part(locked, "Social").activeSelf);
            // An ad skin that is not yet unlocked shows the views it still needs, here two for
            // Bottle20.
            Assert.Equal("x2", Part(Tile(Bottle20), "Count").GetComponent<Text>().text);
            Assert.Equal("Model_BottleDefault(Clone)", Shown(game));
        }

        [Fact]
        public void SwipeMovesDotsTitleAndButtonsWithThePage()
        {
            var game = Shop();
            // The language is switched before swiping, so the Title text the swipe sets comes from
            // the Russian terms.
            LocalizationManager.CurrentLanguage = "Russian";

            // Page 2 is the ad page: its dot is the third, and the gem-only Unlock and Gift
            // buttons are removed there.
            Game.Run(game, "swipe 2", "frames 1");
            Assert.Equal(new[] { 0.35f, 0.35f, 1f }, Dots(game));
            Assert.Equal("Бутылки за рекламу", Get<Text>(game, "Title").text);
            Assert.Equal(new Color(0.2f, 0.9f, 1), Get<Image>(game, "TitleBack").color);
            Assert.Null(game.Find("Unlock"));
            Assert.Null(game.Find("Gift"));

            Game.Run(game, "swipe 1", "frames 1");
            Assert.Equal(new[] { 0.35f, 1f, 0.35f }, Dots(game));
            Assert.Equal("Бутылки за кристаллы", Get<Text>(game, "Title").text);
            Assert.NotNull(game.Find("Unlock"));
            Assert.NotNull(game.Find("Gift"));
        }

        [Fact]
        public void UnlockForGemsTakesThePriceReadBeforeUnlockingAndSaves()
        {
            // The gems are added after the shop is open, so the ten frames check that the open
            // screen picks up the new balance and enables Unlock.
            var game = Shop();
            var unlock = game.Find("Unlock");

            Data.AddCurrency(1250);
            Game.Run(game, "frames 10");
            Assert.Equal("1250", Get<Text>(game, "Gems").text);
            Assert.True(unlock.GetComponent<Button>().interactable);
            // While enabled, the button's scale differs from one; after it is disabled at the end
            // it is back to exactly one.
            Assert.NotEqual(Vector3.one, unlock.transform.localScale);

            Game.Run(game, "click Unlock", "frames 1");
            // The bought skin is one of Bottle1 to Bottle8, which one is not fixed, so the test
            // finds the single unlocked one among them.
            var first = Enumerable.Range(1, 8).Select(i => (EPlayerType)i).Single(Data.IsPlayerUnlocked);
            // 1250 - 250 = 1000: the first unlock is charged the 250 price, and the price then
            // rises to 1000.
            Assert.Equal(1000, Data.VipGems);
            Assert.True(Stored.IsPlayerUnlocked(first));
            Assert.Contains($"[AppAnalytics::SkinUnlock]</color> {first}: gems", Game.Log.ToString());
            Assert.Equal(Color.white, Model(Tile(first)));
            Assert.Contains("Price: 1000", game.Look());

            Game.Run(game, "click Unlock", "frames 10");
            // 1000 - 1000 leaves 0 gems, with three skins unlocked (default plus two), which is
            // too few gems for any further unlock.
            Assert.Equal(0, Data.VipGems);
            Assert.Equal(3, Data.bottlesStates.Count(s => s.isUnlocked));
            Assert.False(unlock.GetComponent<Button>().interactable);
            Assert.True(Part(unlock.transform, "UnlockDisabled").activeSelf);
            Assert.Equal(Vector3.one, unlock.transform.localScale);
        }

        [Fact]
        public void GiftAdGivesGemsOnItsRewardFliesThemAndLogs()
        {
            var game = Shop();
            var coins = game.Find("Coins").GetComponent<ParticleSystem>();
            var gems = game.Find("Gems").transform.position;
            var particles = new ParticleSystem.Particle[50];

            // The network goes off before the click; the first ad still reports success, but the
            // reload after it fails.
            Game.Run(game, "net off", "click Gift");
            Assert.Equal(0, Data.VipGems);
            // The gems arrive one frame after the click, on the reward, not on the press itself.
            Game.Run(game, "frames 1");
            Assert.Equal(900, Data.VipGems);
            Assert.Null(game.Find("Gift"));
            Assert.Equal("+900", Get<Text>(game, "FlyingLabel").text);
            // The reward emits 50 coin particles from the Coins system.
            Assert.Equal(50, coins.GetParticles(particles));
            float start = Vector3.Distance(coins.transform.position, gems);
            Game.Run(game, "frames 30");
            coins.GetParticles(particles);
            // After 30 frames the first particle is within a twentieth of its starting distance to
            // the Gems counter, so the coins fly toward it.
            Assert.True(Vector3.Distance(particles[0].position, gems) < start / 20);

            // The reload failed with the network off: no ad, so the press only logs its cancel.
            Game.Run(game, "click UiScreenVitrine.OnBtnGiftClick", "frames 2");
            Assert.Equal(900, Data.VipGems);
            foreach (var line in new[] { "Available] rewarded: gift_ads success", "Started]rewarded: gift_ads start", "Available] rewarded: gift_ads not_available", "Started]rewarded: gift_ads cancel" })
            {
                Assert.Contains("[AppAnalytics::VideoAds" + line, Game.Log.ToString());
            }
        }

        [Fact]
        public void AdSkinUnlocksAfterTwoRewardedViews()
        {
            var game = Shop();

            // Clicking an ad tile plays one rewarded view; Bottle18 needs two.
            Game.Run(game, "swipe 2", "click Model_Bottle18(Clone)", "frames 3");
            var tile = Tile(Bottle18);
            // The count shows views still needed: 2 - 1 = 1.
            Assert.Equal("x1", Part(tile, "Count").GetComponent<Text>().text);
            Assert.False(Data.IsPlayerUnlocked(Bottle18));

            Game.Run(game, "click Model_Bottle18(Clone)", "frames 3");
            Assert.True(Stored.IsPlayerUnlocked(Bottle18));
            Assert.False(Part(tile, "AdsCount").activeSelf);
            Assert.Equal(Color.white, Model(tile));
            Assert.Contains("SkinUnlock]</color> Bottle18: video", Game.Log.ToString());
        }

        [Fact]
        public void SocialSkinUnlocksOnTheNextReturnOnlyAndRaisesThePrice()
        {
            var game = Shop(300);

            // The click opens the social URL and pauses; the skin must stay locked until the game
            // resumes.
            Game.Run(game, "swipe 1", "click Model_Bottle17(Clone)", "pause");
            Assert.Contains("Application.OpenURL: " + GamePresets.INSTAGRAM_URL, Game.Log.ToString());
            Assert.False(Data.IsPlayerUnlocked(Bottle17));
            Game.Run(game, "resume");
            Assert.True(Stored.IsPlayerUnlocked(Bottle17));
            Assert.False(Part(Tile(Bottle17), "Social").activeSelf);
            // A second skin unlocked: the next one costs more than the 300 gems, so Unlock can't be pressed.
            var look = game.Look();
            // With two skins unlocked the price moves from 250 to 1000, above the 300 gems.
            Assert.Contains("Price: 1000", look);
            Assert.Contains("Unlock (disabled)", look);

            // The skin is relocked and the app paused and resumed again without a new click; it
            // stays locked, so only the first return after the click counts.
            Data.SetPlayerLockStatus(Bottle17, false);
            Game.Run(game, "pause", "resume");
            Assert.False(Data.IsPlayerUnlocked(Bottle17));
        }

        [Fact]
        public void ChoosingAnUnlockedSkinPutsItOnTheBottleAndItsShards()
        {
            var game = Shop(0, Bottle5);

            // Clicking a locked skin neither selects nor unlocks it.
            Game.Run(game, "click Model_Bottle6(Clone)", "frames 1");
            Assert.Equal(BottleDefault, Data.CurrentPlayer);
            Assert.False(Data.IsPlayerUnlocked(Bottle6));

            Game.Run(game, "click Model_Bottle5(Clone)", "frames 1");
            Assert.Equal(Bottle5, Stored.CurrentPlayer);
            Assert.True(Part(Tile(Bottle5), "Frame").activeSelf);
            Assert.False(Part(Tile(BottleDefault), "Frame").activeSelf);
            Assert.Equal("Model_Bottle5(Clone)", Shown(game));

            // Exit, a tap to play, and 60 frames bring the chosen skin onto the in-game bottle.
            Game.Run(game, "click UiScreenVitrine.OnBtnExitClick", "tap", "frames 60");
            Assert.Contains("model Model_Bottle5(Clone)", game.Look());
            var material = PlayerBottleManager.Instance.GetComponentInChildren<MeshRenderer>().sharedMaterial;
            var shards = (List<MeshRenderer>)PlayerBottleManager.Instance.Get("shatteredRoot").Get("shards");
            // Every shard must share the bottle's exact material instance, not an equal copy.
            Assert.All(shards, s => Assert.Same(material, s.sharedMaterial));
        }

        [Fact]
        public void PreviewsShowTheSkinModelTintedByStateOrNoneWithoutItsData()
        {
            Shop();
            var players = (PlayersSettings)PlayerBottleManager.Instance.Get("_playersSettings");
            var root = Build.Go("Previews", null);
            // Components added under an inactive root don't get Awake until it is activated, so
            // modelRoot and _playersSettings are set before the views initialise.
            root.SetActive(false);
            var cell = Build.Go("Cell", root.transform).Add<PlayerItemView>();
            var vip = Build.Go("Vip", root.transform).Add<PlayerItemVIPView>();
            cell.Set("modelRoot", cell.transform).Set("_playersSettings", players);
            vip.Set("modelRoot", vip.transform).Set("_playersSettings", players);
            Host.LoadScene(root);

            var data = new PlayerItemData { PlayerData = players.GetPlayerData(Bottle3) };
            cell.UpdateByData(data);
            var first = cell.GetComponentInChildren<MeshRenderer>();
            // A newly built data item shows Bottle3 black, as blocked.
            Assert.Equal(Color.black, first.sharedMaterial.color);
            data.IsBlocked = false;
            cell.RefreshCellView();
            Host.Frame();
            // Unity's overloaded == reports a destroyed object as null, which Assert.Null would
            // not see: refreshing replaces the old model instead of recoloring it.
            Assert.True(first == null);
            Assert.Equal(Color.white, Model(cell));

            var tints = new HashSet<Color>();
            // Forty Inits of Bottle4 leave a single renderer, yet its tint varies between black
            // and white.
            for (int i = 0; i < 40; i++)
            {
                vip.Init(Bottle4);
                tints.Add(Model(vip));
            }
            Assert.Single(vip.GetComponentsInChildren<MeshRenderer>());
            Assert.True(tints.SetEquals(new[] { Color.black, Color.white }));
            vip.Init(Bottle6);
            Host.Frame();
            Assert.Equal("Model_Bottle6(Clone)", vip.GetComponentsInChildren<MeshRenderer>().Single().name);

            // NoneBottle has no entry in the settings, nor has any skin in empty settings.
            vip.Init(NoneBottle);
            // NoneBottle has no settings entry, and the tile given empty settings finds no model
            // for Bottle2, so none of them keeps a model.
            cell.UpdateByData(new PlayerItemData { PlayerData = new PlayerData { PlayerType = NoneBottle } });
            var tile = Tile(Bottle1).Set("_playersSettings", ScriptableObject.CreateInstance<PlayersSettings>());
            tile.Init(Tile(Bottle2).PlayerData);
            Host.Frame();
            Assert.Empty(root.GetComponentsInChildren<MeshRenderer>());
            Assert.Null(tile.GetComponentInChildren<MeshRenderer>());
        }

        [Theory]
        [InlineData(false, 249, "250", false)]
        [InlineData(false, 250, "250", true)]
        [InlineData(true, 999, "1000", false)]
        [InlineData(true, 1000, "1000", true)]
        public void PriceIsTheFirstWhileOneSkinIsUnlockedAndTheNextAfter(bool second, int gems, string price, bool enabled)
        {
            // Only the default is unlocked unless Bottle9 is added; a second unlocked skin moves
            // the price from 250 to 1000.
            var game = Shop(gems, second ? new[] { Bottle9 } : new EPlayerType[0]);

            Assert.Equal(price, Get<Text>(game, "Price").text);
            // Unlock is enabled exactly when the gems reach the price: 249 of 250 is disabled, 250
            // is enabled.
            Assert.Equal(enabled, Get<Button>(game, "Unlock").interactable);
        }

        [Fact]
        public void UnlockPicksOnlyALockedNonSocialSkinOfTheShownPage()
        {
            // Page 1 holds Bottle9 to Bottle17: only Bottle16 is left to pick, Bottle17 is the social skin.
            var game = Shop(5000, Bottle9, Bottle10, Bottle11, Bottle12, Bottle13, Bottle14, Bottle15);

            Game.Run(game, "swipe 1", "click Unlock", "frames 1");
            Assert.True(Data.IsPlayerUnlocked(Bottle16));
            Assert.Equal(9, Data.bottlesStates.Count(s => s.isUnlocked));
            // With nothing left on the page to pick, the group panel offers BottleDefault.
            Assert.Equal(BottleDefault, game.Find("Pages").GetComponent<GroupPlayersPanel>().GetRandomPlayerToShow());
            // Unlock is disabled even though 4000 gems cover the 1000 price, because the page has
            // no skin left to pick.
            Assert.False(Get<Button>(game, "Unlock").interactable);

            // Calling the handler directly checks that nothing is charged or unlocked: gems stay
            // at 5000 - 1000 = 4000.
            Game.Run(game, "click UiScreenVitrine.OnBtnUnlockClick", "frames 1");
            Assert.Equal(4000, Data.VipGems);
            Assert.Equal(9, Data.bottlesStates.Count(s => s.isUnlocked));
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(2, true)]
        public void SavedAdViewsUnlockTheSkinOnceTheyReachTheCount(int views, bool unlocked)
        {
            var game = Game.Start();
            // The saved view count is set before the shop opens; the shop unlocks the skin when it
            // builds the tile and the count has reached 2.
            Data.GetPlayerStateData(Bottle20).adsShowed = views;
            Game.Run(game, "click Shop", "frames 2");

            var tile = Tile(Bottle20);
            Assert.Equal(unlocked, Data.IsPlayerUnlocked(Bottle20));
            Assert.Equal(!unlocked, Part(tile, "AdsCount").activeSelf);
            Assert.Equal(unlocked ? Color.white : Color.black, Model(tile));
        }

        [Fact]
        public void PagesAreNineAndNineGemSkinsThenTheAdSkinsAndARebuildShowsTheFirst()
        {
            var game = Shop();
            // The expected pages are built from the settings' own list: the first nine gem skins,
            // the remaining gem skins, then all ad skins.
            var list = ((PlayersSettings)PlayerBottleManager.Instance.Get("_playersSettings")).bottleList;
            var gems = list.Where(p => p.groupType == EPlayerGroupType.ForCurrency).ToList();
            var expected = new[] { gems.Take(9), gems.Skip(9), list.Where(p => p.groupType == EPlayerGroupType.ForAds) };

            // The shop is left on the ad page and reopened, so the rebuild must start again on the
            // first page.
            Game.Run(game, "swipe 2", "click UiScreenVitrine.OnBtnExitClick", "click Shop", "frames 1");
            var pages = Object.FindObjectsOfType<GroupPlayersView>().OrderBy(v => v.name).ToList();
            Assert.Equal(new[] { "Cell 0", "Cell 1", "Cell 2" }, pages.Select(p => p.name));
            Assert.Equal(expected.Select(e => e.ToList()), pages.Select(p => p.BuyGroupPlayersData.BottleDataList));
            Assert.Equal(new[] { EPlayerGroupType.ForCurrency, EPlayerGroupType.ForCurrency, EPlayerGroupType.ForAds },
                pages.Select(p => p.BuyGroupPlayersData.PlayerGroupType));
            // 27 tiles across the three pages, with no leftovers from the first build.
            Assert.Equal(27, Object.FindObjectsOfType<VitrinePlayerItemView>().Length);
            Assert.Equal(new[] { 1f, 0.35f, 0.35f }, Dots(game));
            Assert.Equal("Bottles for gems", Get<Text>(game, "Title").text);
            Assert.NotNull(game.Find("Unlock"));
        }
    }
}
