using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("JoustingGame.Tests.ExitLast", "JoustingGame.Tests")]

namespace JoustingGame.Tests
{
    /// <summary>
    /// Runs Game1 as Program does, on a thread of its own, and lets a test act on the game's thread
    /// between updates, press the buttons of SDL's virtual gamepad and wait for frames.
    /// </summary>
    public sealed class GameHarness : IDisposable
    {
        readonly ConcurrentQueue<Action> actions = new ConcurrentQueue<Action>();
        readonly ManualResetEventSlim started = new ManualResetEventSlim();
        readonly ManualResetEventSlim ended = new ManualResetEventSlim();
        Exception failure;
        IntPtr joystick;
        long frames;

        internal Game1 Game;
        /// <summary>Run on the game's thread after every update, while set.</summary>
        internal Action EachFrame;
        internal ScreenManager Screens;

        public GameHarness()
        {
            // MonoGame keeps the first game's thread as its UI thread, so every game runs on it.
            GameThread.Add(() =>
            {
                try
                {
                    Game = new Game1();
                    // The game counts frames, not seconds: tests run them as fast as they come.
                    Game.IsFixedTimeStep = false;
                    Game.Components.Add(new Pump(this));
                    Screens = Game.Components.OfType<ScreenManager>().Single();
                    started.Set();
                    Game.Run();
                }
                catch (Exception e)
                {
                    failure = e;
                    started.Set();
                }
                ended.Set();
            });
            started.Wait();
            Do(() =>
            {
                SDL_RaiseWindow(Game.Window.Handle);
                SDL_SetWindowInputFocus(Game.Window.Handle);
                joystick = SDL_JoystickOpen(SDL_JoystickAttachVirtual(1, 6, 15, 1));
                // A released trigger is the bottom of SDL's axis.
                SetAxis(4, -1);
                SetAxis(5, -1);
            });
            WaitUntil(() => Game.IsActive && Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).IsConnected, 600);
            Microsoft.Xna.Framework.GamerServices.Guide.SimulateTrialMode = true;
        }

