/*
 * Drives the whole game through a shared harness to check the bought campaign: from the main menu
 * to the lobby, the lobby menu, starting and loading levels, the lobby marker's move, the finish
 * and the final verdict. Each test reaches the lobby through ToLobby. Dispose turns trial mode
 * back on, returns to the title and clears every level's state and final score, so the next test
 * in the "Game" collection starts clean. LevelPlayTests builds one of these to reuse ToLobby,
 * Levels and this cleanup.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace JoustingGame.Tests
{
    /// <summary>Behind the purchase check: each test sets the stand-in to bought by its own call.</summary>
    [Collection("Game")]
    public class CampaignTests : IDisposable
    {
        readonly GameHarness game;
        readonly ScreenManager screens;

        public CampaignTests(GameHarness game)
        {
            this.game = game;
            screens = game.Screens;
            // Trial mode stays off for the life of this object; Dispose turns it back on.
            Guide.SimulateTrialMode = false;
        }

        public void Dispose()
        {
            Guide.SimulateTrialMode = true;
            // Back at the title first, then the levels are cleared.
            game.ToTitle();
            game.Do(() =>
            {
                // The flags are read in the same order as Levels, so index i pairs isLoaded(i+1)
                // with level(i+1).
                bool[] loaded = { screens.isLoaded1, screens.isLoaded2, screens.isLoaded3, screens.isLoaded4,
                                  screens.isLoaded5, screens.isLoaded6, screens.isLoaded7 };
                LevelTemplate[] levels = Levels();
                for (int i = 0; i < 7; i++)
                {
                    // As the game does, only a loaded level is reset.
                    if (loaded[i])
                        levels[i].reset();
                    // State and final score are cleared for every level, loaded or not, so tallies
                    // set by one test do not carry into the next.
                    levels[i].state = 0;
                    levels[i].finalScore = 0;
                }
            });
        }

        /// <summary>
        /// Fixed order from level1 to level7, so Levels()[n - 1] is level n.
        /// </summary>
        internal LevelTemplate[] Levels()
        {
            return new LevelTemplate[] { screens.level1, screens.level2, screens.level3, screens.level4,
                                         screens.level5, screens.level6, screens.level7 };
        }

        internal GameLobby ToLobby()
        {
            MainMenuScreen menu = game.ToMainMenu();
            game.Frames(2);
            // Three entries with Start Campaign first show that the menu is the bought one.
            Assert.Equal(new[] { "Start Campaign", "Controls", "Exit" }, game.Entries(menu));
            // A score of 9 on level 3 is a marker: starting the campaign must clear it, which the
            // check below proves.
            game.Do(() => screens.level3.score = 9);
            game.Press(GameHarness.A);
            // Checked right after the press, while the loading screen still stands between the
            // menu and the lobby.
            Assert.Contains(game.ScreenStack(), s => s is LoadingScreen);
            GameLobby lobby = game.WaitFor<GameLobby>();
            Assert.Equal(0, screens.level3.score);
            return lobby;
        }

        int LobbyLevel(GameLobby lobby)
        {
            // Reads the lobby's own level field, the marker the lobby is at.
            return game.Do(() => GameHarness.Field<int>(lobby, "level"));
        }

        [Fact]
        public void BoughtMenuLeadsToTheLobbyWithItsControlsAndQuit()
        {
            GameLobby lobby = ToLobby();
            Assert.Equal(new[] { "Start Next Level", "Controls", "Quit" }, game.Entries(lobby));
            // After 60 frames the marker is at level 1 and its move counter has reached 60, where
            // it stays.
            game.Frames(60);
            Assert.Equal(1, LobbyLevel(lobby));
            Assert.Equal(60, game.Do(() => GameHarness.Field<int>(lobby, "moveCounter")));

            // Down from Start Next Level lands on Controls, and B comes back from it to the lobby.
            game.Press(GameHarness.Down);
            game.Press(GameHarness.A);
            OptionsMenuScreen controls = game.WaitFor<OptionsMenuScreen>();
            Assert.True(controls.showMap);
            game.Press(GameHarness.B);
            game.WaitFor<GameLobby>();

            // The selection is still on Controls, so one more Down reaches Quit, whose box A
            // confirms.
            game.Press(GameHarness.Down);
            game.Press(GameHarness.A);
            game.WaitFor<MessageBoxScreen>();
            game.Press(GameHarness.A);
            game.WaitFor<MainMenuScreen>();
            // Quitting leaves only the title screens and the main menu; the lobby is gone.
            Assert.Equal(new[] { "BackgroundScreen", "PressStartScreen", "MainMenuScreen" },
                         game.ScreenStack().Select(s => s.GetType().Name));
        }

        [Fact]
        public void LobbyStartsTheNextLevelLoadsTheOneAfterAndMovesOnAtItsTally()
        {
            GameLobby lobby = ToLobby();

            // A level whose content is not loaded does not start; Level 1's start loads Level 2.
            game.Do(() => screens.isLoaded1 = false);
            game.Press(GameHarness.A);
            Assert.IsType<GameLobby>(game.ScreenStack().Last());
            game.Do(() => screens.isLoaded1 = true);
            game.Press(GameHarness.A);
            game.WaitFor<GameplayScreen>();
            Assert.Equal(1, screens.onLevel);
            game.WaitUntil(() => screens.isLoaded2, 6000);

            // At the tally, Start leaves the level and the lobby moves on to the next marker.
            game.Do(() => { screens.level1.state = 4; screens.level1.finalScore = 150; });
            game.Press(GameHarness.Start);
            game.WaitFor<GameLobby>();
            Assert.Equal(2, LobbyLevel(lobby));
            int moved = game.Do(() => GameHarness.Field<int>(lobby, "moveCounter"));
            // Right after the return the marker is still moving, so the counter lies between 1 and
            // 59; 70 frames later it has settled at 60.
            Assert.InRange(moved, 1, 59);
            game.Frames(70);
            Assert.Equal(60, game.Do(() => GameHarness.Field<int>(lobby, "moveCounter")));

            game.Press(GameHarness.A);
            game.WaitFor<GameplayScreen>();
            Assert.Equal(2, screens.onLevel);
            Assert.True(screens.level2.state < 2);
        }

        [Fact]
        public void FinishingLevel7EndsTheCampaignWithItsScoresAndTheScroll()
        {
            GameLobby lobby = ToLobby();
            game.Do(() =>
            {
                // With all seven at state 4, the lobby counts past level 7 to 8 and offers Finish
                // Campaign; the scores total 1400.
                foreach (LevelTemplate level in Levels())
                {
                    level.state = 4;
                    level.finalScore = 200;
                }
            });
            game.Frames(2);
            Assert.Equal(8, LobbyLevel(lobby));
            Assert.Equal("Finish Campaign", game.Entries(lobby)[0]);

            game.Press(GameHarness.A);
            CampaignComplete complete = game.WaitFor<CampaignComplete>();
            // The lobby is gone, and the finish screen sits over the main menu.
            Assert.Equal(new[] { "BackgroundScreen", "PressStartScreen", "MainMenuScreen", "CampaignComplete" },
                         game.ScreenStack().Select(s => s.GetType().Name));

            // The first A, after 40 frames, turns the scroll on. A second A at once does not close
            // the screen, and an A after a further 40 frames returns to the main menu.
            game.Frames(40);
            game.Press(GameHarness.A);
            Assert.True(game.Do(() => GameHarness.Field<bool>(complete, "scrollOn")));
            game.Press(GameHarness.A);
            Assert.False(complete.IsExiting);
            game.Frames(40);
            game.Press(GameHarness.A);
            game.WaitFor<MainMenuScreen>();
            Assert.DoesNotContain(game.ScreenStack(), s => s is CampaignComplete);
        }

        /// <summary>Draws the Campaign Complete screen and reads back the verdict's line.</summary>
        Color[] Verdict(CampaignComplete complete, int total)
        {
            return game.Do(() =>
            {
                // Only level 1 carries the total and the rest are zero, so any sum over the seven
                // equals total.
                LevelTemplate[] levels = Levels();
                for (int i = 0; i < 7; i++)
                    levels[i].finalScore = i == 0 ? total : 0;

                GraphicsDevice device = game.Game.GraphicsDevice;
                SpriteFont font = screens.Font;
                // The strip read starts three line spacings below y 150; it is one line high and
                // runs 780 pixels from x 500 to the target's right edge at 1280.
                int top = 150 + 3 * font.LineSpacing;
                using (RenderTarget2D target = new RenderTarget2D(device, 1280, 720))
                {
                    device.SetRenderTarget(target);
                    // Clearing to white makes pixels outside the text identical between draws, so
                    // only a changed verdict changes the array.
                    device.Clear(Color.White);
                    complete.Draw(new GameTime());
                    device.SetRenderTarget(null);
                    // Sized to the rectangle's pixel count, 780 by LineSpacing.
                    Color[] line = new Color[780 * font.LineSpacing];
                    target.GetData(0, new Rectangle(500, top, 780, font.LineSpacing), line, 0, line.Length);
                    return line;
                }
            });
        }

        [Fact]
        public void VerdictBandsChangeJustAboveTheirEdges()
        {
            game.ToTitle();
            // The screen is added directly, without the campaign, and given 40 frames before the
            // first draw.
            CampaignComplete complete = new CampaignComplete();
            game.Do(() => screens.AddScreen(complete, null));
            game.Frames(40);
            try
            {
                // Bands: over 1425, over 1200, over 1000, over 800, the rest.
                Assert.NotEqual(Verdict(complete, 1426), Verdict(complete, 1425));
                Assert.Equal(Verdict(complete, 1425), Verdict(complete, 1201));
                Assert.NotEqual(Verdict(complete, 1201), Verdict(complete, 1200));
                Assert.Equal(Verdict(complete, 1200), Verdict(complete, 1001));
                Assert.NotEqual(Verdict(complete, 1001), Verdict(complete, 1000));
                Assert.Equal(Verdict(complete, 1000), Verdict(complete, 801));
                Assert.NotEqual(Verdict(complete, 801), Verdict(complete, 800));
                Assert.Equal(Verdict(complete, 800), Verdict(complete, 0));
            }
            finally
            {
                // Done in finally, so the screen is removed even when an assertion fails.
                game.Do(() => screens.RemoveScreen(complete));
            }
        }
    }
}
