using System;
using SkinnedModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace JoustingGame
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        #region Fields

        ContentManager content;
        SpriteFont gameFont;

        int level;

        Random random = new Random();
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public GameplayScreen()
        {
            // Fades in over one and a half seconds and out over half a second.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }


        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        public override void LoadContent()
        {
            // Reusing an existing manager means a second LoadContent call does not leave an
            // earlier manager's assets unreleased.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            gameFont = content.Load<SpriteFont>("gamefont");

            // The level number is read once here, so later changes to onLevel do not switch what
            // this screen runs or draws.
            level = ScreenManager.onLevel;

            // once the load has finished, we use ResetElapsedTime to tell the game's
            // timing mechanism that we have just finished a very long frame, and that
            // it should not try to catch up.
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            // This frees only assets loaded through this screen's own manager, such as the font;
            // the level objects live on the screen manager.
            content.Unload();
        }


        #endregion

        #region Update and Draw


        /// <summary>
        /// Updates the state of the game. Levels are only updated
        /// while no other screen has the focus.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The flag is cleared before leaving so one abandon request closes only this screen
            // and is not seen again on later frames.
            if (ScreenManager.abandonLevel)
            {
                ScreenManager.abandonLevel = false;
                ExitScreen();
            }

            // The base update advances the transition timers, including the fade-out started by
            // ExitScreen, so it runs even while the screen is leaving.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // While a pause menu or other screen has focus, the level gets no updates, so the
            // level's own time stops.
            if (!otherScreenHasFocus)
            {
                // Only the level picked at load time is updated, and only once its isLoaded flag
                // is set; until then this screen just fades and clears.
                if (level == 1)
                {
                    if (ScreenManager.isLoaded1)
                        ScreenManager.level1.Update(gameTime);
                }

                if (level == 2)
                {
                    if (ScreenManager.isLoaded2)
                        ScreenManager.level2.Update(gameTime);
                }

                else if (level == 3)
                {
                    if (ScreenManager.isLoaded3)
                        ScreenManager.level3.Update(gameTime);
                }

                else if (level == 4)
                {
                    if (ScreenManager.isLoaded4)
                        ScreenManager.level4.Update(gameTime);
                }
                else if (level == 5)
                {
                    if (ScreenManager.isLoaded5)
                        ScreenManager.level5.Update(gameTime);
                }

                else if (level == 6)
                {
                    if (ScreenManager.isLoaded6)
                        ScreenManager.level6.Update(gameTime);
                }
                else if (level == 7)
                {
                    if (ScreenManager.isLoaded7)
                        ScreenManager.level7.Update(gameTime);
                }
            }
        }


        /// <summary>
        /// Lets the game respond to player input. Unlike the Update method,
        /// this will only be called when the gameplay screen is active.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];

            // A pause request while the level state is 3 does nothing; below 3 it opens the pause
            // menu, and at 4 it leaves the screen.
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                if (level == 1)
                {
                    if (ScreenManager.level1.state < 3)//check that agents are all not dead
                    {
                        ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                    }
                    if (ScreenManager.level1.state == 4)
                    {
                        ExitScreen();
                    }
                }
                else if (level == 2)
                {
                    if (ScreenManager.level2.state < 3)//check that agents are all not dead
                    {
                        ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                    }
                    if (ScreenManager.level2.state == 4)
                    {
                        ExitScreen();
                    }
                }
                else if (level == 3)
                {
                    if (ScreenManager.level3.state < 3)//check that agents are all not dead
                    {
                        ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                    }
                    if (ScreenManager.level3.state == 4)
                    {
                        ExitScreen();
                    }
                }
                else if (level == 4)
                {
                    if (ScreenManager.level4.state < 3)//check that agents are all not dead
                    {
                        ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                    }
                    if (ScreenManager.level4.state == 4)
                    {
                        ExitScreen();
                    }
                }
                else if (level == 5)
                {
                    if (ScreenManager.level5.state < 3)//check that agents are all not dead
                    {
                        ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                    }
                    if (ScreenManager.level5.state == 4)
                    {
                        ExitScreen();
                    }
                }
                else if (level == 6)
                {
                    if (ScreenManager.level6.state < 3)//check that agents are all not dead
                    {
                        ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                    }
                    if (ScreenManager.level6.state == 4)
                    {
                        ExitScreen();
                    }
                }
                else if (level == 7)
                {
                    if (ScreenManager.level7.state < 3)//check that agents are all not dead
                    {
                        ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
                    }
                    if (ScreenManager.level7.state == 4)
                    {
                        ExitScreen();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {


            // Only the colour target is cleared here; depth and stencil are cleared to zero as
            // arguments but not selected.
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);

            // Sprite drawing on other screens leaves depth testing off, blending on and clamped
            // addressing, so the states 3D models need are restored each frame.
            ScreenManager.GraphicsDevice.RenderState.DepthBufferEnable = true;
            ScreenManager.GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
            ScreenManager.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            ScreenManager.GraphicsDevice.RenderState.AlphaTestEnable = false;

            // Wrap addressing lets level textures with coordinates outside 0 to 1 repeat instead
            // of smearing their edge texels.
            ScreenManager.GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            // The same level number and isLoaded guard as in Update decide what is drawn.
            if (level == 1)
            {
                if (ScreenManager.isLoaded1)
                   ScreenManager.level1.DrawLevel();
            }

            else if (level == 2)
            {
                if (ScreenManager.isLoaded2)
                    ScreenManager.level2.DrawLevel();
            }

            else if (level == 3)
            {
                if (ScreenManager.isLoaded3)
                   ScreenManager.level3.DrawLevel();
            }

            else if (level == 4)
            {
                if (ScreenManager.isLoaded4)
                    ScreenManager.level4.DrawLevel();
            }

            else if (level == 5)
            {
                if (ScreenManager.isLoaded5)
                   ScreenManager.level5.DrawLevel();
            }

            else if (level == 6)
            {
                if (ScreenManager.isLoaded6)
                    ScreenManager.level6.DrawLevel();
            }

            else if (level == 7)
            {
                if (ScreenManager.isLoaded7)
               ScreenManager.level7.DrawLevel();
            }        

            // The fade runs only while the screen is moving in or out. At full alpha 255 the fade
            // amount is 0.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
       }


        #endregion
    }
}
