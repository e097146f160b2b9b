/*
 * Drives the whole running game through GameHarness by pressing pad buttons and stepping frames,
 * with reads and writes made through game.Do. The tests go from the splash and title through the
 * menus, the controls options, pausing, and the trial's Level 3 up to its tally and the trial
 * pages. All tests share one game through the "Game" collection, so each one begins by navigating
 * with ToTitle or ToMainMenu. Tests that change shared settings put them back before they end.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace JoustingGame.Tests
{
    /// <summary>The program as it starts: unpaid, so the trial path, driven with a gamepad.</summary>
    [Collection("Game")]
    public class TrialPathTests
    {
        readonly GameHarness game;

        public TrialPathTests(GameHarness game)
        {
            this.game = game;
        }

        [Fact]
        public void SplashThenMusicThenTitleWhoseSelectOpensTheMainMenuForThatPlayer()
        {
            game.ToTitle();
            // The song is stopped and a splash is pushed so the music starting can be seen: after
            // 100 frames the splash is still on top and no music plays.
            game.Do(() => { game.Screens.songPlayer.Stop(); game.Screens.AddScreen(new SplashScreen(), null); });
            game.Frames(100);
            Assert.IsType<SplashScreen>(game.ScreenStack().Last());
            Assert.Equal(SoundState.Stopped, game.Do(() => game.Screens.songPlayer.State));

            game.WaitFor<PressStartScreen>();
            Assert.Equal(SoundState.Playing, game.Do(() => game.Screens.songPlayer.State));

            // Pressing A as player One makes that player the controller of both the new menu and
            // the manager.
            game.Press(GameHarness.A);
            MainMenuScreen menu = game.WaitFor<MainMenuScreen>();
            Assert.Equal(PlayerIndex.One, menu.ControllingPlayer);
            Assert.Equal(PlayerIndex.One, game.Screens.controllingPlayer);
        }

        [Fact]
        public void TrialMainMenuOffersTheTrialAndCancelGoesBackToTheTitle()
        {
            MainMenuScreen menu = game.ToMainMenu();
            game.Frames(5);
            Assert.Equal(new[] { "Start Trial - (Level 3)", "Full Game", "Controls", "Exit" }, game.Entries(menu));

            // B cancels back to the title, and the main menu leaves the stack.
            game.Press(GameHarness.B);
            game.WaitFor<PressStartScreen>();
            Assert.DoesNotContain(game.ScreenStack(), s => s is MainMenuScreen);
        }

        [Fact]
        public void ControlsToggleInvertAndCycleStylesBothWaysIntoTheNextLevel()
        {
            game.ToMainMenu();
            // Two presses of Down from Start Trial reach Controls.
            game.Press(GameHarness.Down);
            game.Press(GameHarness.Down);
            game.Press(GameHarness.A);
            OptionsMenuScreen controls = game.WaitFor<OptionsMenuScreen>();

            // The current setting is read first so the test works whatever earlier tests left
            // behind; the third press of A leaves it flipped so Level 3 can be checked for
            // !invert.
            bool invert = game.Screens.invertControls;
            game.Press(GameHarness.A);
            Assert.Equal(!invert, game.Screens.invertControls);
            // The label shows the new value, for example "off" when invert was true.
            Assert.StartsWith("Invert up/down : " + (invert ? "off" : "on"), game.Entries(controls)[0]);
            game.Press(GameHarness.A);
            Assert.Equal(invert, game.Screens.invertControls);
            game.Press(GameHarness.A);

            game.Press(GameHarness.Down);
            int style = game.Screens.controlStyle;
            string[] names = { "Alderman", "Shooter", "Single Stick (left)", "Single Stick (right)" };
            // controlStyle runs from 1 to 4 and Right wraps 4 to 1, while the label uses
            // names[style - 1]; for example, style 2 goes to 3 and shows "Single Stick (left)".
            game.Press(GameHarness.Right);
            Assert.Equal(style % 4 + 1, game.Screens.controlStyle);
            Assert.Equal("Control Style: " + names[style % 4], game.Entries(controls)[1]);
            game.Press(GameHarness.Left);
            // Two presses of Left from style%4+1 land on (style+2)%4+1 and wrap below 1 to 4; for
            // example, style 1 goes to 2, then 1, then 4.
            game.Press(GameHarness.Left);
            Assert.Equal((style + 2) % 4 + 1, game.Screens.controlStyle);
            Assert.Equal("Control Style: " + names[(style + 2) % 4], game.Entries(controls)[1]);

            game.Press(GameHarness.B);
            game.WaitFor<MainMenuScreen>();
            // Two presses of Up go back to Start Trial, and the level that starts takes its style
            // and inversion from the manager.
            game.Press(GameHarness.Up);
            game.Press(GameHarness.Up);
            game.Press(GameHarness.A);
            game.WaitFor<GameplayScreen>();
            Assert.Equal(game.Screens.controlStyle, game.Screens.level3.controlStyle);
            Assert.Equal(!invert, game.Screens.level3.invertY);
            // The shared settings are restored for the tests that follow.
            game.Do(() => { game.Screens.invertControls = invert; game.Screens.controlStyle = style; });
        }

        [Fact]
        public void ExitAsksFirstAndNayReturnsToTheMenu()
        {
            game.ToMainMenu();
            // Up from the first entry wraps to Exit, which opens a confirmation box above the
            // still-present menu.
            game.Press(GameHarness.Up);
            game.Press(GameHarness.A);
            MessageBoxScreen box = game.WaitFor<MessageBoxScreen>();
            Assert.Contains(game.ScreenStack(), s => s is MainMenuScreen);

            // B answers nay, which removes only the box and leaves the game running.
            game.Press(GameHarness.B);
            game.WaitFor<MainMenuScreen>();
            Assert.DoesNotContain(game.ScreenStack(), s => s is MessageBoxScreen);
            Assert.True(game.Do(() => game.Game.IsActive));
        }

        [Fact]
        public void PauseResumesRestartsAndQuits()
        {
            StartTrial();
            LevelTemplate level = game.Screens.level3;
            game.Frames(60);
            Assert.True(game.Do(() => level.knightPos.Z) > 60);

            game.Press(GameHarness.Start);
            game.WaitFor<PauseMenuScreen>();
            // Pausing freezes the knight, so its Z is unchanged after 30 frames.
            float ridden = game.Do(() => level.knightPos.Z);
            game.Frames(30);
            Assert.Equal(ridden, game.Do(() => level.knightPos.Z), 0);
            game.Press(GameHarness.A);
            game.WaitFor<GameplayScreen>();
            game.Frames(10);
            Assert.True(game.Do(() => level.knightPos.Z) > ridden);

            // Back opens the pause menu and Down picks Restart Level, which puts the knight behind
            // where it was paused.
            game.Pause(GameHarness.Back, GameHarness.Down);
            game.WaitFor<GameplayScreen>();
            Assert.True(game.Do(() => level.knightPos.Z) < ridden);

            // Up wraps to Quit Game, and A confirms it; the test waits up to 600 frames for
            // gameplay to leave, and level state returns to 0.
            game.Pause(GameHarness.Start, GameHarness.Up);
            game.WaitFor<MessageBoxScreen>();
            game.Press(GameHarness.A);
            game.WaitUntil(() => !game.Screens.GetScreens().Any(s => s is GameplayScreen), 600);
            Assert.Equal(0, game.Do(() => level.state));
        }

        [Fact]
        public void FullGameShowsTheTrialPagesThenTheTitleWithLevel3Reset()
        {
            game.ToMainMenu();
            game.Press(GameHarness.Down);
            game.Press(GameHarness.A);
            TrialMode pages = game.WaitFor<TrialMode>();
            // Private fields are read by name: the first page has state 1, and buying is not
            // offered.
            Assert.Equal(1, game.Do(() => GameHarness.Field<int>(pages, "state")));
            Assert.False(game.Do(() => GameHarness.Field<bool>(pages, "buyable")));

            // The score is set to 7 so that the reset to 0 can be seen later.
            game.Do(() => game.Screens.level3.score = 7);
            game.Frames(40);
            game.Press(GameHarness.A);
            Assert.Equal(2, game.Do(() => GameHarness.Field<int>(pages, "state")));
            game.Press(GameHarness.B);

            game.WaitFor<MainMenuScreen>();
            // Leaving the pages rebuilds the stack as background, title and main menu.
            Assert.Equal(new[] { "BackgroundScreen", "PressStartScreen", "MainMenuScreen" },
                         game.ScreenStack().Select(s => s.GetType().Name));
            Assert.Equal(0, game.Screens.level3.score);
        }

        [Fact]
        public void TrialLevel3PlaysThroughItsBossToTheTallyThenTheTrialPages()
        {
            StartTrial();
            Level3 level = game.Screens.level3;
            Boss3 boss = game.Do(() => GameHarness.Field<Boss3>(level, "boss"));
            int lastSector = 0;

            // The callback steers toward the boss's numberTwoPos from sector 5 on and gives no
            // target before that, and it records the sector it reached; play is capped at 40000
            // frames.
            game.PlayToTally(level, () =>
            {
                lastSector = GameHarness.Field<int>(level, "sector");
                return lastSector >= 5 ? boss.numberTwoPos : (Vector3?)null;
            }, 40000);

            Assert.Equal(6, lastSector);
            Assert.Equal(10, boss.state);
            Assert.True(level.score > 0);
            Assert.True(level.health > 0 && level.health < 100);
            // After 320 frames the tally has added health to score, for example health 60 and
            // score 40 give a finalScore of 100.
            game.Frames(320);
            Assert.Equal(level.health + level.score, level.finalScore);

            game.Press(GameHarness.Start);
            TrialMode pages = game.WaitFor<TrialMode>();
            Assert.Equal(1, game.Do(() => GameHarness.Field<int>(pages, "state")));
        }

        /// <summary>
        /// A on Start Trial shows a LoadingScreen, which is then replaced by gameplay above
        /// TrialMode, with onLevel set to 3.
        /// </summary>
        void StartTrial()
        {
            game.ToMainMenu();
            game.Press(GameHarness.A);
            Assert.Contains(game.ScreenStack(), s => s is LoadingScreen);
            game.WaitFor<GameplayScreen>();
            Assert.Equal(new[] { "TrialMode", "GameplayScreen" }, game.ScreenStack().Select(s => s.GetType().Name));
            Assert.Equal(3, game.Screens.onLevel);
        }
    }
}
