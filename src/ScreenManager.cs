#region Using Statements
using System.Threading;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace JoustingGame
{
    /// <summary>
    /// The screen manager is a component which manages one or more GameScreen
    /// instances. It maintains a stack of screens, calls their Update and Draw
    /// methods at the appropriate times, and automatically routes input to the
    /// topmost active screen.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        SpriteBatch spriteBatch;
        SpriteFont font;
        Texture2D blankTexture;

        bool isInitialized;

        bool traceEnabled;
        public int onLevel;
        public Level1 level1;
        public Level2 level2;
        public Level3 level3;
        public Level4 level4;
        public Level5 level5;
        public Level6 level6;
        public Level7 level7;
        public Thread loader1;
        public modelKit models;
        public PlayerIndex controllingPlayer;

        #endregion

        #region Properties

        /// <summary>
        /// A default SpriteBatch shared by all the screens. This saves
        /// each screen having to bother creating their own local instance.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }


        /// <summary>
        /// A default font shared by all the screens. This saves
        /// each screen having to bother loading their own local copy.
        /// </summary>
        public SpriteFont Font
        {
            get { return font; }
        }


        /// <summary>
        /// If true, the manager prints out a list of all the screens
        /// each time it is updated. This can be useful for making sure
        /// everything is being added and removed at the right times.
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }



        private SoundEffect song;
        public SoundEffectInstance songPlayer;
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        private InputState input = new InputState();

        public bool abandonLevel = false;
        public bool isLoaded = false;
        public bool isLoadedT = false; //tutorial
        public bool isLoaded1 = false;
        public bool isLoaded2 = false;
        public bool isLoaded3 = false;
        public bool isLoaded4 = false;
        public bool isLoaded5 = false;
        public bool isLoaded6 = false;
        public bool isLoaded7 = false;
        public bool modelsLoaded = false;
        public bool notPaused = true;
        public bool invertControls = true;
        public int controlStyle = 1;
        public bool isTrialMode;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
        }


        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            isInitialized = true;
        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {
            // An Xbox 360 framework call. The main thread is pinned to hardware thread 1 and the
            // loader to thread 3, so loading does not share a hardware thread with update and
            // draw.
            Thread.CurrentThread.SetProcessorAffinity(new int[] { 1 });
            // Load content belonging to the screen manager.
            ContentManager content = Game.Content;

            // Order matters here. The shared model kit must load before any level, since levels
            // take it by reference. Only levels 3 and 1 load their content on this thread; the
            // others are only constructed. isLoaded is set last, so it becomes true only after
            // everything above has finished. The flags are written from this thread and read by
            // whoever polls them.
            loader1 = new Thread(delegate()
            {
                Thread.CurrentThread.SetProcessorAffinity(new int[] {3});
                level3 = new Level3(Game);
                models = new modelKit(Game);
                modelsLoaded = models.loadModels();
                isLoaded3 = level3.loadContent(ref models);
                level1 = new Level1(Game);
                isLoaded1 = level1.loadContent(ref models);
                level2 = new Level2(Game);
                level4 = new Level4(Game);
                level5 = new Level5(Game);
                level6 = new Level6(Game);
                level7 = new Level7(Game);
                isLoaded = true;
            }
            );

            // Started before the menu font, textures and song load, so level loading overlaps the
            // rest of this method and the first screens.
            // The sprite batch is made before the loader starts: MonoGame's effect cache, which
            // both threads' sprite batches fill, is not safe to fill from two threads at once.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            loader1.Start();
            font = content.Load <SpriteFont>("menufont");
            blankTexture = content.Load<Texture2D>("blank");
            song = content.Load<SoundEffect>(@"sounds\aldermanTake2");
            
            // Created and set to loop, but not played here.
            songPlayer = song.CreateInstance();
            songPlayer.IsLooped = true;

            
            // Tell each of the screens to load their content.
            foreach (GameScreen screen in screens)
            {
                // Screens added before the manager initialized, such as those from Game1's
                // constructor, get their content loaded here.
                screen.LoadContent();
            }
        }


        /// <summary>
        /// Unload your graphics content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Tell each of the screens to unload their content.
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }


        #endregion

        #region Update and Draw

        /// <summary>
        /// Allows each screen to run logic.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read every update so that a change in license state takes effect without a restart.
            isTrialMode = Guide.IsTrialMode;
            // Read the keyboard and gamepad.
            

            base.Update(gameTime);

            input.Update();
            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is inactive, no screen receives input this update.
            bool otherScreenHasFocus = !base.Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Screens are processed from the top of the stack down, and the last one added is
                // on top.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.Active || screen.ScreenState == ScreenState.TransitionOn)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);

                        // Only the topmost active screen handles input each update.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }


        /// <summary>
        /// Logs a text fingerprint of the currently active screens.
        /// </summary>
        void TraceScreens()
        {
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }


        /// <summary>
        /// Tells each screen to draw itself.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Drawn from bottom to top, so later screens overlay earlier ones.
            foreach (GameScreen screen in screens)
            {
                if (screen.ScreenState == ScreenState.Hidden)
                    continue;

                screen.Draw(gameTime);
            }
        }


        #endregion

        #region Public Methods


        /// <summary>
        /// Adds a new screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                // Before Initialize, loading waits for LoadContent, which loads every listed
                // screen.
                screen.LoadContent();
            }

            screens.Add(screen);
        }


        /// <summary>
        /// Removes a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                screen.UnloadContent();
            }
            screens.Remove(screen);
            // Dropping it from the pending list as well stops a screen removed during Update from
            // being updated later in the same pass.
            screensToUpdate.Remove(screen);
        }


        /// <summary>
        /// Expose an array holding all the screens. We return a copy rather
        /// than the real master list, because screens should only ever be added
        /// or removed using the AddScreen and RemoveScreen methods.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            // alpha is cast to byte and must stay within 0-255. 0 leaves the frame unchanged, 128
            // darkens it by about half, and 255 is fully black.
            spriteBatch.Draw(blankTexture,
                             new Rectangle(0, 0, viewport.Width, viewport.Height),
                             new Color(0, 0, 0, (int)(byte)alpha));

            spriteBatch.End();
        }
        #endregion
    }
}
