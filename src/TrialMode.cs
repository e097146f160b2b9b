#region Using Statements
using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;

#endregion

namespace JoustingGame {
    /// <summary>
    /// Menu screen that pages through two upsell images; state 1 and 2 pick the image, and reaching
    /// 3 reloads the main menu screens.
    /// </summary>
    internal class TrialMode : MenuScreen {
        // menu entry of the trial screen.
        private MenuEntry pressStartMenuEntry;

        // counts screen number state.
        private int state = 0;

        // counter that meters screen transition speed.
        private int transitionCounter = 0;

        // time for screen transitions.
        int transTime = 30;

        // texture for upsell screens.
        Texture2D upSell1;
        Texture2D upSell2;

        // if game hasn't been bought it can be bought.
        bool buyable = false;
        /// <summary>
        /// Scratch flag rebuilt each update so buyable only turns true when the controlling player
        /// is found with purchase rights in trial mode.
        /// </summary>
        bool buyBool1;

        /**
         * Constructor sets menu entry text and handles input for that entry.
         */
        public TrialMode()
            : base("Trial Mode") {
            // Create menu entry instances.
            pressStartMenuEntry = new MenuEntry(string.Empty);

            // Hook up menu entry text and event handlers.
            SetMenuEntryText();
            pressStartMenuEntry.Selected += pressStartMenuEntrySelected;

            // Add entry into the list of menu entries.
            MenuEntries.Add(pressStartMenuEntry);
        }

        /**
         * load upsell textures.
         */
        public override void LoadContent() {
            // Both textures must be loaded before Draw, which uses them for states 1 and 2.
            upSell1 = ScreenManager.Game.Content.Load<Texture2D>(@"textures\upSell1");
            upSell2 = ScreenManager.Game.Content.Load<Texture2D>(@"textures\upSell2");
            // wait until the game is loaded.
            while (!ScreenManager.isLoaded)
                Thread.Sleep(100);
        }

        /**
         * Advances the transition timer, restarts the music when it has stopped
         * and checks whether the controlling player can buy the full game.
         */
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            // State and timer only advance while this screen has focus, so a popup above it pauses
            // the transition.
            if (!otherScreenHasFocus) {
                // goes to next state.
                if (state == 0)
                    state++;
                // timer incremented until screen transition.
                if (transitionCounter < transTime)
                    transitionCounter++;

                // restarts the music when it has stopped.
                if (ScreenManager.songPlayer.State == Microsoft.Xna.Framework.Audio.SoundState.Stopped) {
                    ScreenManager.songPlayer.Play();
                }
                // Cleared before the search so a player who signs out or gains the full game makes
                // buyable false on this update.
                buyBool1 = false;
                // seeks out controlling player.
                foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers) {
                    // Only the controlling player's rights count; other signed-in gamers are
                    // ignored.
                    if (gamer.PlayerIndex == ScreenManager.controllingPlayer) {
                        // if the player has the ability to buy, this screen suggests it.
                        if (gamer.Privileges.AllowPurchaseContent && Guide.IsTrialMode)
                            buyBool1 = true;
                    }
                }
                // With no signed-in gamers the loop is skipped and buyable ends up false.
                buyable = buyBool1;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /**
        * if the controlling player can buy the game and presses X on the gamepad,
        * the marketplace is shown.
        */
        public override void HandleInput(InputState input) {
            // Base handling runs first, so a cancel or select press can advance the state in the
            // same frame as the X check.
            base.HandleInput(input);
            if (buyable) {
                PlayerIndex playerIndex1;
                // Only a new press by the controlling player counts, so holding X does not reopen
                // the marketplace every frame.
                if (input.IsNewButtonPress(Buttons.X, ScreenManager.controllingPlayer, out playerIndex1)) {
                    Guide.ShowMarketplace(ScreenManager.controllingPlayer);
                }
            }
        }

        /**
        * Sets the text of the menu entry.
        */
        void SetMenuEntryText() {
            pressStartMenuEntry.Text = "(new start screen coming soon...)";
        }

        /**
        * Selecting the entry acts like cancel.
        */
        void pressStartMenuEntrySelected(object sender, PlayerIndexEventArgs e) {
            // Routing select through OnCancel means A and B both advance the upsell pages under
            // the same timer rule.
            OnCancel(e.PlayerIndex);
        }

        /**
        * when timer runs out, goes to the next screen and finally back to the main menu.
        */
        protected override void OnCancel(PlayerIndex playerIndex) {

            // this counts time.
            if (transitionCounter > transTime - 1) {
                // With transTime 30 a press is ignored until 30 updates have passed after focus;
                // the counter is never reset, so later presses pass at once.
                state++;
                
                // goes to main menu and restarts music.
                if (state == 3) {
                    // Reset to 0 so Update bumps it back to 1 if this screen is shown again.
                    state = 0;
                    // resets the platformer.
                    ScreenManager.level3.reset();
                    ScreenManager.songPlayer.Play();

                    // loadings all screens all over again to kill all platformer residue that may have survived MenuScreen.reset() thing.
                    LoadingScreen.Load(ScreenManager, false, playerIndex, new BackgroundScreen(),
                                       new PressStartScreen(),
                                       new MainMenuScreen());
                }
            }
        }

        /**
        * draws upsell screen #1 if state is 1 and #2 if state is 2.
        */
        public override void Draw(GameTime gameTime) {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            Vector2 titlePosition = new Vector2(100, 100);
            // Squaring the position eases the slide; at TransitionPosition 0.5 the offset is 0.25,
            // or 64 pixels on the way in and 128 on the way out.
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);
            if (ScreenState == ScreenState.TransitionOn)
                titlePosition.X -= transitionOffset * 256;
            else
                titlePosition.X += transitionOffset * 512;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // Images are stretched to the whole viewport whatever their own size.
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            if (state == 1){
                spriteBatch.Draw(upSell1, fullscreen, Color.White);
                // The prompt shows only when X would open the marketplace, matching the check in
                // HandleInput.
                if (buyable)
                    spriteBatch.DrawString(font, "Press 'X' to unlock full game", new Vector2(450, 620), Color.Black);
            }

            if (state == 2){
                spriteBatch.Draw(upSell2, fullscreen, Color.White);
                if (buyable)
                    spriteBatch.DrawString(font, "Press 'X' to unlock full game", new Vector2(300, 620), Color.Black);
            }
            spriteBatch.End();
        }
    }
}
