/*
 * The state machine, cheat log, world limits, high-score save, on-screen keyboard, leaf life cycle
 * and tree growth are exercised here by calling them directly. Each test builds its own objects,
 * except for the statics and the save file, which it resets before it ends. Nothing here reads or
 * waits on the fixture's frames.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using StateSwitching.StateGraphs;
using Tree.List;
using Tree.List.Environment;
using Tree.List.Tree;
using Tree.Managers;
using Xunit;

namespace ArborVitae.Tests
{
    /// <summary>
    /// The rules the jobs rest on, tested without the running game. They share the game's
    /// statics, so they run in its collection, one at a time.
    /// </summary>
    [Collection("game")]
    public class RulesTests
    {
        /// <summary>
        /// Concrete nodes with no behaviour of their own, used only for their identity.
        /// </summary>
        class Node : FSMNode { }

        [Fact]
        public void StateMachineMovesOnlyAlongLinksAndStepsBack()
        {
            FSMStructure<int> machine = new FSMStructure<int>();
            Node wander = new Node(), fetch = new Node(), deliver = new Node();
            machine.AddState(wander, "Wander");
            machine.AddState(fetch, "Fetch Water");
            machine.AddState(deliver, "Deliver Water");
            // The first state added becomes current.
            Assert.Same(wander, machine.CurrentState);

            machine.AddTransition("Wander", "Fetch Water");
            machine.AddTransition("Fetch Water", "Deliver Water");
            // Wander has no direct link to Deliver and no link to itself, so both transitions are
            // refused.
            Assert.False(machine.TransitionTo("Deliver Water"));
            Assert.False(machine.TransitionTo("Wander"));
            Assert.True(machine.TransitionTo("Fetch Water"));
            Assert.True(machine.TransitionTo("Deliver Water"));
            // Steps back along the last transition, from Deliver to Fetch.
            machine.TransitionDecrement();
            Assert.Same(fetch, machine.CurrentState);

            // With the stack, history goes back several steps but keeps only MaxStackSize.
            machine.UseStack = true;
            machine.MaxStackSize = 2;
            machine.LinkAllTransitions();
            // From Fetch, four moves push Fetch, Wander, Deliver and Fetch. With a limit of 2,
            // only Deliver and Fetch are kept, so two steps back reach Fetch and then Deliver, and
            // a third does nothing.
            machine.TransitionTo("Wander");
            machine.TransitionTo("Deliver Water");
            machine.TransitionTo("Fetch Water");
            machine.TransitionTo("Wander");
            machine.TransitionDecrement();
            Assert.Same(fetch, machine.CurrentState);
            machine.TransitionDecrement();
            Assert.Same(deliver, machine.CurrentState);
            machine.TransitionDecrement();
            Assert.Same(deliver, machine.CurrentState);

            // A random pick among given names takes one of them; a state with no links stays.
            machine.TransitionRandom(new[] { "Fetch Water" });
            Assert.Same(fetch, machine.CurrentState);
            FSMStructure<int> single = new FSMStructure<int>();
            Node lone = new Node();
            single.AddState(lone, "Lone");
            // With one state and no links, both moves leave it current.
            single.TransitionIncrement();
            single.TransitionToLast();
            Assert.Same(lone, single.CurrentState);
        }

        [Fact]
        public void CheatLogMatchesOnlyTheNewestEightPresses()
        {
            LevelBorders.ClearTriggerSequence();
            // An empty log reads as "NULL".
            Assert.Equal("NULL", LevelBorders.ReadTriggerSequence(8));
            foreach (char c in "2212121112") LevelBorders.AddToTriggerSequence(c);
            // Of ten presses only the newest eight count, and they set both flags.
            Assert.Equal("12121112", LevelBorders.ReadTriggerSequence(8));
            Assert.True(LevelBorders.InfiniteBullets);
            Assert.True(LevelBorders.cheated);
            // Eight newer presses push the sequence out. InfiniteBullets drops, but cheated stays
            // set until the log is cleared.
            foreach (char c in "21212221") LevelBorders.AddToTriggerSequence(c);
            Assert.False(LevelBorders.InfiniteBullets);
            Assert.True(LevelBorders.cheated);
            for (int i = 0; i < 40; i++) LevelBorders.AddToTriggerSequence('3');
            Assert.Equal("33333333", LevelBorders.ReadTriggerSequence(8));
            LevelBorders.ClearTriggerSequence();
            Assert.False(LevelBorders.cheated);

            LevelBorders.Reset();
            // The expected limits come out as minY -6000, minX -5000 and maxX 7000. Reset runs
            // before and after so other tests see the defaults.
            LevelBorders.SetWorldChanges(-6000, -4000, 7000);
            Assert.Equal(new[] { -6000, -5000, 7000 }, new[] { LevelBorders.worldMinY, LevelBorders.worldMinX, LevelBorders.worldMaxX });
            LevelBorders.Reset();
        }

        static HighScoreTable NewTable(Menu menu)
        {
            // OptionsLoaded gets an empty callback before LoadHighScores is called.
            HighScoreTable table = new HighScoreTable(menu);
            table.OptionsLoaded = new DelegateNode(() => { });
            table.LoadHighScores();
            return table;
        }

        [Fact]
        public void HighScoresStartFromTheDefaultsThenRoundTripWithTheOptions()
        {
            // With no save file, the default table loads: 10000 at the top, 333 last, and 80 for
            // the first option.
            if (File.Exists(GameFixture.SaveFile)) File.Delete(GameFixture.SaveFile);
            Menu menu = new Menu();
            HighScoreTable table = NewTable(menu);
            double[] score = (double[])GameFixture.Read(table, "score");
            Assert.Equal(10000, score[0]);
            Assert.Equal(333, score[9]);
            Assert.Equal(80, menu.OptionsMenu.GetMenuValue(0));

            // A tie stays below the entry it equals; the last entry drops off.
            Assert.True(table.SubmitScore(9000.7, "TIE"));
            Assert.Equal(new double[] { 10000, 9500, 9000, 9000, 8500, 8000, 7500, 7000, 6500, 6000 }, score);
            Assert.Equal("TIE", ((string[])GameFixture.Read(table, "name"))[3]);
            Assert.False(table.SubmitScore(10, "LOW"));
            LevelBorders.cheated = true;
            // A cheated game qualifies for nothing. Once that is cleared, 6001 beats the last
            // entry of 6000.
            Assert.False(table.CheckScore(50000));
            LevelBorders.cheated = false;
            Assert.True(table.CheckScore(6001));

            menu.OptionsMenu.SetMenuValue(0, 35);
            menu.OptionsMenu.SetMenuValue(1, 60);
            menu.OptionsMenu.SetMenuValue(2, 100);
            table.SaveOptions();

            Menu next = new Menu();
            // The loaded table must hold the submitted scores and the three saved options.
            HighScoreTable loaded = NewTable(next);
            Assert.Equal(score, (double[])GameFixture.Read(loaded, "score"));
            Assert.Equal("TIE", ((string[])GameFixture.Read(loaded, "name"))[3]);
            Assert.Equal(new[] { 35, 60, 100 }, new[] { next.OptionsMenu.GetMenuValue(0), next.OptionsMenu.GetMenuValue(1), next.OptionsMenu.GetMenuValue(2) });

            // Saving before any load picks the device first, and a save that does not read gives
            // the defaults.
            File.Delete(GameFixture.SaveFile);
            HighScoreTable first = new HighScoreTable(new Menu());
            // Saving with no prior load must still create the file.
            first.SaveOptions();
            Assert.True(File.Exists(GameFixture.SaveFile));
            // A truncated document falls back to the defaults when loaded.
            File.WriteAllText(GameFixture.SaveFile, "<SaveGame><highScores>");
            Assert.Equal(10000, ((double[])GameFixture.Read(NewTable(new Menu()), "score"))[0]);
            File.Delete(GameFixture.SaveFile);
        }

        static void Key(byte key)
        {
            // Sets the private static selected key by reflection.
            typeof(TypingManager).GetField("selectedKey", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, key);
        }

        [Fact]
        public void KeyboardCursorStopsAtItsEdgesAndSpecialKeysEdit()
        {
            TypingManager.ClearString();
            Key(0);
            // From key 0, moving left or up stays on 0.
            TypingManager.MoveCursorLeft();
            TypingManager.MoveCursorUp();
            TypingManager.TypeKey();
            Key(9);
            // From key 9, moving right stays on 9, giving "09" after typing.
            TypingManager.MoveCursorRight();
            TypingManager.TypeKey();
            Assert.Equal("09", TypingManager.String);
            Key(45);
            TypingManager.MoveCursorDown();
            // Down from 45 stays there, and typing it removes the last character.
            TypingManager.TypeKey();
            Assert.Equal("0", TypingManager.String);

            Key(40);
            TypingManager.TypeKey();
            Assert.Equal("0 ", TypingManager.String);
            Key(10);
            // Twenty presses of key 10 add only 14 "A"s: the string stops at 16 characters.
            for (int i = 0; i < 20; i++) TypingManager.TypeKey();
            Assert.Equal("0 AAAAAAAAAAAAAA", TypingManager.String);
            Key(49);
            TypingManager.TypeKey();
            // Key 49 marks the value as entered, and any further typing clears that flag.
            Assert.True(TypingManager.ValueIsEntered);
            Key(10);
            TypingManager.TypeKey();
            Assert.False(TypingManager.ValueIsEntered);
            TypingManager.ClearString();
        }

        [Fact]
        public void LeafDriesThroughItsStatesDiesAndRefusesWater()
        {
            LeafNode leaf = new LeafNode(new GameTime());
            GameTime frame = new GameTime(System.TimeSpan.Zero, System.TimeSpan.FromSeconds(1));
            // A full leaf stays healthy. After 10 damage it drops to fair and then dying, and nine
            // more one-second updates make it dead.
            leaf.setWater(1);
            leaf.Update(frame);
            Assert.Equal(states.Healthy, leaf.State);
            leaf.DamageNode(10);
            leaf.Update(frame);
            Assert.Equal(states.Fair, leaf.State);
            leaf.Update(frame);
            Assert.Equal(states.Dying, leaf.State);
            for (int i = 0; i < 9; i++) leaf.Update(frame);
            Assert.Equal(states.Dead, leaf.State);

            leaf.setRadius(1);
            // A dead leaf stays dead when watered, and its radius shrinks from 1 to 0.99 over one
            // second.
            leaf.setWater(5);
            leaf.Update(frame);
            Assert.Equal(states.Dead, leaf.State);
            Assert.Equal(0.99f, leaf.getRadius(), 3);
        }

        [Fact]
        public void TreeGrowsNewLeavesFromSapEnergy()
        {
            List<LeafNode> leaves = new List<LeafNode>();
            BinaryTree tree = new BinaryTree(leaves, new Lines.LineManager());
            int seeded = leaves.Count;
            // Fifty updates of 1 must add leaves, none of them null.
            for (int i = 0; i < 50; i++) tree.Update(1);
            Assert.True(leaves.Count > seeded);
            Assert.All(leaves, leaf => Assert.NotNull(leaf));

            // New growth comes from branches only; a leaf has no children.
            Stack<Tree.List.Node> nodes = new Stack<Tree.List.Node>(new[] { tree.root });
            // Depth-first walk from the root, checking that every leaf node has no children.
            while (nodes.Count > 0)
            {
                Tree.List.Node node = nodes.Pop();
                if (node.obj is LeafNode) Assert.True(node.lLink == null && node.rLink == null);
                if (node.lLink != null) nodes.Push(node.lLink);
                if (node.rLink != null) nodes.Push(node.rLink);
            }
        }
    }
}
