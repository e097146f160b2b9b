#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace JoustingGame
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Latches the one-time menu rebuild in Update, so the entries are replaced once, not on
        /// every frame.
        /// </summary>
        bool upgradedToFull = false;

        public MainMenuScreen()
            : base("Main Menu")
        {

            // Create our menu entries.
            MenuEntry startCampainGameMenuEntry = new MenuEntry("Start Campaign");
            MenuEntry startTrialGameMenuEntry = new MenuEntry("Start Trial - (Level 3)");
            MenuEntry fullGameMenuEntry = new MenuEntry("Full Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Controls");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            // Hook up menu event handlers.
            startCampainGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            startTrialGameMenuEntry.Selected += TrialModeMenuEntrySelected;
            fullGameMenuEntry.Selected += FullGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            exitMenuEntry.Selected += OnExit;

            // Add entries to the menu.
            MenuEntries.Add(startTrialGameMenuEntry);
            MenuEntries.Add(fullGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Only levels already loaded are reset, so a new campaign starts every level it has
            // built from fresh state.
            if (ScreenManager.isLoaded1)
                ScreenManager.level1.reset();
            
            if (ScreenManager.isLoaded2)
                ScreenManager.level2.reset();
            
            if (ScreenManager.isLoaded3)
                ScreenManager.level3.reset();
            
            if (ScreenManager.isLoaded4)
                ScreenManager.level4.reset();
            
            if (ScreenManager.isLoaded5)
                ScreenManager.level5.reset();
            
            if (ScreenManager.isLoaded6)
                ScreenManager.level6.reset();
            
            if (ScreenManager.isLoaded7)
                ScreenManager.level7.reset();

            LoadingScreen.Load(
                ScreenManager,
                false,
                e.PlayerIndex,
                new GameLobby());
        }

        /// <summary>
        /// Event handler for when the Start Trial menu entry is selected.
        /// </summary>
        void TrialModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Trial always plays level 3, so it gets the player's controller, control style and
            // invert-Y setting before loading.
            ScreenManager.level3.activeController = ScreenManager.controllingPlayer;
            ScreenManager.level3.controlStyle = ScreenManager.controlStyle;
            ScreenManager.level3.invertY = ScreenManager.invertControls;
            ScreenManager.songPlayer.Stop();
            ScreenManager.onLevel = 3;

            TrialMode tM = new TrialMode();
            GameplayScreen g = new GameplayScreen();

            // Loads with the slow-loading flag set, adding the TrialMode screen and then the
            // gameplay screen.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, tM, g);
        }

        /// <summary>
        /// Event handler for when the Full Game menu entry is selected.
        /// </summary>
        void FullGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new TrialMode(), e.PlayerIndex);
        }
        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            OptionsMenuScreen temp = new OptionsMenuScreen();
            // Controls opened from the main menu hide the map.
            temp.showMap = false;
            ScreenManager.AddScreen(temp, e.PlayerIndex);
        }

        /// <summary>
        /// When the user cancels the main menu, go back to the press start screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Cancelling rebuilds the background and the press start screen through the loading
            // screen.
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new PressStartScreen());
        }

        /// <summary>
        /// Event handler for when the Exit menu entry is selected.
        /// </summary>
        void OnExit(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Brave bold Sir Robin, bravely run away?");

            confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

            ScreenManager.AddScreen(confirmExitMessageBox, null);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Exit waits until ScreenManager reports loaded. This blocks the calling thread,
            // polling every 100 ms.
            while (!ScreenManager.isLoaded)
            {
                System.Threading.Thread.Sleep(100);
            }

            ScreenManager.Game.Exit();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!upgradedToFull)
            {
                if (!ScreenManager.isTrialMode)
                {
                    // Four removals at index 0 clear the four entries the constructor listed; this
                    // count must match the constructor.
                    MenuEntries.RemoveAt(0);
                    MenuEntries.RemoveAt(0);
                    MenuEntries.RemoveAt(0);
                    MenuEntries.RemoveAt(0);
                    // New entries are built and their handlers hooked, giving the full menu:
                    // campaign, controls, exit.
                    MenuEntry startCampainGameMenuEntry = new MenuEntry("Start Campaign");
                    MenuEntry optionsMenuEntry = new MenuEntry("Controls");
                    MenuEntry exitMenuEntry = new MenuEntry("Exit");
                    MenuEntries.Add(startCampainGameMenuEntry);
                    MenuEntries.Add(optionsMenuEntry);
                    MenuEntries.Add(exitMenuEntry);
                    startCampainGameMenuEntry.Selected += PlayGameMenuEntrySelected;
                    optionsMenuEntry.Selected += OptionsMenuEntrySelected;
                    exitMenuEntry.Selected += OnExit;
                    upgradedToFull = true;
                }
            }
        }
    }
}
