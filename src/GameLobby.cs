/*
 * Runs the campaign lobby, a menu drawn over a map on which a knight icon walks from one level
 * marker to the next as levels are won, with each finished level's score printed at its marker.
 * Update polls the seven level objects held by ScreenManager and advances the level counter when
 * the current one reaches state 4. It also resets moveCounter so that Draw animates the icon along
 * the new leg. Selecting the first entry starts a background thread that loads the following
 * level's content into ScreenManager.models, and pushes the single reused GameplayScreen if the
 * current level's loaded flag is already set. Once level reaches 8, that entry loads the
 * campaign-complete screen stack instead.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Threading;
using System;

namespace JoustingGame
{
    class GameLobby : MenuScreen
    {
        #region Variables

        /// <summary>
        /// Holds the most recently started content-loading thread, replaced by each selection that
        /// starts a load; it is not joined here, so only ScreenManager's isLoaded flags report when
        /// loading is done.
        /// </summary>
        Thread loader;
        MenuEntry levelMenuEntry;
        MenuEntry controls;
        /// <summary>
        /// Campaign position from 1 to 8, raised by one per finished level in Update; 8 means all
        /// seven levels are done. It also indexes markerX and markerY in Draw, so it must stay
        /// within 1..8.
        /// </summary>
        int level = 1;
        /// <summary>
        /// Walk step for the knight icon, 0 to 60. It is reset to 0 whenever level advances and
        /// raised by one per focused Update, so each walk between markers takes 60 updates.
        /// </summary>
        int moveCounter = 0;

        /// <summary>
        /// Created once and pushed again for every level; ScreenManager.onLevel is set just before
        /// each push.
        /// </summary>
        private GameplayScreen gamePlayScreen;

        Texture2D map;
        Texture2D knightIcon;
        /// <summary>
        /// Marker positions in percent of the viewport width and height. Index 0 is the start
        /// point, index n the marker for level n, and index 8 the point reached after level 7. Both
        /// arrays need nine entries, because Draw reads [level] and [level - 1] for level up to 8.
        /// </summary>
        int[] markerX = { -10, 10, 19, 36, 44, 57, 76, 80, 105};
        int[] markerY = { 35, 44, 60, 50, 67, 48, 57, 31, 31 };

        #endregion
        public GameLobby()
            : base("")
        {
            // Create our menu entries.
            levelMenuEntry = new MenuEntry("Start Next Level");
            controls = new MenuEntry("Controls");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit");
            gamePlayScreen = new GameplayScreen();

            // Hook up menu event handlers.
            levelMenuEntry.Selected += LevelMenuEntrySelected;
            quitGameMenuEntry.Selected += quitGameEntrySelected;
            controls.Selected += OptionsMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(levelMenuEntry);
            MenuEntries.Add(controls);
            MenuEntries.Add(quitGameMenuEntry);
        }

        /// <summary>
        /// Only level 8 gets different text. This is called after a selection and when level 7 is
        /// finished, so the label switches as soon as the campaign is complete.
        /// </summary>
        void SetMenuEntryText()
        {
            if (level == 8)
                levelMenuEntry.Text = "Finish Campaign";
            else
                levelMenuEntry.Text = "Start Next Level";
        }

        /// <summary>
        /// The map art comes from the game's shared ContentManager, so it stays loaded after this
        /// screen is gone.
        /// </summary>
        public override void LoadContent()
        {
            map = ScreenManager.Game.Content.Load<Texture2D>("textures\\map2");
            knightIcon = ScreenManager.Game.Content.Load<Texture2D>("textures\\knightIcon");

            // Blocks the calling thread, polling every 100 ms, until ScreenManager.isLoaded
            // becomes true; until then this screen does not finish loading.
            while (!ScreenManager.isLoaded)
            {
                Thread.Sleep(100);
            }

            // Only level1 and level3 are reset here; the others are reset just before they are
            // played, in LevelMenuEntrySelected.
            ScreenManager.level1.reset();
            ScreenManager.level3.reset();

            base.LoadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Progress checks, music and the icon walk run only while the lobby has focus, so the
            // icon holds still while gameplay or options cover it.
            if (!otherScreenHasFocus)
            {
                // Restarts the lobby music whenever it has stopped. LevelMenuEntrySelected stops
                // it when a level starts, so it resumes once the lobby has focus again.
                if (ScreenManager.songPlayer.State == SoundState.Stopped)
                {
                    ScreenManager.songPlayer.Play();
                }

                // The checks run in sequence within one update, so if several levels already
                // report state 4 the counter can climb more than one step at once. For example, at
                // level 1 with level1 and level2 both at 4, this update ends at level 3.
                if (level == 1 &&
                    ScreenManager.level1.state == 4) //post game
                {
                    moveCounter = 0;
                    level++;
                }

                if (level == 2 &&
                    ScreenManager.level2.state == 4) //post game
                {
                    moveCounter = 0;
                    level++;
                }

                if (level == 3 &&
                    ScreenManager.level3.state == 4) //post game
                {
                    moveCounter = 0;
                    level++;
                }

                if (level == 4 &&
                    ScreenManager.level4.state == 4) //post game
                {
                    moveCounter = 0;
                    level++;
                }
                if (level == 5 &&
                    ScreenManager.level5.state == 4) //post game
                {
                    moveCounter = 0;
                    level++;
                }
                if (level == 6 &&
                    ScreenManager.level6.state == 4) //post game
                {
                    moveCounter = 0;
                    level++;
                }
                // Only the step onto level 8 refreshes the menu text.
                if (level == 7 &&
                    ScreenManager.level7.state == 4) //post game
                {
                    moveCounter = 0;
                    level++;
                    SetMenuEntryText();
                }
                // Stops at 60 so the icon rests exactly on the new marker once its walk is over.
                if (moveCounter < 60)
                    moveCounter++;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void HandleInput(InputState input)
        {
            // Up and down wrap around the entries: with three entries, up from 0 selects 2 and
            // down from 2 selects 0.
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = MenuEntries.Count - 1;
            }
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                if (selectedEntry >= MenuEntries.Count)
                    selectedEntry = 0;
            }

            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to OnSelectEntry,
            // so it can tell which player triggered the event.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
            }
        }

        /// <summary>
        /// Every level takes input from the player who made this selection, whichever level is
        /// about to be played.
        /// </summary>
        void LevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ThreadStart threadDelegate;
            ScreenManager.level1.activeController = e.PlayerIndex;
            ScreenManager.level2.activeController = e.PlayerIndex;
            ScreenManager.level3.activeController = e.PlayerIndex;
            ScreenManager.level4.activeController = e.PlayerIndex;
            ScreenManager.level5.activeController = e.PlayerIndex;
            ScreenManager.level6.activeController = e.PlayerIndex;
            ScreenManager.level7.activeController = e.PlayerIndex;

            // Only one of these level blocks runs per call, because level is not changed in this
            // method. Levels 1, 3, 4, 5 and 6 each start a thread that loads the next level's
            // content while the current one is played.
            if (level == 1)
            {//load LEVEL 2
                threadDelegate = new ThreadStart(delegate
                {
                    // SetProcessorAffinity is the Xbox 360 call that chooses which hardware thread
                    // the loader runs on.
                    Thread.CurrentThread.SetProcessorAffinity(3);
                    // isLoaded2 is written from the loader thread when loadContent returns, so a
                    // later selection at level 2 can see whether loading has finished.
                    // ScreenManager.models is passed by reference and is shared with every other
                    // loader.
                    ScreenManager.isLoaded2 = ScreenManager.level2.loadContent(
                        ref ScreenManager.models);
                });
                loader = new Thread(threadDelegate);
                loader.Start();

                // The level starts only if its loaded flag is already set. Otherwise this
                // selection has no visible effect beyond starting the load thread, and the entry
                // must be picked again later.
                if (ScreenManager.isLoaded1)
                {
                    ScreenManager.level1.reset();
                    ScreenManager.level1.controlStyle = 
                        ScreenManager.controlStyle;
                    ScreenManager.level1.invertY =
                        ScreenManager.invertControls;
                    ScreenManager.onLevel = level;
                    // onLevel is set before the push so that it names the level being started. The
                    // music is stopped only when a level actually launches.
                    ScreenManager.AddScreen(gamePlayScreen, e.PlayerIndex);
                    ScreenManager.songPlayer.Stop();
                }
            }

            // Level 2 starts no loader here; its content comes from the thread started at level 1,
            // and isLoaded2 tells whether that thread has finished.
            if (level == 2)
            {
                if (ScreenManager.isLoaded2)
                {
                    ScreenManager.level2.reset();
                    ScreenManager.level2.controlStyle =
                        ScreenManager.controlStyle;
                    ScreenManager.level2.invertY =
                        ScreenManager.invertControls;
                    ScreenManager.onLevel = level;
                    ScreenManager.AddScreen(gamePlayScreen, e.PlayerIndex);
                    ScreenManager.songPlayer.Stop();
                }
            }

            if (level == 3)
            {//load LEVEL 4
                threadDelegate = new ThreadStart(delegate
                {
                    Thread.CurrentThread.SetProcessorAffinity(3);
                    ScreenManager.isLoaded4 = ScreenManager.level4.loadContent(
                        ref ScreenManager.models);
                });
                loader = new Thread(threadDelegate);
                loader.Start();

                if (ScreenManager.isLoaded3)
                {
                    ScreenManager.level3.reset();
                    ScreenManager.level3.controlStyle =
                        ScreenManager.controlStyle;
                    ScreenManager.level3.invertY =
                        ScreenManager.invertControls;
                    ScreenManager.onLevel = level;
                    ScreenManager.AddScreen(gamePlayScreen, e.PlayerIndex);
                    ScreenManager.songPlayer.Stop();
                }
            }

            if (level == 4)
            {
                //load LEVEL 5
                threadDelegate = new ThreadStart(delegate
                {
                    Thread.CurrentThread.SetProcessorAffinity(3);
                    ScreenManager.isLoaded5 = ScreenManager.level5.loadContent(
                        ref ScreenManager.models);
                });
                loader = new Thread(threadDelegate);
                loader.Start();

                if (ScreenManager.isLoaded4)
                {
                    ScreenManager.level4.reset();
                    ScreenManager.level4.controlStyle =
                        ScreenManager.controlStyle;
                    ScreenManager.level4.invertY =
                        ScreenManager.invertControls;
                    ScreenManager.onLevel = level;
                    ScreenManager.AddScreen(gamePlayScreen, e.PlayerIndex);
                    ScreenManager.songPlayer.Stop();
                }
            }

            if (level == 5)
            {
                //load LEVEL 6
                threadDelegate = new ThreadStart(delegate
                {
                    Thread.CurrentThread.SetProcessorAffinity(3);
                    ScreenManager.isLoaded6 = ScreenManager.level6.loadContent(
                        ref ScreenManager.models);
                });
                loader = new Thread(threadDelegate);
                loader.Start();

                if (ScreenManager.isLoaded5)
                {
                    ScreenManager.level5.reset();
                    ScreenManager.level5.controlStyle =
                        ScreenManager.controlStyle;
                    ScreenManager.level5.invertY =
                        ScreenManager.invertControls;
                    ScreenManager.onLevel = level;
                    ScreenManager.AddScreen(gamePlayScreen, e.PlayerIndex);
                    ScreenManager.songPlayer.Stop();
                }
            }

            if (level == 6)
            {//load LEVEL 7
                threadDelegate = new ThreadStart(delegate
                {
                    Thread.CurrentThread.SetProcessorAffinity(3);
                    ScreenManager.isLoaded7 = ScreenManager.level7.loadContent(
                        ref ScreenManager.models);
                });
                loader = new Thread(threadDelegate);
                loader.Start();

                if (ScreenManager.isLoaded6)
                {
                    ScreenManager.level6.reset();
                    ScreenManager.level6.controlStyle =
                        ScreenManager.controlStyle;
                    ScreenManager.level6.invertY =
                        ScreenManager.invertControls;
                    ScreenManager.onLevel = level;
                    ScreenManager.AddScreen(gamePlayScreen, e.PlayerIndex);
                    ScreenManager.songPlayer.Stop();
                }
            }

            if (level == 7)
            {//should be loaded already

                // Level 7's content comes from the thread started at level 6.
                if (ScreenManager.isLoaded7)
                {
                    ScreenManager.level7.reset();
                    ScreenManager.level7.controlStyle =
                        ScreenManager.controlStyle;
                    ScreenManager.level7.invertY =
                        ScreenManager.invertControls;
                    ScreenManager.onLevel = level;
                    ScreenManager.AddScreen(gamePlayScreen, e.PlayerIndex);
                    ScreenManager.songPlayer.Stop();
                }
            }
            
            // Level 8 starts no gameplay; it loads the front-end screens plus CampaignComplete in
            // place of the current screens.
            if (level == 8)
            {
                LoadingScreen.Load(ScreenManager, false, e.PlayerIndex,
                new BackgroundScreen(),
                                  new PressStartScreen(),
                                  new MainMenuScreen(),
                                  new CampaignComplete());
            }

            // Sets the label from the current level; level itself changes only in Update.
            SetMenuEntryText();
        }

        void quitGameEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The quit request needs confirmation first, and only the Accepted event is handled
            // here.
            var confirmBox = new MessageBoxScreen(
                "Quit Campaign? but you'd gotten so far...");

            confirmBox.Accepted += ConfirmExitMessageBoxAccepted;

            // A null controlling player lets any player answer the box.
            ScreenManager.AddScreen(confirmBox, null);
        }

        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // The same front-end screens as the level 8 path, but without CampaignComplete.
            LoadingScreen.Load(ScreenManager, false, e.PlayerIndex,
                new BackgroundScreen(),
                                  new PressStartScreen(),
                                  new MainMenuScreen());
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            OptionsMenuScreen optionsMenuScreen = new OptionsMenuScreen();
            optionsMenuScreen.showMap = true;
            ScreenManager.AddScreen(optionsMenuScreen, e.PlayerIndex);
        }


        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn while this screen is fully hidden.
            if (ScreenState == ScreenState.Hidden)
                return;

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            Vector2 position = new Vector2(100, 100);

            // Squaring the transition position eases the slide. At position 0.5 the offset is
            // 0.25, which moves the menu 64 px left while transitioning on, or 128 px right
            // otherwise.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            if (ScreenState == ScreenState.TransitionOn)
                position.X -= transitionOffset * 256;
            else
                position.X += transitionOffset * 512;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred,
                SaveStateMode.None);


            // The icon position blends the previous and current markers, weighted by moveCounter
            // out of 60, then scales from percent to pixels; dividing by 6000 covers both the 60
            // steps and the 100 percent. On a 1280-wide viewport at level 1, moveCounter 0 gives
            // -10*60*1280/6000 = -128, and moveCounter 60 gives 10*60*1280/6000 = 128.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(
                0, 0, viewport.Width, viewport.Height);

            //calculate the postion of the marker on the map using number
            //from the marker arrays
            int screenX = (markerX[level] * moveCounter +
                markerX[level - 1] *
                (60 - moveCounter)) * viewport.Width / 6000;
            // The same blend on the vertical axis. With level 1 and moveCounter 60 on a height of
            // 720: 44*60*720/6000 = 316.
            int screenY = (markerY[level] * moveCounter + 
                markerY[level - 1] * 
                (60 - moveCounter))  * viewport.Height / 6000;

            // The map is drawn first so the icon, the score labels and the menu land on top of it.
            // The icon is a fixed 110 by 80 pixels, with its top-left corner at the blended point.
            spriteBatch.Draw(map, fullscreen, Color.White);
            spriteBatch.Draw(knightIcon,
                                new Rectangle(screenX,
                                              screenY,
                                              110,
                                              80),
                                  Color.White);

            //draw score for level 1
            if (ScreenManager.level1.state == 4)
            {
                // Each finished level's score is printed at that level's marker, scaled from
                // percent. For example, level 1 on a 1280 by 720 viewport draws at (128, 316).
                spriteBatch.DrawString(font, "Level 1\n" +
                    ScreenManager.level1.finalScore, 
                    new Vector2(markerX[1] * viewport.Width / 100,
                    markerY[1] * viewport.Height / 100),
                    Color.Black);
            }

            //draw score for level 2
            if (ScreenManager.level2.state == 4)
            {
                spriteBatch.DrawString(font, "Level 2\n" +
                    ScreenManager.level2.finalScore,
                    new Vector2(markerX[2] * viewport.Width / 100,
                    markerY[2] * viewport.Height / 100),
                    Color.Black);
            }
            //draw score for level 3
            if (ScreenManager.level3.state == 4)
            {
                spriteBatch.DrawString(font, "Level 3\n" +
                    ScreenManager.level3.finalScore,
                    new Vector2(markerX[3] * viewport.Width / 100,
                    markerY[3] * viewport.Height / 100),
                    Color.Black);
            }

            //draw score for level 4
            if (ScreenManager.level4.state == 4)
            {
                spriteBatch.DrawString(font, "Level 4\n" +
                    ScreenManager.level4.finalScore,
                    new Vector2(markerX[4] * viewport.Width / 100,
                    markerY[4] * viewport.Height / 100),
                    Color.Black);
            }

            //draw score for level 5
            if (ScreenManager.level5.state == 4)
            {
                spriteBatch.DrawString(font, "Level 5\n" +
                    ScreenManager.level5.finalScore,
                    new Vector2(markerX[5] * viewport.Width / 100,
                    markerY[5] * viewport.Height / 100),
                    Color.Black);
            }

            //draw score for level 6
            if (ScreenManager.level6.state == 4)
            {
                spriteBatch.DrawString(font, "Level 6\n" +
                    ScreenManager.level6.finalScore,
                    new Vector2(markerX[6] * viewport.Width / 100,
                    markerY[6] * viewport.Height / 100),
                    Color.Black);
            }

            //draw score for level 7
            if (ScreenManager.level7.state == 4)
            {
                spriteBatch.DrawString(font, "Level 7\n" +
                    ScreenManager.level7.finalScore,
                    new Vector2(markerX[7] * viewport.Width / 100,
                    markerY[7] * viewport.Height / 100),
                    Color.Black);
            }

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // Only an active lobby highlights its selection; while covered, all entries draw
                // unselected.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntry.Draw(this, position, isSelected, gameTime);

                // Entries stack downward from the slid start position, each placed below the
                // height of the one before it.
                position.Y += menuEntry.GetHeight(this);
            }

            spriteBatch.End();
        }
    }
}
