/*
 * Places room props and debug tools against the bottle, or against another body, and checks how
 * they react. Props.Near or Props.Make create a prop, and Host.Frame or Host.Frames advance the
 * simulation. Outcomes are read from Game.Log, MasterAudio.Played, transforms and rigidbodies.
 * Count turns log text into call counts, Part finds named children even when they are inactive,
 * Spot makes a bare placement target, and Retouch forces a second contact. Most tests run the same
 * order: start a game, place, run frames, then assert. Frames are timed as 60 per second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using DarkTonic.MasterAudio;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Room props placed with the bottle as the example's "prop" command does, and the debug tools.</summary>
    public class PropsTests
    {
        static PlayerBottleManager Bottle => PlayerBottleManager.Instance;

        /// <summary>
        /// With no body given, Near(name) places at the bottle; Near(name, t) places at any other
        /// transform.
        /// </summary>
        static GameObject Near(string name, Transform body = null) => Props.Near(name, body ?? Bottle.transform);

        /// <summary>
        /// Counts by splitting the whole log: n matches give n + 1 pieces, so "a x b x" split on
        /// "x" gives three pieces and a count of 2; overlapping matches count once.
        /// </summary>
        static int Count(string text) => Game.Log.ToString().Split(text).Length - 1;

        /// <summary>
        /// Passing true includes inactive children, so parts that are switched off can still be
        /// found; First throws if no child has the name.
        /// </summary>
        static Transform Part(GameObject prop, string name) => prop.GetComponentsInChildren<Transform>(true).First(t => t.name == name);

        static Transform Spot(float x, float y)
        {
            // A new empty object at (x, y, 0) used only as a place to put a prop; it has no
            // collider unless a test adds one.
            var t = new GameObject("Spot").transform;
            t.position = new Vector3(x, y, 0);
            return t;
        }

        /// <summary>The prop leaves the bottle (or the floor) and comes back.</summary>
        static void Retouch(GameObject prop)
        {
            // Two frames on each side give physics time to see the separation and then the new
            // contact; the old position is restored exactly, so the prop ends where it started.
            var t = prop.transform;
            var at = t.position;
            t.position = at + new Vector3(0, 5, 0);
            Host.Frames(2);
            t.position = at;
            Host.Frames(2);
        }

        [Fact]
        public void ARoundOfLevelOneMeetsItsRoomProps()
        {
            var game = Game.Start();
            NSGameData.GameData.Instance.ProgressLvl = 1;
            // NextRoom loads the room for the level just set; a tap and 60 frames land the bottle
            // on the microwave, which lights up.
            Game.Run(game, "click StateGameManager.NextRoom", "tap", "frames 60");
            var oven = game.Find("Microwave").GetComponent<MeshRenderer>();
            Assert.Equal("MicrowaveOn", oven.sharedMaterial.name);
            // The next jump takes the bottle off, so the microwave goes dark, and the washer's
            // Insert can be found.
            Game.Run(game, "tap", "frames 60");
            Assert.Equal("Microwave", oven.sharedMaterial.name);
            Assert.NotNull(game.Find("Insert"));
            // A revive puts the bottle back on the microwave: it lights again, its sound stays once.
            Game.Run(game, "click StateGameManager.RoomReset", "frames 10");
            Assert.Equal("MicrowaveOn", oven.sharedMaterial.name);
            // Two more jumps finish the room.
            Game.Run(game, "tap", "frames 60", "tap", "frames 120");

            Assert.True(GameController.Instance.IsWon);
            Assert.Equal(1, Count("RubberDuck: trigger Collide"));
            Assert.NotNull(game.Find("Light"));
            // Jump and LevelDone are filtered out, so only prop sounds remain, each heard once and
            // in this order despite the revive.
            Assert.Equal(new[] { "Microwave", "washing", "Duck", "LightOn" }, MasterAudio.Played.Where(s => s != "Jump" && s != "LevelDone"));
            game.Run("click StateGameManager.NextRoom");
            // One more frame passes after leaving the room before the stop is counted.
            Host.Frame();
            Assert.Equal(1, Count("stop washing"));
        }

        [Theory]
        [InlineData("Tire", "Tire")]
        [InlineData("Flamingo", "Duck")]
        [InlineData("Ball", "Ball")]
        [InlineData("PunchUp", "Trampoline")]
        [InlineData("PunchUp", null)]
        [InlineData("RubberDuck", "Duck")]
        public void BouncePropsRefillTheJumpsAndKickTheBottleAgain(string name, string sound)
        {
            Game.Start();
            // A jump count of 1 is planted first; after the bounce the count must still be under
            // 2.
            Bottle.Set("jumps", 1);
            var prop = Near(name);
            float x = prop.transform.position.x;
            if (sound == null)
            {
                // Emptying SoundName gives the null-sound row: the trampoline must still bounce
                // but add no sound.
                prop.GetComponent<PunchUp>().Set("SoundName", "");
            }
            Host.Frames(15);

            // After 15 frames the bottle must still be in play, moving upward.
            Assert.True(Bottle.StillPlaying && Bottle.GetComponent<Rigidbody>().velocity.y > 0 && (int)Bottle.Get("jumps") < 2);
            Assert.Equal(new[] { "Jump", sound }.Where(s => s != null), MasterAudio.Played);
            // Only Tire and Flamingo squash below 0.9 of their height, only Ball rolls left of its
            // start by more than 0.01, and only RubberDuck logs its Collide trigger.
            Assert.Equal(name is "Tire" or "Flamingo", prop.transform.localScale.y < 0.9f);
            Assert.Equal(name == "Ball", prop.transform.position.x < x - 0.01f);
            Assert.Equal(name == "RubberDuck" ? 1 : 0, Count("trigger Collide"));
            Host.Frames(30);
            // Thirty frames later every prop is back at scale 1, to three decimals.
            Assert.Equal(1f, prop.transform.localScale.y, 3);
        }

        [Fact]
        public void TheLoudspeakerPlaysOnceInTenSecondsAndSilencesTheDuckMeanwhile()
        {
            Game.Start();
            // Sounder is placed twice, 62 frames apart; both triggers are logged, but only one
            // Loudspeaker sound plays, and the duck placed in between logs its trigger with no
            // Duck sound.
            Near("Sounder");
            Host.Frames(2);
            Near("RubberDuck");
            Host.Frames(60);
            Near("Sounder");
            Host.Frames(2);
            Assert.Equal(2, Count("trigger Loudspeaker"));
            Assert.Equal(1, Count("trigger Collide"));
            Assert.Single(MasterAudio.Played, s => s.StartsWith("Loudspeaker_0"));
            Assert.DoesNotContain("Duck", MasterAudio.Played);

            // 600 more frames make 664 since the first play, about 11 seconds, so the duck is
            // heard again.
            Host.Frames(600);
            Near("RubberDuck");
            Host.Frames(2);
            Assert.Contains("Duck", MasterAudio.Played);
        }

        /// <summary>
        /// Reads one number from a prop or a named part. Lower-case axes give local position, 'Y'
        /// gives the local yaw and any other letter the local Z angle. Angles above 180 are folded
        /// down, so 270 reads -90. "Shelf" sums both shelves, and "Doors" takes left minus right,
        /// so doors turning +90 and -90 read 180. An empty part reads the prop itself.
        /// </summary>
        static float Read(GameObject prop, string part, char axis)
        {
            if (part == "Shelf")
            {
                return Read(prop, "TopShelf", axis) + Read(prop, "DownShelf", axis);
            }
            if (part == "Doors")
            {
                return Read(prop, "DoorLeft", axis) - Read(prop, "DoorRight", axis);
            }
            var t = part == "" ? prop.transform : Part(prop, part);
            var a = t.localRotation.eulerAngles;
            float v = axis switch { 'x' => t.localPosition.x, 'y' => t.localPosition.y, 'z' => t.localPosition.z, 'Y' => a.y, _ => a.z };
            return char.IsUpper(axis) && v > 180 ? v - 360 : v;
        }

        [Theory]
        [InlineData("BathroomDor", "Door", 'Y', -90f, 0f, 0f, 250, 2.5f, false)]
        [InlineData("GarageCabinet", "Doors", 'Y', 180f, 0f, 0f, 250, 5f, false)]
        [InlineData("OpenPropsDoors", "Shelf", 'z', 0.5f, 0f, 0f, 240, 0.02f, false)]
        [InlineData("DrillMachine", "", 'y', -0.625f, 0.125f, 0.125f, 30, 0.13f, false)]
        [InlineData("TableFalling", "Leg", 'Z', -63f, -63f, -63f, 100, 2f, true)]
        [InlineData("DropChair", "", 'Z', 45f, 45f, 45f, 100, 0.5f, true)]
        [InlineData("Horse", "", 'Z', -30f, 0f, 0f, 640, 0.5f, false)]
        [InlineData("StopRightMover", "", 'Z', -30f, -30f, 0f, 200, 0.5f, false)]
        [InlineData("BoxerDrop", "", 'y', 0f, 0f, 0f, 10, 0.01f, true)]
        public void FurnitureMovesOnATouchThenComesBackOrFalls(string name, string part, char axis, float far, float end, float reset, int frames, float tol, bool freed)
        {
            Game.Start();
            var prop = Near(name);
            var body = prop.GetComponent<Rigidbody>();
            float start = Read(prop, part, axis), most = 0;
            for (int i = 0; i < frames; i++)
            {
                Host.Frame();
                float v = Read(prop, part, axis) - start;
                // most keeps the signed change with the largest size, so a door that swings to -90
                // and back reports -90, not 0.
                most = Math.Abs(v) > Math.Abs(most) ? v : most;
            }

            Assert.InRange(most, far - tol, far + tol);
            Assert.InRange(Read(prop, part, axis) - start, end - tol, end + tol);
            // Freed means a non-kinematic Rigidbody; after the disable and enable only
            // TableFalling and BoxerDrop stay freed, so DropChair turns kinematic again while its
            // angle stays at 45.
            Assert.Equal(freed, body != null && !body.isKinematic);
            prop.SetActive(false);
            prop.SetActive(true);
            Assert.InRange(Read(prop, part, axis) - start, reset - tol, reset + tol);
            Assert.Equal(name is "TableFalling" or "BoxerDrop", body != null && !body.isKinematic);
        }

        [Theory]
        [InlineData("DrillMachine", "play deflate", 1, 3)]
        [InlineData("StopRightMover", "play Shelf_02", 60, 2)]
        [InlineData("GarageCabinet", "play Shelf_02", 20, 2)]
        [InlineData("BathroomDor", "play Shelf_02", 20, 2)]
        public void APropDisabledMidMoveMovesAgainOnTheNextTouch(string name, string log, int frames, int plays)
        {
            Game.Start();
            var prop = Near(name);
            // The prop is cut off mid-move after the given frames and left 200 frames to settle;
            // the retouch must start a fresh move, so the log counts plays in all.
            Host.Frames(frames);
            prop.SetActive(false);
            prop.SetActive(true);
            Host.Frames(200);
            Retouch(prop);
            Assert.Equal(plays, Count(log));
        }

        /// <summary>Freed to physics, a prop falls under gravity and comes to rest on what is below it.</summary>
        [Theory]
        [InlineData("TableFalling")]
        [InlineData("DropChair")]
        [InlineData("BoxerDrop")]
        [InlineData("Ball")]
        public void FreedPropsFallAndComeToRest(string name)
        {
            Game.Start();
            var body = Near(name).GetComponent<Rigidbody>();
            // Seventy frames let the prop settle first; lifted two units and given 90 frames, it
            // must come back to the same height with no vertical speed.
            Host.Frames(70);
            float rest = body.position.y;
            body.position += new Vector3(0, 2, 0);
            Host.Frames(90);

            Assert.False(body.isKinematic);
            Assert.Equal(rest, body.position.y, 2);
            Assert.Equal(0, body.velocity.y, 3);
        }

        [Theory]
        [InlineData("ForwardBackMove", 'x', 2f, 4f)]
        [InlineData("TopBotMover", 'y', 2.5f, 3.5f)]
        [InlineData("EraserMove", 'x', 2f, 2f)]
        public void MoversSweepBetweenTheirEndsForever(string name, char axis, float firstLegMin, float firstLegMax)
        {
            Game.Start();
            var prop = Near(name, Spot(-5, 3));
            float min = 0, max = 0, top = 0;
            for (int i = 1; i <= 720; i++)
            {
                Host.Frame();
                // Offset from the parent, so v is the travel on either side of where the mover
                // hangs.
                var v = prop.transform.position - prop.transform.parent.position;
                float x = axis == 'x' ? v.x : v.y;
                min = Math.Min(min, x);
                // The first peak comes within 4 s, the next one not before 6 s.
                if (i <= 250 && x > max)
                {
                    top = i / 60f;
                }
                max = Math.Max(max, x);
            }

            // Both ends must be half a unit either side of the parent.
            Assert.Equal(-0.5f, min, 2);
            Assert.Equal(0.5f, max, 2);
            Assert.InRange(top, firstLegMin - 0.05f, firstLegMax + 0.05f);
        }

        [Theory]
        [InlineData(39, 2f)]
        [InlineData(40, 1.5f)]
        [InlineData(59, 1.5f)]
        [InlineData(60, 1f)]
        public void TheErasersHandWidthFollowsTheLevel(int level, float width)
        {
            Game.Start();
            // The level is set before Near places the eraser, and the width is read right after
            // placing, with no frames run.
            NSGameData.GameData.Instance.ProgressLvl = level;
            Assert.Equal(width, Part(Near("EraserMove"), "Hand").localScale.x);
        }

        [Fact]
        public void FunRotatorSpinsUntilTheFirstTouchThenFallsToPhysics()
        {
            Game.Start();
            var prop = Near("FunRotator", Spot(-5, 3));
            // Away from the bottle it stays kinematic and turns about 20 degrees in 60 frames.
            Host.Frames(60);
            Assert.True(prop.GetComponent<Rigidbody>().isKinematic);
            Assert.InRange(prop.transform.eulerAngles.y, 19f, 21f);

            // Moved against the bottle, it must leave kinematic mode within 30 frames and then
            // turn no further.
            prop.transform.position = Bottle.transform.position + new Vector3(-0.45f, -0.2f, 0);
            Host.Frames(2);
            float turned = prop.transform.eulerAngles.y;
            Host.Frames(30);
            Assert.False(prop.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(turned, prop.transform.eulerAngles.y);
        }

        [Fact]
        public void ToasterThrowsItsToastsUpOnceAndTakesThemBackWhenDisabled()
        {
            Game.Start();
            var toaster = Near("Toaster");
            var toasts = toaster.GetComponentsInChildren<Rigidbody>();
            // Waits at most ten frames for the first toast to stop being kinematic; at that moment
            // it is on the IgnoreCollision layer.
            for (int i = 0; i < 10 && toasts[0].isKinematic; i++)
            {
                Host.Frame();
            }
            Assert.Equal(LayerMask.NameToLayer("IgnoreCollision"), toasts[0].gameObject.layer);
            Host.Frames(2);
            // Two frames later every toast is back on layer 0, moving up faster than 4 with
            // negative spin about x.
            Assert.All(toasts, t => Assert.True(!t.isKinematic && t.velocity.y > 4 && t.angularVelocity.x < 0 && t.gameObject.layer == 0));
            Assert.Equal(new[] { "Toaster" }, MasterAudio.Played);
            // Gravity brings them back down.
            float launched = toasts[0].position.y, top = launched;
            // The frame step sits in the loop header, so top is read before each of the 120
            // frames.
            for (int i = 0; i < 120; i++, Host.Frame())
            {
                top = Math.Max(top, toasts[0].position.y);
            }
            // The rise must be 1 to 1.5 units, and by the end the toast must be more than a unit
            // below its peak.
            Assert.InRange(top - launched, 1f, 1.5f);
            Assert.True(toasts[0].position.y < top - 1f);

            // Disabling the toaster must put every toast back to kinematic on IgnoreCollision at
            // once, with no frame run.
            toaster.SetActive(false);
            Assert.All(toasts, t => Assert.True(t.isKinematic && t.gameObject.layer == LayerMask.NameToLayer("IgnoreCollision")));
        }

        [Fact]
        public void CandyBoxEmitsOnAHitUntilItsTimerStopsIt()
        {
            Game.Start();
            var clock = System.Diagnostics.Stopwatch.StartNew();
            var box = Near("BoxCandy");
            // timeToTurnOn is set to 300 and the test waits in real time, up to 5 s, for the
            // candies to stop; stopping must take at least 250 ms from before placing, so the
            // timer follows wall-clock time, not frames.
            box.GetComponent<BoxCandy>().Set("timeToTurnOn", 300);
            Host.Frames(2);
            var candies = box.GetComponentInChildren<ParticleSystem>();
            Assert.Equal(1, candies.PlayCount);
            Assert.True(SpinWait.SpinUntil(() => !candies.isPlaying, 5000));
            Assert.True(clock.ElapsedMilliseconds >= 250);
        }

        [Theory]
        [InlineData(0f, 10f)]
        [InlineData(0.5f, 7.5f)]
        [InlineData(-1f, 15f)]
        [InlineData(3f, 0f)]
        public void CoolerFanBlowsWeakerWithDistanceAndLetsGoPastItsReach(float distance, float push)
        {
            Game.Start();
            var room = LevelsControl.Instance.Rooms[0].transform;
            var body = Bottle.GetComponent<Rigidbody>();
            // The world point behind the bottle is turned into the first room's local space before
            // the fan is made there.
            Props.Make("CoolerFan", room, room.InverseTransformPoint(body.position - new Vector3(distance, 0, 0)), new Vector3(8, 2, 2));
            // Waits up to ten frames for any x speed; with no push the loop runs all ten.
            for (int i = 0; i < 10 && body.velocity.x == 0; i++)
            {
                Host.Frame();
            }

            Assert.Equal(push, body.velocity.x, 3);
            // "Lost tracking" is logged exactly once only in the zero-push row, and the fan sound
            // plays first in every row.
            Assert.Equal(push == 0, Count("Lost tracking") == 1);
            Assert.Equal("ventilator", MasterAudio.Played[0]);
        }

        [Fact]
        public void LightsShineWhileTheBottleTouchesThemAndWashersStopOutOfViewOrDestroyed()
        {
            Game.Start();
            var sink = Near("BathroomSink");
            var oven = Near("Microwave").GetComponent<MeshRenderer>();
            var washer = Near("WashingMachine");
            var other = Near("WashingMachine");
            Near("Toilet");
            // All five props sit at the bottle; after two frames the sink light and the washer's
            // Insert are on and the microwave is lit.
            Host.Frames(2);
            var light = Part(sink, "Light").gameObject;
            Assert.True(light.activeSelf && Part(washer, "Insert").gameObject.activeSelf);
            Assert.Equal("MicrowaveOn", oven.sharedMaterial.name);

            // A punch takes the bottle off them, so the light goes out and the microwave material
            // goes back.
            Bottle.Punch();
            Host.Frames(10);
            Assert.False(light.activeSelf);
            Assert.Equal("Microwave", oven.sharedMaterial.name);
            // Sorting the played list checks each sound without fixing their order: washing
            // appears twice, once per washer.
            Assert.Equal(new[] { "Jump", "LightOn", "Microwave", "Toilet", "washing", "washing" }, MasterAudio.Played.OrderBy(s => s));
            // Disabling one washer stops its sound at once; destroying the other does so only
            // after a frame, because Destroy waits for the frame end.
            washer.SetActive(false);
            Assert.Equal(1, Count("stop washing"));
            UnityEngine.Object.Destroy(other);
            Host.Frame();
            Assert.Equal(2, Count("stop washing"));
        }

        [Fact]
        public void PremiumParticlesPlayWhileTheBottleIsInTheAir()
        {
            Game.Start();
            var particles = Near("PremiumPlayer").GetComponent<ParticleSystem>();
            Host.Frames(2);
            Assert.False(particles.isPlaying);
            // Particles start within five frames of the punch and stop again within 50 more.
            Bottle.Punch();
            Host.Frames(5);
            Assert.True(particles.isPlaying);
            Host.Frames(50);
            Assert.False(particles.isPlaying);
        }

        [Fact]
        public void ShardsComeBackToTheirStartPosesAboutHalfShownWhenTheBottleIsReset()
        {
            Game.Start();
            var shattered = (ShatteredBottleController)Bottle.Get("shatteredRoot");
            var shards = (List<MeshRenderer>)shattered.Get("shards");
            int shown = 0;
            for (int i = 0; i < 40; i++)
            {
                // Each of 40 rounds kills the bottle, moves every shard to (1, 1, 1), then
                // respawns, so the check proves the respawn restores shardsStartPositions.
                Bottle.Died();
                Host.Frames(2);
                Assert.True(shattered.gameObject.activeSelf);
                shards.ForEach(s => s.transform.localPosition = Vector3.one);
                Bottle.RespawnAtPos(LevelsControl.Instance.LastCheckpoint);
                Assert.Equal((List<Vector3>)shattered.Get("shardsStartPositions"), shards.Select(s => s.transform.localPosition));
                shown += shards.Count(s => s.gameObject.activeSelf);
            }
            // shown sums the active shards over all 40 rounds; 80 to 160 means an average of two
            // to four per round.
            Assert.InRange(shown, 80, 160);
        }

        [Theory]
        [InlineData("Toaster", "play Toaster", false)]
        [InlineData("Board", "FORCE", true)]
        [InlineData("Microwave", "play Microwave", false)]
        [InlineData("WashingMachine", "play washing", false)]
        [InlineData("BoxerDrop", "play sandDrop", false)]
        [InlineData("TableFalling", "play Shelf_02", false)]
        [InlineData("StopRightMover", "play Shelf_02", true)]
        [InlineData("LandSound", "play plasticDrop", true)]
        [InlineData("OnGroundSound", "play Box", true)]
        [InlineData("CubesSound", "play Anvil", true)]
        public void OnceOnlyPropsReactToTheFirstTouchAndSomeRearmWhenReenabled(string name, string log, bool rearms)
        {
            Game.Start();
            var prop = Near(name);
            var start = name == "Board" ? new[] { Part(prop, "Block1").localPosition, Part(prop, "Block2").localPosition } : null;
            // Two hundred frames after the first touch let any move finish, so the retouch tests a
            // second contact, which must not count.
            Host.Frames(200);
            Retouch(prop);
            Assert.Equal(1, Count(log));
            if (name == "Board")
            {
                // The nudged blocks drop through the trigger board and rest on the platform (top at y 0);
                // Block1 was pushed back and Block2 to the right, each by more than float noise.
                Host.Frames(60);
                // Each block must settle at height 0.1 with no vertical speed.
                foreach (var block in new[] { "Block1", "Block2" })
                {
                    var body = Part(prop, block).GetComponent<Rigidbody>();
                    Assert.Equal(0.1f, body.position.y, 2);
                    Assert.Equal(0, body.velocity.y, 3);
                }
                Assert.True(Part(prop, "Block1").localPosition.z < start[0].z - 0.05f);
                Assert.True(Part(prop, "Block2").localPosition.x > start[1].x + 0.05f);
            }
            // Disable and enable, then retouch: only rearming props log a second time.
            prop.SetActive(false);
            prop.SetActive(true);
            Retouch(prop);
            Assert.Equal(rearms ? 2 : 1, Count(log));
        }

        [Theory]
        [InlineData("BathroomDor", 250)]
        [InlineData("GarageCabinet", 250)]
        [InlineData("OpenPropsDoors", 400)]
        public void ABusyPropIgnoresTouchesUntilItsCycleEnds(string name, int cycle)
        {
            Game.Start();
            var prop = Near(name);
            Host.Frames(2);
            // The retouch two frames in falls inside the cycle and is ignored.
            Retouch(prop);
            Assert.Equal(1, Count("play Shelf_02"));
            Assert.Equal(name == "BathroomDor", prop.GetComponentsInChildren<Transform>().Any(t => t.name == "Water"));
            // When the cycle ends a second Shelf_02 play is logged by itself and any water is
            // gone; only then does a retouch count, making three.
            Host.Frames(cycle);
            Assert.Equal(2, Count("play Shelf_02"));
            Assert.DoesNotContain(prop.GetComponentsInChildren<Transform>(), t => t.name == "Water");
            Retouch(prop);
            Assert.Equal(3, Count("play Shelf_02"));
        }

        [Theory]
        [InlineData("Tire", "play Tire", false, true)]
        [InlineData("EraserMove", "play Vacuum", false, true)]
        [InlineData("Toaster", "play Toaster", false, true)]
        [InlineData("CoolerFan", "Fan catched", false, true)]
        [InlineData("AnimateOnCollides", "trigger onCollide", false, true)]
        [InlineData("AnimateOnTriggers", "trigger onCollide", true, true)]
        [InlineData("BoxerFrame", "trigger Hit", true, true)]
        [InlineData("BoxCandy", "Candy collider", true, true)]
        [InlineData("TriggerLand", "Handheld.Vibrate", true, false)]
        public void PropsTellTheBottleFromOtherBodies(string name, string log, bool others, bool player)
        {
            Game.Start();
            NSGameData.GameData.Instance.VibroEnabled = true;
            // A Spot with a Rigidbody and a 0.4 by 1 by 0.4 box collider gives a second physical
            // body that is not the bottle.
            var crate = Spot(-5, 3);
            crate.gameObject.AddComponent<Rigidbody>();
            crate.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 1, 0.4f);
            Near(name, crate);
            Host.Frames(2);
            Assert.Equal(others ? 1 : 0, Count(log));
            Near(name);
            Host.Frames(2);
            // Counts add up, so the second check holds the crate's touch plus the bottle's.
            Assert.Equal((others ? 1 : 0) + (player ? 1 : 0), Count(log));
        }

        [Theory]
        [InlineData("CubesSound", 2)]
        [InlineData("LandSound", 0)]
        [InlineData("OnGroundSound", 0)]
        public void OnlyCubesSoundOnBottleHitsAndOnlyUntilTheyLand(string name, int hits)
        {
            Game.Start();
            var room = LevelsControl.Instance.Rooms[0].transform;
            // The prop is made in the first room at local (-0.45, 0.3, 0).
            var prop = Props.Make(name, room, new Vector3(-0.45f, 0.3f, 0), Vector3.one * 0.6f);
            Host.Frames(2);
            Retouch(prop);
            // After the retouch CubesSound has played twice and the others not at all.
            Assert.Equal(hits, MasterAudio.Played.Count);
            // Moving the prop to (1.2, -0.4, 0) and back must add exactly one sound in every row.
            prop.transform.localPosition = new Vector3(1.2f, -0.4f, 0);
            Host.Frames(2);
            prop.transform.localPosition = new Vector3(-0.45f, 0.3f, 0);
            Host.Frames(2);
            Assert.Equal(hits + 1, MasterAudio.Played.Count);
        }

        [Fact]
        public void AnimatedPropsSetTheirTriggersOnTouchLeaveAndDisable()
        {
            Game.Start();
            var props = new[] { Near("AnimateOnTriggers"), Near("AnimateOnCollides") };
            Host.Frames(2);
            Bottle.Punch();
            Host.Frames(10);
            Array.ForEach(props, p => p.SetActive(false));
            // Triggers lists the trigger names set on each Animator in order: touch, leave after
            // the punch, then disable.
            Assert.All(props, p => Assert.Equal(new[] { "onCollide", "onLeave", "onDisable" }, p.GetComponent<Animator>().Triggers));
        }

        /// <summary>
        /// The text of the slider's Value child, whichever screen the slider is on.
        /// </summary>
        static string Shown(Commands game, string slider) => Part(game.Find(slider), "Value").GetComponent<Text>().text;

        [Theory]
        [InlineData(null, "1")]
        [InlineData("2.12345", "2.123")]
        [InlineData("1.9999", "1.999")]
        public void TweakSlidersAreStoredUnderPpAndShownWithThreeDecimals(string typed, string shown)
        {
            var game = Game.Start();
            Near("BottleTweaks");
            Host.Frames(2);
            if (typed != null)
            {
                game.Run("type speedFlip " + typed);
            }
            Assert.Equal(shown, Shown(game, "speedFlip"));
            // With nothing typed the default 1 is shown and saved; typed values are saved under
            // "pp" plus the slider name and parsed with the invariant culture, so the dot is read
            // as the decimal point.
            Assert.Equal(typed == null ? 1f : float.Parse(typed, CultureInfo.InvariantCulture), PlayerPrefs.GetFloat("ppspeedFlip"));

            // A new game on the same data path, taken past the hello screen with Next, Next and
            // Start, must show the saved value again.
            game = Game.Fresh(Game.DataPath);
            Game.Run(game, "click Next", "click Next", "click Start", "frames 2");
            Near("BottleTweaks");
            Host.Frames(2);
            Assert.Equal(shown, Shown(game, "speedFlip"));
        }

        [Fact]
        public void TweaksPushGravityKickAndFlipIntoTheBottleAndShowPullsOvershootAndFlipBack()
        {
            var game = Game.Start();
            var tweaks = Near("BottleTweaks").GetComponent<BottleTweaks>();
            Host.Frames(2);
            Game.Run(game, "type gravity 30", "type horizontalSpeed 3", "type verticalSpeed 12", "type speedFlip 2", "type overshootKoeff 2.5");
            // Typed values reach the bottle: gravity, a first kick of (3, 12, 0) built from the
            // two speeds, speedFlip as speedKoeff and overshootKoeff as overshootTimeKoeff.
            Assert.Equal((30f, new Vector3(3, 12, 0), 2f, 2.5f), (Bottle.gravity, Bottle.firstKickVector, Bottle.speedKoeff, Bottle.overshootTimeKoeff));

            (Bottle.firstKickPower, Bottle.speedKoeff, Bottle.overshootTimeKoeff) = (2, 1.5f, 1.8f);
            // After the bottle fields are set directly, Show is expected to reset firstKickPower
            // to 1 and to pull speedKoeff and overshootTimeKoeff back into the sliders.
            game.Run("click BottleTweaks.Show");
            Assert.True(((GameObject)tweaks.Get("rootView")).activeSelf);
            Assert.Equal(1f, Bottle.firstKickPower);
            Assert.Equal(1.8f, ((TweakableFloat)tweaks.Get("overshootKoeff")).FloatValue.Value);
            Assert.Equal(1.5f, ((TweakableFloat)tweaks.Get("speedFlip")).FloatValue.Value);
        }

        [Fact]
        public void BodyInfoShowsSpinClockwiseAngleAndVerticalSpeed()
        {
            Game.Start();
            var label = Near("RigidBodyInfoUI").GetComponentInChildren<Text>();
            // timeScale 0 holds the body still, so the frame prints exactly the values set.
            Time.timeScale = 0;
            var body = Bottle.GetComponent<Rigidbody>();
            (body.angularVelocity, body.rotation, body.velocity) = (new Vector3(0, 0, 1.5f), Quaternion.Euler(0, 0, -90), new Vector3(1, -2, 0));
            Host.Frame();
            // A Z rotation of -90 prints as naZ 90, the clockwise angle, while angular Z 1.5 and
            // vertical speed -2 print as given.
            Assert.Equal("avZ:1.5\nnaZ:90\nvY:-2", label.text);
        }

        [Fact]
        public void DebugManagerSwitchesTheLogOff()
        {
            Game.Start();
            Near("DebugManager");
            // With the debug manager placed, a jump still plays its sound but logs no "play Jump".
            Bottle.Punch();
            Assert.Equal(new[] { "Jump" }, MasterAudio.Played);
            Assert.Equal(0, Count("play Jump"));
            // unityLogger is shared, so logging is turned back on for the tests that follow.
            Debug.unityLogger.logEnabled = true;
        }

        [Fact]
        public void SelfGameReplaysItsDelaysThenTapsAndRecordsWheneverTheBottleRests()
        {
            Game.Start();
            var self = Near("SelfGame").GetComponent<SelfGame>();
            // Two delays, 0.5 s and 1.2 s, are queued: there is no jump by frame 25, one by frame
            // 60 and a second by frame 120.
            self.lastActionDelay.AddRange(new[] { 0.5f, 1.2f });
            Host.Frames(25);
            Assert.Empty(MasterAudio.Played);
            Host.Frames(35);
            Assert.Single(MasterAudio.Played);
            Host.Frames(60);
            Assert.Equal(2, MasterAudio.Played.Count);
            Host.Frames(60);
            // By frame 180 a third jump has played; it is recorded as a third delay between 0.85
            // and 0.95 s, and lastActionIndex is 3.
            Assert.Equal(new[] { "Jump", "Jump", "Jump" }, MasterAudio.Played);
            Assert.Equal(3, self.lastActionIndex);
            Assert.InRange(self.lastActionDelay[2], 0.85f, 0.95f);
        }
    }
}
