/*
 * Shows the end-of-campaign results: the final scores of all seven levels read from the screen
 * manager, their sum, and a verdict line chosen by score band. The single menu entry toggles a
 * scroll image and sound. Update counts frames into scrollTimer, and the entry's handler ignores
 * selections that come too soon after the screen opens or after the last toggle. The first
 * accepted selection shows the scroll, and the next one exits the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using JoustingGame;

namespace JoustingGame
{
    /// <summary>
    /// Shown when the campaign is finished, listing the score of each level,
    /// the total score and a verdict on the player's performance.
    /// </summary>
    class CampaignComplete : MenuScreen
    {
        /// <summary>
        /// The only entry. Its text stays empty, so it serves only as the target that turns a
        /// confirm press into a Selected event.
        /// </summary>
        MenuEntry pressStartMenuEntry;
        private SoundEffect scroll;
        /// <summary>
        /// Counts Update calls since the screen opened or since the last accepted selection, capped
        /// at 60. Selections are accepted only once it passes 30.
        /// </summary>
        private int scrollTimer = 0;
        /// <summary>
        /// True while the scroll image is drawn over the results. The next accepted selection
        /// clears it and leaves the screen.
        /// </summary>
        private bool scrollOn = false;
        private Texture2D scrollTexture;

        #region Initialization


        /// <summary>
        /// Constructor.
        /// </summary>
        public CampaignComplete() : base("Campaign Complete")
        {
            
            // Create our menu entries.
            pressStartMenuEntry = new MenuEntry(string.Empty);

            // Hook up menu event handlers.
            SetMenuEntryText();
            pressStartMenuEntry.Selected += pressStartMenuEntrySelected;

            // Add entries to the menu.
            MenuEntries.Add(pressStartMenuEntry);

        }

        public override void LoadContent()
        {
            base.LoadContent();
            // Loads through the game's content manager via ScreenManager, so ScreenManager must
            // already be assigned when this runs.
            scroll = this.ScreenManager.Game.Content.Load<SoundEffect>("sounds\\equip");
            scrollTexture = this.ScreenManager.Game.Content.Load<Texture2D>("textures\\victoryScroll");

        }

        /// <summary>
        /// Fills in the latest values for the menu entry text.
        /// </summary>
        private void SetMenuEntryText()
        {
            pressStartMenuEntry.Text = "";
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Stops at 60 so the counter stays bounded while the screen waits; any value above 30
            // already allows the next selection.
            if (scrollTimer < 60) scrollTimer++;


        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the menu entry is selected: shows the scroll,
        /// or leaves the screen when the scroll is already shown.
        /// </summary>
        void pressStartMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
		
            // Debounces input: a selection within the first 30 updates after the screen opens, or
            // right after the scroll appears, does nothing.
            if (scrollTimer > 30)
            {
                // Restarts the wait so the press that opened the scroll cannot also close it at
                // once.
                scrollTimer = 0;
                scrollOn = !scrollOn;
                // Going from shown to hidden means this is the second accepted selection, so the
                // screen exits instead of just hiding the scroll.
                if (!scrollOn) ExitScreen();
                else
                    scroll.Play();
            }
        }

        /// <summary>
        /// Cancelling is ignored on this screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
        }


        #endregion


        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            string labels = "Level 1" + "\n" + "Level 2" + "\n" + "Level 3" +
                "\n" + "Level 4" + "\n" + "Level 5" + "\n" + "Level 6"+ "\n" + "Level 7";
            // Each line matches the label line at the same row, so the two columns drawn 120
            // pixels apart line up row by row.
            string scores = ": " +  ScreenManager.level1.finalScore +
                "\n" +  ": "  +  ScreenManager.level2.finalScore +
                "\n" + ": " + ScreenManager.level3.finalScore  +
                "\n" + ": " + ScreenManager.level4.finalScore  +
                "\n" + ": " + ScreenManager.level5.finalScore +
                "\n" + ": " + ScreenManager.level6.finalScore  +
                "\n" + ": " + ScreenManager.level7.finalScore ;

            int totalScore = ScreenManager.level1.finalScore + ScreenManager.level2.finalScore + ScreenManager.level3.finalScore + ScreenManager.level4.finalScore + 
                ScreenManager.level5.finalScore + ScreenManager.level6.finalScore + ScreenManager.level7.finalScore;
            string totalScoreText = "Total Score : " + totalScore;

            // Bands are checked from highest down and each bound is exclusive: a total of exactly
            // 1425 gets the second message, 1300 also gets the second, and 800 or less gets the
            // last.
            if (totalScore > 1425)
                totalScoreText += "\n\n\nThe Finest Knight to have walked The Realm";
            else if (totalScore > 1200)
                totalScoreText += "\n\n\nBrave Sir Knight, you have done us proud";
            else if (totalScore > 1000)
                totalScoreText += "\n\n\nYou've surpassed my expextations, Sir Knight";
            else if (totalScore > 800)
                totalScoreText += "\n\n\nGood for a Knight Errant...";
            else
                totalScoreText += "\n\n\nOh well, at least you beat Wamba...";


            spriteBatch.DrawString(font, labels, new Vector2(200f, 150f), Color.Black);
            spriteBatch.DrawString(font, scores, new Vector2(320f , 150f), Color.Black);
            spriteBatch.DrawString(font, totalScoreText, new Vector2(500, 150f), Color.Black);



            // Drawn after the text in the same batch so the scroll lies over the results. It
            // covers x 350 to 930 across the full 720-pixel height.
            if (scrollOn)
            {
                Rectangle backRectangle = new Rectangle(350, 0, 580, 720);
                spriteBatch.Draw(scrollTexture, backRectangle, Color.White);
            }
            
            spriteBatch.End();
        }


    }
}
