/*
 * Checks a new install's first start, the command runner's error reports, and saved gems surviving
 * a restart of the same data folder. A start ends in the main menu with three rooms built, the
 * bottle on the first room's spawn point, and zero gems.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTest
    {
        [Fact]
        public void StartsToTheMainMenuWithLevelZeroBuilt()
        {
            var game = Game.Start();

            Assert.Contains("Init App Analytics", Game.Log.ToString());
            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            var rooms = LevelsControl.Instance.Rooms;
            // Only these three room prefabs are built, in this order.
            Assert.Equal(new[] { "Room0(Clone)", "Room1(Clone)", "Room3(Clone)" }, rooms.ConvertAll(r => r.name));
            Assert.Equal(rooms[0].SpawnPointPos, LevelsControl.Instance.LastCheckpoint);
            var bottle = PlayerBottleManager.Instance.transform.position;
            Assert.Equal(rooms[0].SpawnPointPos.x, bottle.x, 3);
            Assert.Equal(0.5f, bottle.y, 2);
            Assert.Contains("Gems: 0", game.Look());
        }

        [Fact]
        public void AMistypedCommandSaysWhatWasWrongAndTheGameGoesOn()
        {
            var game = Game.Start();
            // The log is cleared, so the split holds only the errors from these commands, one line
            // each.
            Game.Log.GetStringBuilder().Clear();

            // Every bad command prints its error and the next still runs; swipe fails only because
            // the main menu has no scroller.
            Game.Run(game, "click Foo.Bar", "click UIController.Nope", "prop Nope", "key Foo", "frames x", "swipe 1");

            Assert.Equal(new[] { "[click] no type Foo", "[click] no method UIController.Nope()", "[prop] no prop Nope", "[key] no key Foo", "[frames] not a number: x", "[swipe] no scroller on the top screen" },
                Game.Log.ToString().Split(System.Environment.NewLine, System.StringSplitOptions.RemoveEmptyEntries));
            Assert.Contains("screen: MainMenuScreen", game.Look());
        }

        [Fact]
        public void SavedGemsShowAtTheNextStart()
        {
            Game.Start();
            NSGameData.GameData.Instance.AddCurrency(120);

            // Reusing the same data path starts the game again on the saved data instead of a new
            // install.
            var game = Game.Fresh(Game.DataPath);
            // No round was played, so the consent screen comes first again; the stored adult skips the ID check.
            Game.Run(game, "click Next", "click Next", "click Start", "frames 2");

            Assert.Equal(EUIType.MainMenuScreen, Game.Top);
            Assert.Contains("Gems: 120", game.Look());
        }
    }
}