        /// <summary>Runs the action on the game's thread after the screens' next update.</summary>
        internal T Do<T>(Func<T> action)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                actions.Enqueue(() =>
                {
                    try { result = action(); }
                    catch (Exception e) { error = e; }
                    done.Set();
                });
                while (!done.Wait(100))
                    Assert.True(!ended.IsSet, "the game stopped: " + failure);
            }
            if (error != null)
                throw new Exception("on the game's thread", error);
            return result;
        }

        internal void Do(Action action)
        {
            Do(() => { action(); return 0; });
        }

        internal void Frames(int count)
        {
            long end = Interlocked.Read(ref frames) + count;
            while (Interlocked.Read(ref frames) < end)
            {
                Assert.True(!ended.IsSet, "the game stopped: " + failure);
                Thread.Sleep(5);
            }
        }

        /// <summary>Waits up to the given number of frames for the condition, read on the game's thread.</summary>
        internal void WaitUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (Do(condition))
                    return;
                Frames(1);
            }
            Assert.Fail("condition not met within " + maxFrames + " frames; screens: " +
                        string.Join(", ", ScreenStack().Select(s => s.GetType().Name + " " + s.ScreenState)));
        }

        internal const int A = 0, B = 1, X = 2, Back = 4, Start = 6, Up = 11, Down = 12, Left = 13, Right = 14;

        /// <summary>The title screens, as cancelling the main menu rebuilds them after the splash.</summary>
        internal void ToTitle()
        {
            WaitUntil(() => !Screens.GetScreens().Any(s => s is SplashScreen), 3000);
            Do(() => LoadingScreen.Load(Screens, false, null, new BackgroundScreen(), new PressStartScreen()));
            WaitUntil(() => Screens.GetScreens().Last() is PressStartScreen p && p.ScreenState == ScreenState.Active, 600);
        }

        internal MainMenuScreen ToMainMenu()
        {
            ToTitle();
            Press(A);
            return WaitFor<MainMenuScreen>();
        }

        /// <summary>Waits until a screen of the type is on top and active.</summary>
        internal T WaitFor<T>() where T : GameScreen
        {
            WaitUntil(() => Screens.GetScreens().Last() is T t && t.ScreenState == ScreenState.Active, 1200);
            return Top<T>();
        }

        internal static T Field<T>(object owner, string name)
        {
            return (T)FieldInfo(owner, name).GetValue(owner);
        }

        internal static void SetField(object owner, string name, object value)
        {
            FieldInfo(owner, name).SetValue(owner, value);
        }

        static System.Reflection.FieldInfo FieldInfo(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
                if (field != null)
                    return field;
            }
            throw new ArgumentException(name);
        }

        internal string[] Entries(GameScreen menu)
        {
            return Do(() => Field<System.Collections.Generic.List<MenuEntry>>(menu, "menuEntries").Select(e => e.Text).ToArray());
        }

        internal GameScreen[] ScreenStack()
        {
            return Do(() => Screens.GetScreens());
        }

        internal T Top<T>() where T : GameScreen
        {
            return ScreenStack().OfType<T>().LastOrDefault();
        }

        /// <summary>Buttons: 0 A, 1 B, 2 X, 3 Y, 4 Back, 6 Start, 11-14 D-pad up, down, left, right.</summary>
        internal void Press(int button)
        {
            Do(() => SDL_JoystickSetVirtualButton(joystick, button, 1));
            Frames(3);
            Do(() => SDL_JoystickSetVirtualButton(joystick, button, 0));
            Frames(3);
        }

        /// <summary>Opens the pause menu with the given button and picks the entry one step up or down from Resume.</summary>
        internal void Pause(int open, int move)
        {
            Press(open);
            WaitFor<PauseMenuScreen>();
            Press(move);
            Press(A);
        }

        /// <summary>On the game's thread.</summary>
        internal void SetButton(int button, bool down)
        {
            SDL_JoystickSetVirtualButton(joystick, button, (byte)(down ? 1 : 0));
        }

        /// <summary>On the game's thread. Axes: 0/1 left stick X/Y, 2/3 right stick X/Y, 4/5 triggers; -1 to 1.</summary>
        internal void SetAxis(int axis, float value)
        {
            SDL_JoystickSetVirtualAxis(joystick, axis, (short)MathHelper.Clamp(value * 32767, -32768, 32767));
        }

        /// <summary>
        /// Plays a level as a player would: steers the knight under the target that target() names
        /// (when it names one), aims the lance at it with the right stick as control style 1 reads
        /// it, holds A so the lance fires again each time it is back, and stops at the tally.
        /// </summary>
        internal void PlayToTally(LevelTemplate level, Func<Vector3?> target, int maxFrames, Func<float?> lane = null)
        {
            long frame = 0;
            Vector2 raw = Vector2.Zero;
            EachFrame = () =>
            {
                // One frame in sixty is drawn: the ride is long and its drawing is the same.
                if (++frame % 60 != 0)
                    Game.SuppressDraw();
                Vector3? aim = target();
                Vector2 want = Vector2.Zero;
                float steer = 0;
                if (aim.HasValue)
                {
                    Vector3 d = aim.Value - level.handPos;
                    float pitch = (float)Math.Atan2(d.Y, Math.Sqrt(d.X * d.X + d.Z * d.Z));
                    want = new Vector2(level.knightBearing - (float)Math.Atan2(d.X, d.Z),
                                       level.invertY ? -pitch : pitch);
                    // A stick to the right moves the knight toward -X.
                    steer = (level.handPos.X - aim.Value.X) / 8f;
                }
                // Where a lane is given the knight keeps to it, aiming from there.
                float? keep = lane?.Invoke();
                if (keep.HasValue)
                    steer = (level.knightPos.X - keep.Value) / 8f;
                // The pad's dead zone bends what is sent: nudge the sent value until the pad reads
                // what is wanted.
                Vector2 have = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One).ThumbSticks.Right;
                raw = Vector2.Clamp(raw + (Vector2.Clamp(want, -Vector2.One, Vector2.One) - have) * 0.5f, -Vector2.One, Vector2.One);
                if (want == Vector2.Zero)
                    raw = Vector2.Zero;
                SetAxis(0, MathHelper.Clamp(steer, -1, 1));
                SetAxis(2, raw.X);
                SetAxis(3, -raw.Y);
                SetButton(A, true);
            };
            try
            {
                WaitUntil(() => level.state == 4, maxFrames);
            }
            catch
            {
                Console.WriteLine("PLAY sector " + Field<int>(level, "sector") + " state " + level.state + " health " + level.health +
                                  " score " + level.score + " knight " + level.knightPos + " aim " + target());
                throw;
            }
            finally
            {
                EachFrame = null;
                Do(() => { SetAxis(0, 0); SetAxis(2, 0); SetAxis(3, 0); SetButton(A, false); });
            }
        }

        /// <summary>Whether the game's loop ends within the given number of frames at 60 fps.</summary>
        internal bool Exited(int frames)
        {
            return ended.Wait(frames * 17);
        }

        public void Dispose()
        {
            if (!ended.IsSet)
            {
                actions.Enqueue(() => Game.Exit());
                ended.Wait(10000);
            }
        }

        static readonly BlockingCollection<Action> GameThread = StartGameThread();

        static BlockingCollection<Action> StartGameThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                foreach (Action run in work.GetConsumingEnumerable())
                    run();
            });
            thread.IsBackground = true;
            thread.Start();
            return work;
        }

        class Pump : GameComponent
        {
            readonly GameHarness harness;

            public Pump(GameHarness harness) : base(harness.Game)
            {
                this.harness = harness;
            }

            public override void Update(GameTime gameTime)
            {
                Action action;
                while (harness.actions.TryDequeue(out action))
                    action();
                harness.EachFrame?.Invoke();
                Interlocked.Increment(ref harness.frames);
            }
        }

        const string Sdl = "libSDL2-2.0.so.0";
        [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
        [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int deviceIndex);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport(Sdl)] static extern void SDL_RaiseWindow(IntPtr window);
        [DllImport(Sdl)] static extern int SDL_SetWindowInputFocus(IntPtr window);
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameHarness>
    {
    }

    /// <summary>
    /// The game that a test ends runs after the others: MonoGame keeps the first game's gamepad
    /// as player one.
    /// </summary>
    public class ExitLast : ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(
            System.Collections.Generic.IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName.Contains("Exit"));
        }
    }

    /// <summary>A game of its own, for the test that ends it.</summary>
    [CollectionDefinition("Exit")]
    public class ExitCollection : ICollectionFixture<GameHarness>
    {
    }
}
