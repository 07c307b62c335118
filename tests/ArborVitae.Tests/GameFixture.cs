using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Tree;
using Tree.Managers;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ArborVitae.Tests
{
    /// <summary>
    /// The one game of the test process, with the pad stand-in attached. The game lives on a
    /// thread of its own (SDL and OpenGL stay on the thread that made them); tests hand it work
    /// through Run and step it with Game.RunOneFrame.
    /// </summary>
    public sealed class GameFixture : IDisposable
    {
        readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        readonly Thread thread;
        public Tree.ArborVitae Game;
        public VirtualPad.VirtualPad Pad;
        public byte StartMode;
        public static readonly string DataHome = Path.Combine(Path.GetTempPath(), "arbor-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string SaveFile = Path.Combine(DataHome, "Arbor Vitae", "highscores.sav");

        /// <summary>Saves of the whole test run go under a temporary data folder, never the user's.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void UseTemporarySaves()
        {
            System.Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataHome);
        }

        public GameFixture()
        {
            thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.Start();
            Run(() =>
            {
                Game = new Tree.ArborVitae();
                Pad = new VirtualPad.VirtualPad(Game);
                Game.Components.Add(Pad);
                Game.RunOneFrame();
                StartMode = Controller.CurrentMode;
            });
        }

        public void Run(Action action)
        {
            Exception error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() => { try { action(); } catch (Exception e) { error = e; } done.Set(); });
            done.Wait();
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public T Get<T>(Func<T> read)
        {
            T value = default(T);
            Run(() => value = read());
            return value;
        }

        public void Frames(int count)
        {
            Run(() => { for (int i = 0; i < count; i++) Game.RunOneFrame(); });
        }

        /// <summary>Steps until the condition holds or the frames run out; gives the condition.</summary>
        public bool WaitFor(Func<bool> condition, int maxFrames)
        {
            return Get(() =>
            {
                for (int i = 0; i < maxFrames && !condition(); i++) Game.RunOneFrame();
                return condition();
            });
        }

        /// <summary>Holds a button or axis for a few frames, lets go, then waits out the game's input locks.</summary>
        public void Press(string name, float value = 1, int hold = 2, int after = 30)
        {
            Run(() =>
            {
                Pad.Set(name, value);
                for (int i = 0; i < hold; i++) Game.RunOneFrame();
                Pad.Set(name, 0);
                for (int i = 0; i < after; i++) Game.RunOneFrame();
            });
        }

        /// <summary>A field of the object's class or of one it derives from, private ones included.</summary>
        static FieldInfo FieldOf(object target, string name)
        {
            for (Type type = target.GetType(); ; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return field;
            }
        }

        public static object Read(object target, string name) { return FieldOf(target, name).GetValue(target); }
        public static void Write(object target, string name, object value) { FieldOf(target, name).SetValue(target, value); }

        public T Field<T>(string name) { return (T)Read(Game, name); }
        public void SetField(string name, object value) { Write(Game, name, value); }

        internal GameModeController Controller { get { return Field<GameModeController>("gameModeController"); } }
        internal Menu MainMenu { get { return Field<Menu>("mainMenu"); } }
        public byte Mode { get { return Get(() => Controller.CurrentMode); } }

        /// <summary>Brings the game to the main menu with NEW GAME selected, as a fresh menu shows it.</summary>
        public void ToMenu()
        {
            if (Get(() => Controller.TitleScreen))
                Press("a");
            Run(() =>
            {
                Controller.ChangeMode(2);
                Write(MainMenu, "optionsMenuEngaged", false);
                MainMenu.SetMenuOption(0);
                MainMenu.ReturnOption = false;
            });
            Frames(30);
        }

        /// <summary>Starts level 1 from the menu's NEW GAME.</summary>
        public void NewGame()
        {
            ToMenu();
            Press("a");
        }

        public void Dispose()
        {
            Run(() => Game.Dispose());
            work.CompleteAdding();
            thread.Join();
            try { Directory.Delete(DataHome, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
