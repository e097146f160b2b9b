#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace JoustingGame
{
    /// <summary>
    /// A popup message box screen, used to display "are you sure?"
    /// confirmation messages.
    /// </summary>
    internal class MessageBoxScreen : GameScreen
    {
        #region Fields

        string message;
        Texture2D gradientTexture;

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the user selects ok on the message box.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;
        
        /// <summary>
        /// Event raised when the user selects cancel on the message box.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        #region Initialization

        /// <summary>
        /// Constructor automatically includes the standard "A=ok, B=cancel"
        /// usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message): this(message, true)
        { }

        /// <summary>
        /// Constructor lets the caller specify whether to include the standard
        /// "A=ok, B=cancel" usage text prompt.
        /// </summary>
        public MessageBoxScreen(string message, bool includeUsageText)
        {
            if (includeUsageText)
            {
                // Usage text is added to the message itself, so MeasureString and the background
                // box take its extra lines into account.
                this.message = message + "\n\n"+ "A button  -  Aye\n" + "B button  -  Nay!";
            }
            else
            {
                this.message = message;
            }

            // As a popup the screens beneath stay drawn and are darkened in Draw rather than
            // removed.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }


        /// <summary>
        /// Loads graphics content for this screen. This uses the shared ContentManager
        /// provided by the Game class, so the content will remain loaded forever.
        /// Whenever a subsequent MessageBoxScreen tries to load this same content,
        /// it will just get back another reference to the already loaded data.
        /// </summary>
        public override void LoadContent()
        {
            ContentManager content = ScreenManager.Game.Content;
            // The shared content manager returns the texture already loaded for any later message
            // box instead of loading it again.
            gradientTexture = content.Load<Texture2D>("gradient");
        }


        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Holds the player who actually pressed, which may differ from ControllingPlayer when
            // that is null.
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Raise the accepted event, then exit the message box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                // The screen exits even when no handler is attached, so the box always closes on a
                // choice.
                ExitScreen();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Raise the cancelled event, then exit the message box.
                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            //This SpriteBatch and the SpriteFont
            //are from the ScreenManager
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 textSize = font.MeasureString(message);
            // Centers the text; a 400 by 100 text on a 1280 by 720 viewport starts at (440, 310).
            Vector2 textPosition = (viewportSize - textSize) / 2;

            // Padding of 32 pixels left and right and 16 above and below frames the text inside
            // the gradient.
            Rectangle backgroundRectangle = new Rectangle((int)textPosition.X - 32,
                                                          (int)textPosition.Y - 16,
                                                           (int)textSize.X + 64,
                                                          (int)textSize.Y + 32);

            // Background alpha follows the transition so the box fades in and out in step with the
            // darkened screens.
            Color color = new Color(255, 255, 255, (int)TransitionAlpha);

           //The SpriteBatch begins here.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // Draw the background rectangle.
            spriteBatch.Draw(gradientTexture, backgroundRectangle, color);

            // Draw the message box text.
            spriteBatch.DrawString(font, message, textPosition, Color.SaddleBrown);

            //The SpriteBatch ends here.
            spriteBatch.End();
        }

        #endregion
    }
}
