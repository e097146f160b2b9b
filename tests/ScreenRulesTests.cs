/*
 * Checks the screen stack's rules on a fresh ScreenManager built from the harness's game, so the
 * running game's own stack is left alone. The tests call Update and HandleInput on screens
 * directly, so elapsed time, cover and focus flags, and input are all set by hand. Step builds the
 * elapsed time, and Keys and Pad build input snapshots. The tests cover fade timing, removal when
 * an exit ends, menu wrap-around, and which player's presses count.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace JoustingGame.Tests
{
    /// <summary>The screen stack's rules, on a screen manager of their own beside the running game.</summary>
    [Collection("Game")]
    public class ScreenRulesTests
    {
        readonly GameHarness game;

        public ScreenRulesTests(GameHarness game)
        {
            this.game = game;
        }

        /// <summary>
        /// Update reads the elapsed time, which is the second argument, so total time stays zero;
        /// for example, Step(0.1) moves a 0.2 s transition halfway.
        /// </summary>
        static GameTime Step(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        static InputState Keys(params Keys[] keys)
        {
            InputState input = new InputState();
            // Every keyboard slot up to MaxInputs gets the same keys, so they count for whichever
            // player is asked about, and Escape still cancels for PlayerIndex.Four below.
            for (int i = 0; i < InputState.MaxInputs; i++)
                input.CurrentKeyboardStates[i] = new KeyboardState(keys);
            return input;
        }

        static InputState Pad(PlayerIndex player, Buttons button)
        {
            InputState input = new InputState();
            // Only this player's pad slot is set and the others keep their defaults, so only that
            // player is pressing.
            input.CurrentGamePadStates[(int)player] = new GamePadState(
                new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(button), new GamePadDPad());
            return input;
        }

        [Fact]
        public void ScreenFadesOnThenOffWhenCoveredAndIsRemovedWhenItsExitEnds()
        {
            ScreenManager manager = new ScreenManager(game.Game);
            MessageBoxScreen box = new MessageBoxScreen("?");   // 0.2 s each way
            manager.AddScreen(box, null);

            // After 0.1 s of the 0.2 s fade-on the screen is halfway, so its alpha sits mid-range,
            // and a second 0.1 s step finishes the fade.
            box.Update(Step(0.1), false, false);
            Assert.Equal(ScreenState.TransitionOn, box.ScreenState);
            Assert.InRange(box.TransitionAlpha, 126, 128);
            box.Update(Step(0.1), false, false);
            Assert.Equal(ScreenState.Active, box.ScreenState);
            Assert.True(box.IsActive);
            // A zero-length step with otherScreenHasFocus set changes only focus, so IsActive
            // drops while no time passes.
            box.Update(Step(0), true, false);
            Assert.False(box.IsActive);

            // Being covered starts the fade-off, and two 0.1 s steps reach Hidden.
            box.Update(Step(0.1), false, true);
            Assert.Equal(ScreenState.TransitionOff, box.ScreenState);
            box.Update(Step(0.1), false, true);
            Assert.Equal(ScreenState.Hidden, box.ScreenState);

            // Once uncovered, one 0.2 s step brings the screen fully back to Active.
            box.Update(Step(0.2), false, false);
            Assert.Equal(ScreenState.Active, box.ScreenState);

            // ExitScreen only marks the screen as exiting, and the manager drops it once the 0.2 s
            // fade-off has run out.
            box.ExitScreen();
            Assert.True(box.IsExiting);
            Assert.Contains(box, manager.GetScreens());
            box.Update(Step(0.1), false, false);
            Assert.Contains(box, manager.GetScreens());
            box.Update(Step(0.1), false, false);
            Assert.DoesNotContain(box, manager.GetScreens());
        }

        [Fact]
        public void ScreenWithNoOffTimeLeavesAtOnce()
        {
            ScreenManager manager = new ScreenManager(game.Game);
            // Load adds exactly one screen, which Single asserts, and that screen has no off time,
            // so ExitScreen removes it at once.
            LoadingScreen.Load(manager, false, null);
            GameScreen loading = manager.GetScreens().Single();

            loading.ExitScreen();
            Assert.Empty(manager.GetScreens());
        }

        [Fact]
        public void MenuSelectionMovesAndWraps()
        {
            ScreenManager manager = new ScreenManager(game.Game);
            PauseMenuScreen pause = new PauseMenuScreen();   // Resume, Restart Level, Quit Game
            manager.AddScreen(pause, PlayerIndex.One);

            // Up from the first entry wraps to Quit Game, which asks for confirmation.
            pause.HandleInput(Keys(Microsoft.Xna.Framework.Input.Keys.Up));
            pause.HandleInput(Keys(Microsoft.Xna.Framework.Input.Keys.Enter));
            Assert.IsType<MessageBoxScreen>(manager.GetScreens().Last());

            // Down from the last entry wraps to Resume, which closes the menu.
            pause.HandleInput(Keys(Microsoft.Xna.Framework.Input.Keys.Down));
            pause.HandleInput(Keys(Microsoft.Xna.Framework.Input.Keys.Space));
            Assert.True(pause.IsExiting);
        }

        [Fact]
        public void SelectAndCancelComeFromTheControllingPlayerOnlyOrFromAnyWhenThereIsNone()
        {
            PlayerIndex who;
            // With no controlling player, any pad's A selects, and the out value reports who
            // pressed it.
            Assert.True(Pad(PlayerIndex.Two, Buttons.A).IsMenuSelect(null, out who));
            Assert.Equal(PlayerIndex.Two, who);
            // With player One in control, player Two's press is ignored.
            Assert.False(Pad(PlayerIndex.Two, Buttons.A).IsMenuSelect(PlayerIndex.One, out who));
            Assert.True(Pad(PlayerIndex.Three, Buttons.Back).IsMenuCancel(null, out who));
            Assert.Equal(PlayerIndex.Three, who);
            Assert.False(Pad(PlayerIndex.Three, Buttons.B).IsMenuCancel(PlayerIndex.Four, out who));
            Assert.True(Keys(Microsoft.Xna.Framework.Input.Keys.Escape).IsMenuCancel(PlayerIndex.Four, out who));

            ScreenManager manager = new ScreenManager(game.Game);
            MessageBoxScreen box = new MessageBoxScreen("?");
            PlayerIndex? accepted = null;
            // The handler keeps the PlayerIndex from the event args, so the test can see which
            // press was accepted.
            box.Accepted += (sender, e) => accepted = e.PlayerIndex;
            manager.AddScreen(box, PlayerIndex.One);

            box.HandleInput(Pad(PlayerIndex.Two, Buttons.A));
            Assert.Null(accepted);
            // Start accepts as well as A, and accepting also begins the box's exit.
            box.HandleInput(Pad(PlayerIndex.One, Buttons.Start));
            Assert.Equal(PlayerIndex.One, accepted);
            Assert.True(box.IsExiting);
        }
    }
}
