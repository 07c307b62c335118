/*
 * These tests drive one running game shared through GameFixture. Input goes in with f.Press and
 * f.Pad, private state is read and written by field name with f.Field, f.SetField and
 * GameFixture.Read/Write, and f.Frames advances the game by whole updates. Game state is only
 * touched inside f.Run or f.Get callbacks. Each test first brings the game to a known point with
 * ToMenu, NewGame, LoseLastLeaf or ReachGoal, then checks modes, fields, sounds or rendered
 * pixels. Render and Screen let drawing be checked at the exact pixel where a world position
 * lands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using StateSwitching.StateGraphs;
using Tree.List.Enemy;
using Tree.List.Environment;
using Tree.List.Nymph;
using Tree.List.Tree;
using Tree.Managers;
using Xunit;

namespace ArborVitae.Tests
{
    /// <summary>
    /// The jobs of the game, each driven through the pad stand-in on the one running game.
    /// </summary>
    [Collection("game")]
    public class GameTests
    {
        /// <summary>
        /// The one fixture every test in the collection shares. Anything a test leaves behind
        /// carries into the next: the mode, Guide's purchase flag, and statics such as
        /// TextBubbleManager.Amount or the trigger log. That is why some tests put values back
        /// before they end.
        /// </summary>
        readonly GameFixture f;

        public GameTests(GameFixture fixture)
        {
            f = fixture;
            // Every test starts in trial. Tests that need the purchased path (Job13, Job14, Job15,
            // Job16) set it to true themselves.
            f.Run(() => Guide.SetPurchased(false));
        }

        /// <summary>
        /// These properties look the field up again on every access rather than caching it, so each
        /// read sees whatever the game holds at that moment.
        /// </summary>
        List<NymphNode> Nymphs { get { return f.Field<List<NymphNode>>("nymphList"); } }
        List<LeafNode> Leaves { get { return f.Field<List<LeafNode>>("leafList"); } }
        Enemy Enemies { get { return f.Field<Enemy>("Enemies"); } }
        Sound Sound { get { return Tree.ArborVitae.sound; } }
        /// <summary>
        /// Reads the named Cue field off the game's Sound object by reflection.
        /// </summary>
        Cue Cue(string name) { return (Cue)GameFixture.Read(Sound, name); }
        HighScoreTable Table { get { return f.Field<HighScoreTable>("highScoreTable"); } }

        /// <summary>Draws one frame of the game into a texture and gives its pixels.</summary>
        Color[] Render()
        {
            return f.Get(() =>
            {
                GraphicsDevice device = f.Game.GraphicsDevice;
                // The 1280x720 size must match the pixel array below and the 1280-wide row stride
                // that At uses.
                using (RenderTarget2D target = new RenderTarget2D(device, 1280, 720))
                {
                    device.SetRenderTarget(target);
                    // Draw is not public, so it is called by reflection. The GameTime passed in is
                    // empty.
                    typeof(Tree.ArborVitae).GetMethod("Draw", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                        .Invoke(f.Game, new object[] { new GameTime() });
                    // The render target is set back to the back buffer before GetData reads the
                    // target's pixels.
                    device.SetRenderTarget(null);
                    Color[] pixels = new Color[1280 * 720];
                    target.GetData(pixels);
                    return pixels;
                }
            });
        }

        /// <summary>Where the game draws a world position on the screen.</summary>
        static Vector2 Screen(Vector2 world)
        {
            // Subtracts the camera (playerLocation), scales, then moves the origin to the screen
            // centre. A world point equal to playerLocation lands on (halfScreenWidth,
            // halfScreenHeight).
            return (world - LevelBorders.playerLocation) * LevelBorders.screenScale
                + new Vector2(LevelBorders.halfScreenWidth, LevelBorders.halfScreenHeight);
        }

        static Color At(Color[] pixels, Vector2 screen)
        {
            // Row-major index with no clamping. X must lie in 0..1279 and Y in 0..719, or the read
            // lands on another row or outside the array.
            return pixels[(int)screen.Y * 1280 + (int)screen.X];
        }

        /// <summary>Checks that a menu item drawn on row y ends at x, against the backdrop at x = 10.</summary>
        static void AssertItemEndsAt(Color[] pixels, float x, float y)
        {
            // Pixel x = 10 on the same row is the backdrop reference.
            Color backdrop = At(pixels, new Vector2(10, y));
            // The pixel 3 to the left of x must be ink and the pixel 3 to the right must be
            // backdrop. This pins the item's right edge to within about 3 pixels of x.
            Assert.NotEqual(backdrop, At(pixels, new Vector2(x - 3, y)));
            Assert.Equal(backdrop, At(pixels, new Vector2(x + 3, y)));
        }

        /// <summary>The mode and state a baby's personality is in, as "mode/state".</summary>
        static string StateOf(Baby baby)
        {
            // Goes two levels deep. The personality machine's current node is the mode, and that
            // node's own "structure" holds the inner state.
            FSMNode mode = (FSMNode)GameFixture.Read(GameFixture.Read(baby, "FSMpersonality"), "currentState");
            return mode.StateName + "/" + ((FSMNode)GameFixture.Read(GameFixture.Read(mode, "structure"), "currentState")).StateName;
        }

        [Fact]
        public void Job01_StartsOnTheTitleWithThemeAndAOpensTheMenu()
        {
            // StartMode is the mode the fixture saw first. The test then forces mode 8 again,
            // because earlier tests may have left the game anywhere.
            Assert.Equal(8, f.StartMode);
            f.Run(() => f.Controller.ChangeMode(8));
            // A few frames give the title time to set up its texture and start the theme cue.
            f.Frames(5);
            Assert.NotNull(f.Field<Texture2D>("pressAToStart"));
            Assert.True(f.Get(() => Cue("themeCue").IsPlaying));

            f.Press("a");
            Assert.Equal(2, f.Mode);
            Assert.NotNull(Table);
        }

        [Fact]
        public void Job02_MenuWrapsSkipsReturnAndStartsLevelOne()
        {
            f.ToMenu();
            // HIGH SCORES, second on screen, is scaled to the screen once and centred.
            float width = f.Get(() => ((Texture2D[])GameFixture.Read(f.MainMenu, "menuImages"))[2].Width) * 0.4f;
            // The expected right edge is centre 400 plus half the scaled width, all times
            // resolutionScale. For example, a 500-pixel image gives width 200 and an edge at 500 *
            // resolutionScale.X.
            AssertItemEndsAt(Render(), (400 + width / 2) * LevelBorders.resolutionScale.X, 210 * LevelBorders.resolutionScale.Y);
            // With ReturnOption false, down from 0 skips item 1 and lands on 2.
            f.Press("dpdown");
            Assert.Equal(2, f.Get(() => f.MainMenu.MenuResult));
            f.Press("dpup");
            Assert.Equal(0, f.Get(() => f.MainMenu.MenuResult));
            // Up from 0 wraps round to 5, and down from 5 wraps back to 0.
            f.Press("dpup");
            Assert.Equal(5, f.Get(() => f.MainMenu.MenuResult));
            f.Press("dpdown");
            Assert.Equal(0, f.Get(() => f.MainMenu.MenuResult));
            f.Run(() => f.MainMenu.ReturnOption = true);
            // Once ReturnOption is true, item 1 is no longer skipped.
            f.Press("dpdown");
            Assert.Equal(1, f.Get(() => f.MainMenu.MenuResult));
            f.Press("dpup");

            // The extra frame after A lets the mode change take effect before Mode is read.
            f.Press("a", after: 1);
            Assert.Equal(0, f.Mode);
            Assert.Equal(1, f.Field<int>("level"));
        }

        [Fact]
        public void Job03_NewGameMovesFiresSpawnsAndMakesOxygen()
        {
            f.NewGame();
            Assert.Equal(1000f, f.Field<float>("goalScore"));
            Vector2 start = f.Get(() => Nymphs[0].Location());
            // The last argument is the precision, in decimal places, so Y must round to -270.
            Assert.Equal(-270f, start.Y, 0);

            // Holds the left stick's Y axis at 1 for 20 frames so the player moves.
            f.Press("lefty", 1, hold: 20, after: 0);
            Assert.NotEqual(start, f.Get(() => Nymphs[0].Location()));
            // The right stick is held until the first pixie dust appears, within 10 frames. It is
            // then released so later frames stop firing.
            f.Run(() => f.Pad.Set("rightx", 1));
            Assert.True(f.WaitFor(() => f.Field<List<PixieDust>>("pixieDustList").Count > 0, 10));
            f.Run(() => f.Pad.Set("rightx", 0));

            // Waits up to 60 frames for a second nymph to spawn. By then oxygen must have been
            // produced.
            Assert.True(f.WaitFor(() => Nymphs.Count > 1, 60));
            Assert.True(f.Field<double>("oxygenScore") > 0);
        }

        [Fact]
        public void Job04_OrdersToggleTheFlockAndWaterReachesALeaf()
        {
            f.NewGame();
            // A full charge lets each order be given. The check after A shows that giving one
            // spends some charge.
            f.Run(() => f.SetField("modeCharge", 100f));
            f.Press("a");
            Assert.Equal(1, f.Get(() => Nymphs[0].FlockMode));
            Assert.True(f.Field<float>("modeCharge") < 100f);
            f.Press("b");
            Assert.Equal(2, f.Get(() => Nymphs[0].FlockMode));
            f.Press("y");
            Assert.Equal(3, f.Get(() => Nymphs[0].FlockMode));
            // Emptying the charge drops the flock back to mode 0 within one frame.
            f.Run(() => f.SetField("modeCharge", 0f));
            f.Frames(1);
            Assert.Equal(0, f.Get(() => Nymphs[0].FlockMode));

            f.Run(() => f.SetField("modeCharge", 100f));
            f.Press("x", after: 2);
            Assert.Equal(4, f.Get(() => Nymphs[0].FlockMode));
            Assert.True(f.WaitFor(() => Nymphs.Count > 1, 60));
            // A baby put into a pool picks up water and carries it to the leaf.
            f.Run(() =>
            {
                Tree.Managers.Environment environment = f.Field<Tree.Managers.Environment>("environment");
                Baby baby = (Baby)Nymphs[1];
                // Moves the first baby onto the first water pool so it can pick up water on the
                // next frames.
                GameFixture.Write(baby, "loc", environment.waterPool[0].Location);
                f.SetField("modeCharge", 100f);
            });
            f.Frames(2);
            Assert.True(f.Get(() => Nymphs[1].CarryingWater));
            // The charge is refilled on every poll so mode 4 does not lapse during the wait of up
            // to 1500 frames for the water to be delivered.
            Assert.True(f.WaitFor(() => { f.SetField("modeCharge", 100f); return !Nymphs[1].CarryingWater; }, 1500));
            Assert.True(f.Get(() => (int)GameFixture.Read(Tree.ArborVitae.waterParticles, "count")) > 0);

            // In multi mode a baby under command stays in the state that mirrors the player.
            Baby led = f.Get(() => (Baby)Nymphs[1]);
            f.Run(() =>
            {
                while (Nymphs.Count < 12) Nymphs.Add(new Baby(Nymphs[0].Location()));
                Nymphs[0].ToggleMultiMode();
            });
            // The predicate always returns false, so this simply runs 5 frames with the charge
            // kept full. Its result is ignored.
            f.WaitFor(() => { f.SetField("modeCharge", 100f); return false; }, 5);
            Assert.Equal("Attack Meta/Multi Mode", f.Get(() => StateOf(led)));

            // A dragon link that reaches its target keeps a finite speed.
            f.Run(() => Nymphs[0].ToggleDragonMode());
            // Polls up to 60 frames, keeping the charge full, until the led baby reports the
            // dragon state.
            Assert.True(f.WaitFor(() => { f.SetField("modeCharge", 100f); return StateOf(led) == "Daisy Chain Meta/Dragon Mode"; }, 60));
            f.Run(() =>
            {
                // Puts the target exactly at the baby's own location, so the distance to it is
                // zero.
                GameFixture.Write(led, "target", new Vector3(led.Location(), 0));
                GameFixture.Write(led, "decisionCounter", (byte)10);
            });
            f.Frames(1);
            // Passes only if both coordinates are still finite after a frame with a zero-distance
            // target.
            Assert.True(f.Get(() => float.IsFinite(led.Location().X) && float.IsFinite(led.Location().Y)));
        }

        [Fact]
        public void Job05_WavesArriveAreShotAndTheWoodpeckerHuntsSwarms()
        {
            f.NewGame();
            // Pushing the wave timer to 30000 makes the next frame bring in a wave. The test then
            // expects at least one swarm and one cloud.
            f.Run(() => GameFixture.Write(Enemies, "milliseconds", 30000.0));
            f.Frames(1);
            SapSuckers swarm = f.Get(() => Enemies.enemyList.Find(e => e is SapSuckers) as SapSuckers);
            Assert.NotNull(swarm);
            Polution cloud = f.Get(() => Enemies.enemyList.Find(e => e is Polution) as Polution);
            Assert.NotNull(cloud);

            // A target straight above is aimed at straight up.
            SapSuckers lone = new SapSuckers(100, 0, -1, null);
            // From (100, 0) to (100, 500) the offset is (0, 500). Its angle is π/2, checked to 3
            // decimal places.
            lone.NextTarget(new Vector2(100, 500));
            Assert.Equal(MathHelper.PiOver2, (float)GameFixture.Read(lone, "angle"), 3);

            // Leaving the attack on its eighth wing frame starts the flying wings over.
            System.Reflection.MethodInfo changeState = typeof(SapSuckers).GetMethod("ChangeState", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            changeState.Invoke(lone, new object[] { (byte)2 });
            // Counter 7 is the eighth frame when counting from zero. After going back to state 0,
            // the counter must index inside the flying sequence.
            GameFixture.Write(lone, "wingAnimationCounter", 7f);
            changeState.Invoke(lone, new object[] { (byte)0 });
            Assert.True((float)GameFixture.Read(lone, "wingAnimationCounter") < ((byte[])GameFixture.Read(lone, "wingImageSequence")).Length);

            // A cloud heading for a leaf when the last one dies takes aim again once one grows.
            f.Run(() =>
            {
                List<LeafNode> none = new List<LeafNode>();
                cloud.leafList = none;
                GameFixture.Write(cloud, "state", (byte)1);
                cloud.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
                none.Add(Leaves[0]);
                cloud.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
                cloud.leafList = Leaves;
            });

            // A shot at a beetle kills it and counts on the HUD's ENEMIES.
            int health = swarm.Health;
            f.Run(() =>
            {
                // Takes the first beetle whose W is positive and drops pixie dust on it.
                Vector4 beetle = Array.Find(swarm.Component, c => c.W > 0);
                f.Field<List<PixieDust>>("pixieDustList").Add(new PixieDust(beetle.X, beetle.Y, 0, 0, 0, true));
            });
            f.Frames(1);
            Assert.True(swarm.Health < health);
            Assert.True(f.Get(() => Enemies.EnemiesKilled) > 0);

            // A swarm with no beetles left is removed, and the next wave refills the count.
            int swarms = f.Get(() => Enemies.enemyList.FindAll(e => e is SapSuckers).Count);
            f.Run(() =>
            {
                // Zeroing every W leaves the swarm with no beetles. CheckCollision then lets the
                // next frame remove it.
                for (int i = 0; i < swarm.Component.Length; i++) swarm.Component[i].W = 0;
                swarm.CheckCollision(swarm.Location());
            });
            f.Frames(1);
            Assert.DoesNotContain(swarm, f.Get(() => Enemies.enemyList));
            // A second forced wave must bring the swarm count back to at least what it was.
            f.Run(() => GameFixture.Write(Enemies, "milliseconds", 30000.0));
            f.Frames(1);
            Assert.True(f.Get(() => Enemies.enemyList.FindAll(e => e is SapSuckers).Count) >= swarms);

            // A woodpecker beside a swarm that drains a leaf eats its beetles and pecks the leaf.
            SapSuckers prey = f.Get(() => Enemies.enemyList.Find(e => e is SapSuckers) as SapSuckers);
            WoodPecker bird = null;
            float water = 0;
            f.Run(() =>
            {
                // Puts the swarm into state 2 on leaf 0 of the real leaves and places a woodpecker
                // on it. The bird gets the enemy list so it can find the swarm.
                GameFixture.Write(prey, "state", (byte)2);
                GameFixture.Write(prey, "targetNode", 0);
                prey.leafList = Leaves;
                bird = new WoodPecker((int)prey.XLocation, (int)prey.YLocation, 1);
                bird.SetEnemyList(Enemies.enemyList);
                Enemies.enemyList.Add(bird);
                water = (float)GameFixture.Read(Leaves[0], "water");
            });
            int beetles = prey.Health;
            // Ninety frames are allowed for the bird to eat beetles and for leaf 0's water to
            // drop.
            f.Frames(90);
            Assert.True(prey.Health < beetles);
            Assert.True(f.Get(() => (float)GameFixture.Read(Leaves[0], "water")) < water);

            // Pixie dust brings it down, it counts as a kill and is removed.
            double killed = f.Get(() => Enemies.EnemiesKilled);
            // Calls CheckCollision again and again until it returns false, then lets one frame
            // remove the bird.
            f.Run(() => { while (bird.CheckCollision(bird.Location())) { } });
            f.Frames(1);
            Assert.DoesNotContain(bird, f.Get(() => Enemies.enemyList));
            Assert.True(f.Get(() => Enemies.EnemiesKilled) > killed);
        }

        [Fact]
        public void Job06_WeatherDriftsAndRainWatersTheLeaves()
        {
            f.NewGame();
            Tree.Managers.Environment environment = f.Field<Tree.Managers.Environment>("environment");
            // Weather states 1 and 4 must give different sky colours.
            f.Run(() => GameFixture.Write(environment, "state", (byte)1));
            Color rainySky = f.Get(() => environment.SkyColor);
            f.Run(() => GameFixture.Write(environment, "state", (byte)4));
            Assert.NotEqual(rainySky, f.Get(() => environment.SkyColor));

            // Sets the weather and leaf 0's water to 0.5, runs 10 frames, and returns the water
            // left.
            float Watered(byte weather)
            {
                f.Run(() => { GameFixture.Write(environment, "state", weather); GameFixture.Write(Leaves[0], "water", 0.5f); });
                f.Frames(10);
                return f.Get(() => (float)GameFixture.Read(Leaves[0], "water"));
            }
            // Watered(1) runs before Watered(3). Each call resets the water, so the two results
            // compare fairly.
            Assert.True(Watered(1) > Watered(3));

            // Left to itself the weather moves, one state at a time, within stormy..hot.
            HashSet<byte> seen = f.Get(() =>
            {
                HashSet<byte> states = new HashSet<byte>();
                // Calls Update directly 200000 times with an empty GameTime, outside the frame
                // loop, and records every weather value seen.
                for (int i = 0; i < 200000; i++) { environment.Update(new GameTime()); states.Add(environment.Weather); }
                return states;
            });
            Assert.True(seen.Count > 1);
            // At least two weathers must be seen, all within 0..5.
            Assert.All(seen, s => Assert.InRange(s, 0, 5));
        }

        [Fact]
        public void Job07_BubblesFollowTheCommentsOption()
        {
            f.NewGame();
            TextBubbleManager bubbles = f.Field<TextBubbleManager>("speechBubbleManager");
            // Sets the amount, forces the tree override, clears any current bubble and pushes the
            // accumulator to 20000. It then reports whether one frame created a bubble.
            bool Spoke(int amount)
            {
                f.Run(() =>
                {
                    TextBubbleManager.Amount = amount;
                    TextBubbleManager.TreeOverride = true;
                    GameFixture.Write(bubbles, "bubbleExists", false);
                    GameFixture.Write(bubbles, "timeAccumulator", 20000.0);
                });
                f.Frames(1);
                return f.Get(() => (bool)GameFixture.Read(bubbles, "bubbleExists"));
            }
            // With amount 0 no bubble appears. With 50 one does.
            Assert.False(Spoke(0));
            Assert.True(Spoke(50));
        }

        [Fact]
        public void Job08_LeftShoulderTogglesTheMinimap()
        {
            f.NewGame();
            bool radar = f.Get(() => f.Controller.RadarOn);
            // Two presses must toggle the radar and then restore it.
            f.Press("leftshoulder");
            Assert.NotEqual(radar, f.Get(() => f.Controller.RadarOn));
            f.Press("leftshoulder");
            Assert.Equal(radar, f.Get(() => f.Controller.RadarOn));

            // On the keyboard, letting go of Shift lets go of the shoulder.
            PlayerController keyboard = new PlayerController(PlayerIndex.Four);
            keyboard.controllerItem[keyboard.leftShoulder] = 1;
            f.Run(() => keyboard.ReadController(new GameTime()));
            Assert.Equal(0, keyboard.controllerItem[keyboard.leftShoulder]);
        }

        [Fact]
        public void Job09_StartPausesAndReturnToGameResumes()
        {
            f.NewGame();
            // Thirty frames of play before start, so the game is well under way when paused.
            f.Frames(30);
            f.Press("start");
            Assert.Equal(2, f.Mode);
            // The pause menu opens on item 1, and A on it returns to level 1 in mode 0.
            Assert.Equal(1, f.Get(() => f.MainMenu.MenuResult));
            f.Press("a", after: 1);
            Assert.Equal(0, f.Mode);
            Assert.Equal(1, f.Field<int>("level"));
        }

        [Fact]
        public void Job10_ControlsShowTheInstructionsAndALeavesWithoutAnOrder()
        {
            f.NewGame();
            f.ToMenu();
            // Two downs from 0 reach the item the test treats as the controls (Job02 shows the
            // first down lands on 2).
            f.Press("dpdown");
            f.Press("dpdown");
            f.Press("a");
            Assert.Equal(1, f.Mode);
            Assert.True(f.Get(() => f.Controller.GamePaused));
            f.Press("a", after: 1);
            Assert.Equal(2, f.Mode);
            // Leaving the controls with A must not give the flock an order.
            Assert.Equal(0, f.Get(() => Nymphs[0].FlockMode));
        }

        [Fact]
        public void Job11_OptionsChangeAtOnceAndAreSavedAndLoaded()
        {
            f.ToMenu();
            // All three option values start at 50, so each press below moves from a known value.
            f.Run(() => { f.MainMenu.OptionsMenu.SetMenuValue(0, 50); f.MainMenu.OptionsMenu.SetMenuValue(1, 50); f.MainMenu.OptionsMenu.SetMenuValue(2, 50); });
            f.Run(() => f.MainMenu.SetMenuOption(4));
            f.Press("a");
            f.Run(() => f.MainMenu.OptionsMenu.SetMenuOption(0));
            // Items are scaled to the screen once, as their level bars are.
            float width = f.Get(() => ((Texture2D[])GameFixture.Read(f.MainMenu.OptionsMenu, "menuImages"))[1].Width) * 0.4f;
            // Options items are left-aligned at 100, so the edge is 100 plus the scaled width, all
            // times resolutionScale.
            AssertItemEndsAt(Render(), (100 + width) * LevelBorders.resolutionScale.X, 210 * LevelBorders.resolutionScale.Y);
            f.Press("dpright");
            // One right press moves the first value from 50 to 55, and music volume follows at
            // once as 0.55.
            Assert.Equal(55, f.Get(() => f.MainMenu.OptionsMenu.GetMenuValue(0)));
            Assert.Equal(0.55f, f.Get(() => Sound.MusicVolume), 3);
            f.Press("dpdown");
            f.Press("dpleft");
            Assert.Equal(0.45f, f.Get(() => Sound.SoundEffectVolume), 3);
            f.Press("dpdown");
            // The third item goes from 50 to 0 with one left press.
            f.Press("dpleft");
            Assert.Equal(0, f.Get(() => f.MainMenu.OptionsMenu.GetMenuValue(2)));
            f.Press("dpdown");
            f.Press("dpdown");
            // Two more downs reach the item that leaves the options menu.
            f.Press("a");
            Assert.False(f.Get(() => (bool)GameFixture.Read(f.MainMenu, "optionsMenuEngaged")));

            // The next start loads them with the scores.
            Menu menu = new Menu();
            HighScoreTable table = new HighScoreTable(menu);
            table.OptionsLoaded = new StateSwitching.StateGraphs.DelegateNode(() => { });
            table.LoadHighScores();
            Assert.Equal(new[] { 55, 45, 0 }, new[] { menu.OptionsMenu.GetMenuValue(0), menu.OptionsMenu.GetMenuValue(1), menu.OptionsMenu.GetMenuValue(2) });
            // Puts the shared static bubble amount back to 50 for the tests that follow.
            f.Run(() => TextBubbleManager.Amount = 50);
        }

        [Fact]
        public void Job12_HighScoresShowTheTableAndAReturns()
        {
            f.ToMenu();
            f.Press("dpdown");
            f.Press("a");
            Assert.Equal(5, f.Mode);
            Assert.True(f.Get(() => f.Controller.DrawHighScore));
            // Only checks that drawing the high-score screen does not throw.
            Assert.NotNull(Render());
            f.Press("a");
            Assert.Equal(2, f.Mode);
        }

        void LoseLastLeaf(double total)
        {
            f.NewGame();
            // Sets the run's total oxygen, zeroes the level score and removes every leaf. One
            // frame is then enough for the loss to be noticed.
            f.Run(() => { f.SetField("totalOxygen", total); f.SetField("oxygenScore", 0.0); Leaves.Clear(); });
            f.Frames(1);
        }

        [Fact]
        public void Job13_GameOverShowsTheScreenOrLeadsToTheTable()
        {
            LoseLastLeaf(0);
            // A total of 0 gives mode 3, and A from there goes back to mode 2.
            Assert.Equal(3, f.Mode);
            Assert.True(f.Get(() => f.Controller.GameOver));
            f.Press("a");
            Assert.Equal(2, f.Mode);

            LoseLastLeaf(50000);
            // With 50000 in trial the game goes to mode 12. With the purchase set it goes to mode
            // 6 instead.
            Assert.Equal(12, f.Mode);

            f.Run(() => Guide.SetPurchased(true));
            LoseLastLeaf(50000);
            Assert.Equal(6, f.Mode);
        }

        [Fact]
        public void Job13_GameOverInTheFrameOfABubbleDoesNotThrow()
        {
            f.NewGame();
            TextBubbleManager bubbles = f.Field<TextBubbleManager>("speechBubbleManager");
            // The bubble is due in the same frame that the last leaf goes. The test only needs
            // that frame to reach mode 3 without throwing.
            f.Run(() =>
            {
                TextBubbleManager.Amount = 50;
                TextBubbleManager.TreeOverride = true;
                GameFixture.Write(bubbles, "timeAccumulator", 20000.0);
                f.SetField("totalOxygen", 0.0);
                Leaves.Clear();
            });
            f.Frames(1);
            Assert.Equal(3, f.Mode);
        }

        static System.Reflection.FieldInfo SelectedKey
        {
            // selectedKey is a private static, so it is read and set by reflection with a null
            // target.
            get { return typeof(TypingManager).GetField("selectedKey", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic); }
        }

        [Fact]
        public void Job14_NameEntryTypesDeletesAndSubmits()
        {
            f.Run(() => Guide.SetPurchased(true));
            LoseLastLeaf(54321);
            Assert.Equal(6, f.Mode);
            // Clears the string and puts the cursor on key 0 so the presses below start from a
            // known key.
            f.Run(() => { TypingManager.ClearString(); SelectedKey.SetValue(null, (byte)0); });
            f.Frames(30);
            f.Press("dpdown");
            f.Press("dpright");
            f.Press("a");
            // Down then right from key 0 lands on the key that types "B".
            Assert.Equal("B", f.Get(() => TypingManager.String));
            f.Press("dpleft");
            f.Press("righttrigger");
            Assert.Equal("BA", f.Get(() => TypingManager.String));
            // The left shoulder deletes the last character.
            f.Press("leftshoulder");
            Assert.Equal("B", f.Get(() => TypingManager.String));

            // The confirm key submits the score, saves it and shows the table.
            f.Run(() => SelectedKey.SetValue(null, (byte)46));
            f.Press("a");
            Assert.Equal(5, f.Mode);
            Assert.Equal("B", ((string[])GameFixture.Read(Table, "name"))[0]);
            Assert.Equal(54321.0, ((double[])GameFixture.Read(Table, "score"))[0]);
            // The score must reach the save file on disk, not only the table in memory.
            Assert.Contains("54321", File.ReadAllText(GameFixture.SaveFile));

            // Behind the trial check, name entry goes back to the menu.
            f.Run(() => { Guide.SetPurchased(false); f.Controller.ChangeMode(6); });
            f.Frames(1);
            Assert.Equal(2, f.Mode);
        }

        void ReachGoal()
        {
            f.NewGame();
            // 1000 equals level 1's goal score, so one frame is enough to complete the level.
            f.Run(() => f.SetField("oxygenScore", 1000.0));
            f.Frames(1);
        }

        [Fact]
        public void Job15_LevelCompleteLeadsToTheNextLevelOrThePurchaseScreen()
        {
            ReachGoal();
            Assert.Equal(12, f.Mode);

            f.Run(() => Guide.SetPurchased(true));
            ReachGoal();
            Assert.Equal(9, f.Mode);
            // Forty-five frames pass before A is pressed, then one more frame after it. The next
            // level starts with goal 2000 and the oxygen carried over.
            f.Frames(45);
            f.Press("a", after: 1);
            Assert.Equal(0, f.Mode);
            Assert.Equal(2, f.Field<int>("level"));
            Assert.Equal(2000f, f.Field<float>("goalScore"));
            Assert.True(f.Field<double>("totalOxygen") >= 1000);
        }

        /// <summary>
        /// Presses a button for one update and tells whether the game asked to exit; the request
        /// is taken back before the frame ends, so the shared game goes on.
        /// </summary>
        bool ExitsOn(string button)
        {
            // Thirty frames first, so no earlier press is still held.
            f.Frames(30);
            return f.Get(() =>
            {
                System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                f.Pad.Set(button, 1);
                // Calls the game's update once, directly, so the button is down for exactly that
                // one update.
                typeof(Game).GetMethod("DoUpdate", flags).Invoke(f.Game, new object[] { new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)) });
                f.Pad.Set(button, 0);
                bool asked = (bool)typeof(Game).GetField("_shouldExit", flags).GetValue(f.Game);
                typeof(Game).GetField("_shouldExit", flags).SetValue(f.Game, false);
                // Clears the draw suppression set with the exit request, so the next frame still
                // draws.
                typeof(Game).GetField("_suppressDraw", flags).SetValue(f.Game, false);
                return asked;
            });
        }

        [Fact]
        public void Job16_QuitInTrialOffersThePurchaseWhichFailsWithNobodySignedIn()
        {
            f.ToMenu();
            // Recorded so the test can show that neither purchase path leaves an order on the
            // flock.
            byte flock = f.Get(() => Nymphs[0].FlockMode);
            // Up from 0 wraps to item 5 (see Job02), and A there leads to mode 11.
            f.Press("dpup");
            f.Press("a");
            Assert.Equal(11, f.Mode);

            StringWriter output = new StringWriter();
            System.IO.TextWriter console = Console.Out;
            Console.SetOut(output);
            // Console output is captured during the press and always restored, even if the press
            // throws.
            try { f.Press("a", after: 1); } finally { Console.SetOut(console); }
            Assert.Contains("Not logged in!", output.ToString());
            Assert.Equal(2, f.Mode);
            Assert.Equal(flock, f.Get(() => Nymphs[0].FlockMode));

            f.Run(() => f.Controller.ChangeMode(11));
            // From mode 11, B asks the game to exit.
            Assert.True(ExitsOn("b"));

            f.Run(() => f.Controller.ChangeMode(12));
            f.Frames(30);
            f.Press("b", after: 1);
            Assert.Equal(2, f.Mode);
            Assert.Equal(flock, f.Get(() => Nymphs[0].FlockMode));

            f.Run(() => Guide.SetPurchased(true));
            f.ToMenu();
            f.Press("dpup");
            // Once purchased, the same item asks to exit directly with A.
            Assert.True(ExitsOn("a"));
        }

        [Fact]
        public void Job17_ThemeOnMenusMusicInPlayAndEffectCues()
        {
            f.ToMenu();
            Assert.True(f.Get(() => Cue("themeCue").IsPlaying));
            f.NewGame();
            Assert.False(f.Get(() => Cue("themeCue").IsPlaying));
            Assert.True(f.Get(() => Cue("musicCue").IsPlaying));

            // A track that ends is followed by the next.
            Cue track = f.Get(() => Cue("musicCue"));
            // Stops the current track at once. Within three frames a different Cue object must be
            // playing.
            f.Run(() => track.Stop(AudioStopOptions.Immediate));
            f.Frames(3);
            Assert.NotSame(track, f.Get(() => Cue("musicCue")));
            Assert.True(f.Get(() => Cue("musicCue").IsPlaying));

            foreach (string effect in new[] { "laser", "splatter", "whisp", "thunder", "peck" })
                f.Run(() => Sound.Play(effect));
            f.Run(() => Sound.MusicVolume = 2);
            // A volume of 2 is clamped to 1.
            Assert.Equal(1f, f.Get(() => Sound.MusicVolume));
        }

        [Fact]
        public void Job18_TriggerSequencesFillTheChargeAndGiveInfiniteShots()
        {
            f.NewGame();
            f.Run(() => f.SetField("modeCharge", 10f));
            // Seven left triggers then one right, 20 frames apart, fill the charge from 10 to 100
            // and mark the game as cheated.
            foreach (char trigger in "11111112")
                f.Press(trigger == '1' ? "lefttrigger" : "righttrigger", after: 20);
            Assert.Equal(100f, f.Field<float>("modeCharge"), 0);
            Assert.True(LevelBorders.cheated);

            foreach (char trigger in "12121112")
                f.Press(trigger == '1' ? "lefttrigger" : "righttrigger", after: 20);
            Assert.True(LevelBorders.InfiniteBullets);
            // The trigger log is a shared static, so it is cleared for later tests.
            f.Run(() => LevelBorders.ClearTriggerSequence());
        }

        [Fact]
        public void TreeIsDrawnInBarkFromTheRootAndFollowsTheCamera()
        {
            f.NewGame();
            Vector2 Trunk()
            {
                return f.Get(() =>
                {
                    Tree.List.BinaryTree tree = f.Field<Tree.List.BinaryTree>("tree");
                    // Midpoint between the root and its left child, scaled by yAmplitudeAdjust. Y
                    // is negated below to turn the world's upward Y into the screen's downward Y.
                    Vector2 middle = (tree.root.obj.getLocation() + tree.root.lLink.obj.getLocation()) / 2 * f.Field<float>("yAmplitudeAdjust");
                    middle.Y *= -1;
                    return Screen(middle);
                });
            }
            Color bark = new Color(78, 50, 27);
            Vector2 before = Trunk();
            Assert.Equal(bark, At(Render(), before));

            // Moving the player moves the camera. The trunk's screen point must shift by more than
            // 3 pixels and still be bark.
            f.Press("lefty", 1, hold: 30, after: 10);
            Vector2 after = Trunk();
            Assert.True(Vector2.Distance(before, after) > 3);
            Assert.Equal(bark, At(Render(), after));
        }

        [Fact]
        public void ParticlesAreCappedAndGoneAfterTheirDuration()
        {
            f.Run(() =>
            {
                Particle3DSample.ParticleSystem splatter = Tree.ArborVitae.particle_Trail;
                // A one-second update first retires whatever particles earlier tests left.
                splatter.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1)));
                for (int i = 0; i < 1700; i++)
                    splatter.AddParticle(Vector3.Zero, Vector3.Zero);
                // Of 1700 particles added, only 1600 are kept.
                Assert.Equal(1600, (int)GameFixture.Read(splatter, "count"));
                splatter.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.4)));
                // At 0.4 s all are alive. After a further 0.2 s, 0.6 s in all, none are left.
                Assert.Equal(1600, (int)GameFixture.Read(splatter, "count"));
                splatter.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.2)));
                Assert.Equal(0, (int)GameFixture.Read(splatter, "count"));
            });
        }

        [Fact]
        public void ParticleIsDrawnWhereItsWorldPositionIsOnScreen()
        {
            f.NewGame();
            Color[] without = Render();
            // A spot that is not already white, where the additive splash would not show.
            Vector2 offset = Array.Find(new[] { new Vector2(150, -100), new Vector2(-150, -100), new Vector2(150, 100), new Vector2(-300, 150) },
                o => At(without, f.Get(() => Screen(LevelBorders.playerLocation + o / LevelBorders.screenScale))) != Color.White);
            Vector2 world = f.Get(() => LevelBorders.playerLocation + offset / LevelBorders.screenScale);
            Vector2 screen = f.Get(() => Screen(world));
            // Particle positions are the world position divided by 15000 * resolutionScale, with Y
            // negated, so the particle lands where Screen(world) says.
            f.Run(() => Tree.ArborVitae.waterParticles.AddParticle(new Vector3(world.X / (15000 * LevelBorders.resolutionScale.X), -world.Y / (15000 * LevelBorders.resolutionScale.Y), 0), Vector3.Zero));
            Color[] with = Render();
            Assert.NotEqual(At(without, screen), At(with, screen));
            // A pixel 120 to the right is unchanged, showing the splash is drawn locally.
            Assert.Equal(At(without, screen + new Vector2(120, 0)), At(with, screen + new Vector2(120, 0)));
        }
    }
}
