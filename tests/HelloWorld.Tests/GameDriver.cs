using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FarseerPhysics.HelloWorld.Models;
using FarseerPhysics.HelloWorld.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FarseerPhysics.HelloWorld.Tests
{
    /// <summary>
    /// The game as Program starts it, with frames of 1/60 s run on demand and keys held by the test.
    /// </summary>
    public class TestGame : Game
    {
        public static readonly TimeSpan Frame = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        public bool ExitRequested;
        private TimeSpan total;

        public TestGame(string levelPath) : base(levelPath)
        {
        }

        /// <summary>
        /// Updates the game for each frame and draws the last one (drawing every frame in software
        /// would make the tests slow).
        /// </summary>
        public void Frames(int count)
        {
            GameTime gameTime = null;
            for (int i = 0; i < count; i++)
            {
                total += Frame;
                gameTime = new GameTime(total, Frame);
                FrameworkDispatcher.Update();
                Update(gameTime);
            }
            BeginDraw();
            Draw(gameTime);
            EndDraw();
        }

        public void Seconds(double seconds)
        {
            Frames((int)(seconds * 60));
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            ExitRequested = true;
            args.Cancel = true;
        }
    }

    /// <summary>
    /// Owns the one game of the test run on a thread of its own, as its window and graphics need.
    /// </summary>
    public static class GameDriver
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private static System.Threading.Thread thread;
        public static readonly StringWriter Output = new StringWriter();
        public static TestGame Game;
        public static Scene FirstScene;
        public static Highscore HighscoreAtStart;

        private static List<Keys> HeldKeys => (List<Keys>)typeof(Keyboard)
            .GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// Starts the game in a folder of its own, with the console's output kept for the tests.
        /// </summary>
        private static void Start()
        {
            var directory = Path.Combine(Path.GetTempPath(), "pirates-tests-" + Environment.ProcessId);
            Directory.CreateDirectory(directory);
            Directory.SetCurrentDirectory(directory);
            File.Delete("highscore.xml");
            Console.SetOut(Output);
            Game = new TestGame(null);
            Game.RunOneFrame();
            FirstScene = HelloWorld.Game.CurrentScene;
            HighscoreAtStart = new Highscore();
        }

        /// <summary>
        /// Runs the action on the game's thread and waits for it.
        /// </summary>
        public static void Run(Action action)
        {
            lock (work)
            {
                if (thread == null)
                {
                    thread = new System.Threading.Thread(() =>
                    {
                        foreach (var next in work.GetConsumingEnumerable())
                            next();
                    });
                    thread.IsBackground = true;
                    thread.Start();
                    action = (Action)Start + action;
                }
            }

            var done = new TaskCompletionSource<bool>();
            work.Add(() =>
            {
                try
                {
                    action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            Assert.True(done.Task.Wait(TimeSpan.FromMinutes(3)), "the game did not answer");
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// A private field of the game's own classes, read as the game holds it.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public static int MenuEntry => Field<int>(HelloWorld.Game.CurrentScene, "activeMenuEntry");

        public static T Scene<T>()
        {
            var scenes = (Dictionary<SceneType, Scene>)typeof(HelloWorld.Game)
                .GetField("scenes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            return scenes.Values.OfType<T>().Single();
        }

        /// <summary>
        /// Shows a scene as the game does, at the next frame.
        /// </summary>
        public static void Show(SceneType scene, int param = 0)
        {
            EventManager.FireEvent(new ShowSceneEvent(scene, param));
            Game.Frames(1);
        }

        /// <summary>
        /// Shows the menu, which keeps its last selection, and moves the selection to the first entry.
        /// </summary>
        public static void ShowMenuOnFirstEntry()
        {
            Show(SceneType.Menu);
            while (MenuEntry != 0)
                Press(Keys.Down);
        }

        /// <summary>
        /// Holds the keys for one frame, then lets them go for one.
        /// </summary>
        public static void Press(params Keys[] keys)
        {
            Hold(keys);
            Game.Frames(1);
            Hold();
            Game.Frames(1);
        }

        public static void Hold(params Keys[] keys)
        {
            HeldKeys.Clear();
            HeldKeys.AddRange(keys);
        }

        /// <summary>
        /// Moves the mouse in the window, and presses or lets go of its left button on the X display.
        /// </summary>
        public static void Mouse(int x, int y, string button = null)
        {
            Microsoft.Xna.Framework.Input.Mouse.SetPosition(x, y);
            if (button != null)
            {
                using (var xdotool = Process.Start("xdotool", button + " 1"))
                    xdotool.WaitForExit();
                System.Threading.Thread.Sleep(50);
            }

            // The game's own loop takes the window's events, which also brings the pointer up to date.
            var platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game);
            platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
        }
    }
}
