using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

namespace JoustingGame
{
    /// <summary>
    /// Popup pause screen; the game screen stays underneath it and is dimmed rather than removed.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen()
            : base("Paused")
        {
            IsPopup = true;

            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry restartLevelMenuEntry = new MenuEntry("Restart Level");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += OnCancel;
            // Resume only closes this screen; restart resets the level first and then closes it
            // the same way.
            restartLevelMenuEntry.Selected += RestartLevelMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;


            // Add entries to the menu.
            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(restartLevelMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmQuitMessageBox = new MessageBoxScreen(
                "Are you sure you want to quit this game?");

            confirmQuitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmQuitMessageBox, ControllingPlayer);
        }

        /// <summary>
        /// Only the level that matches onLevel is reset; an onLevel outside 1 to 7 resets nothing
        /// but still closes the menu.
        /// </summary>
        void RestartLevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            
                if (ScreenManager.onLevel == 1)
                    ScreenManager.level1.reset();

                if (ScreenManager.onLevel == 2)
                    ScreenManager.level2.reset();

                if (ScreenManager.onLevel == 3)
                    ScreenManager.level3.reset();

                if (ScreenManager.onLevel == 4)
                    ScreenManager.level4.reset();

                if (ScreenManager.onLevel == 5)
                    ScreenManager.level5.reset();

                if (ScreenManager.onLevel == 6)
                    ScreenManager.level6.reset();

                if (ScreenManager.onLevel == 7)
                    ScreenManager.level7.reset();

                // Closing the menu after the reset returns play straight to the restarted level.
                OnCancel(sender, e);
            
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This resets the current level and
        /// flags it as abandoned before closing the pause menu.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {

            // The quit path resets the level too, so a later visit starts fresh.
            if (ScreenManager.onLevel == 1)
                ScreenManager.level1.reset();
            
            if (ScreenManager.onLevel == 2)
                ScreenManager.level2.reset();
            
            if (ScreenManager.onLevel == 3)
                ScreenManager.level3.reset();
            
            if (ScreenManager.onLevel == 4)
                ScreenManager.level4.reset();
            
            if (ScreenManager.onLevel == 5)
                ScreenManager.level5.reset();
            
            if (ScreenManager.onLevel == 6)
                ScreenManager.level6.reset();

            if (ScreenManager.onLevel == 7)
                ScreenManager.level7.reset();

            // The flag is set before ExitScreen so whatever reads abandonLevel sees it once the
            // menu has closed.
            ScreenManager.abandonLevel = true;
            ExitScreen();
        }





        /// <summary>
        /// Draws the pause menu screen. This darkens down the gameplay screen
        /// that is underneath us, and then chains to the base MenuScreen.Draw.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Two thirds of the transition alpha dims the game behind the menu without hiding it.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);

            base.Draw(gameTime);
        }
    }
}
