/*
 * Shows a timed splash screen in place of a working menu. It keeps one fixed menu entry whose
 * selection does nothing, and it overrides cancel so the screen cannot be backed out of.
 * LoadContent loads a sound and 26 animation frames. Draw counts its own calls to play the sound,
 * step through the frames and, after 500 calls, start the song and exit.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace JoustingGame
{
    internal class SplashScreen : MenuScreen
    {

        MenuEntry pressStartMenuEntry;
        SoundEffect lorbeVexSig;
        /// <summary>
        /// Holds frames 0001 to 0026 at indices 0 to 25.
        /// </summary>
        Texture2D[] lorbeVex = new Texture2D[26];
        /// <summary>
        /// Counts Draw calls, so the timing depends on frame rate and not on elapsed seconds.
        /// </summary>
        int loadFrame = 0;

        #region Fields



        #endregion

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public SplashScreen():base("<<< Press Start >>>")
        {
           
            pressStartMenuEntry = new MenuEntry(string.Empty);
            SetMenuEntryText();
            pressStartMenuEntry.Selected += pressStartMenuEntrySelected;
            MenuEntries.Add(pressStartMenuEntry);

            

        }

        void SetMenuEntryText()
        {
            pressStartMenuEntry.Text = "(new start screen coming soon...)";
        }


        public override void LoadContent()
        {
            base.LoadContent();
            lorbeVexSig = ScreenManager.Game.Content.Load<SoundEffect>(@"lorbeVex\lorbeVexSig");
            // The loop index runs from 1 to 26 and is padded to four digits: 5 becomes "0005" and
            // 12 becomes "0012". It is stored at i-1.
            for (int i = 1; i < 27; i++)
            {
                if(i<10)
                    lorbeVex[i-1] = ScreenManager.Game.Content.Load<Texture2D>(@"lorbeVex\000"+ i);
                else lorbeVex[i - 1] = ScreenManager.Game.Content.Load<Texture2D>(@"lorbeVex\00" + i);
            }

        }

        void pressStartMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
           
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
           
        }



        #endregion

        

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            loadFrame++;
            if (loadFrame > 500)
            {
                ScreenManager.songPlayer.Play();
                this.ExitScreen();
            }
            int sideLength = ScreenManager.GraphicsDevice.Viewport.Height/2;
            // With a 1280×720 viewport the square is 360 pixels across, at x 460 and y 144, which
            // sits a little above true center.
            Rectangle lorbeVexRect = new Rectangle((ScreenManager.GraphicsDevice.Viewport.Width - sideLength) / 2, (ScreenManager.GraphicsDevice.Viewport.Height - (int)(sideLength*1.2) )/ 2, sideLength, sideLength);

            if (loadFrame > 30)
            {
                spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
                // Frame 0 is held until call 99. From 100 to 149 the index is loadFrame/2-50, so
                // 100 gives 0 and 149 gives 24. Frame 24 is held until call 189, and frame 25
                // after that.
                if (loadFrame < 100)
                    spriteBatch.Draw(lorbeVex[0], lorbeVexRect, Color.White);
                else if (loadFrame < 150)
                    spriteBatch.Draw(lorbeVex[(loadFrame / 2) - 50], lorbeVexRect, Color.White);
                else if (loadFrame < 190)
                    spriteBatch.Draw(lorbeVex[24], lorbeVexRect, Color.White);
                else
                    spriteBatch.Draw(lorbeVex[25], lorbeVexRect, Color.White);
                spriteBatch.End();
            }

            // The sound plays once, at call 10, before any image appears at call 31.
            if (loadFrame == 10)
                lorbeVexSig.Play();



        }
    }
}
