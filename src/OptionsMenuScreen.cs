/*
 * Menu screen that toggles inverted up/down and cycles through four control styles, showing help
 * text for the current style or a full-screen map. The choices live in static fields, so they
 * survive when the screen is closed and reopened, and they are also pushed to the ScreenManager
 * for the game to read. Left and right on an entry route through the entries' Selected handlers,
 * which update the state and then rebuild the entry captions.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace JoustingGame
{
    class OptionsMenuScreen : MenuScreen
    {
        MenuEntry invertMenuEntry;
        
        enum Ungulate
        {
            BactrianCamel,
            Dromedary,
            Llama,
        }
        /// <summary>
        /// invert starts on and ControlStyle at 1; ControlStyle must stay within 1 to 4 because
        /// Draw indexes controlDescriptions with ControlStyle - 1.
        /// </summary>
        static bool invert = true;
        static int ControlStyle = 1;

        MenuEntry controlStyleMenuEntry;

        /// <summary>
        /// One description per control style, in ControlStyle order from 1 to 4.
        /// </summary>
        string[] controlDescriptions = {
            "Left stick moves knight left/right," +
            "\nRight sick controls the current angle of the lance" +
            "\n\nEither Button A or Right Trigger can be used to shoot" +
            "\n\nIn all menus: A or 'start' to select, B or 'back' to cancel/go back",

            "Left stick moves knight left/right," +
            "\nRight sick changes the lance angle like in an FPS" +
            "\n\nEither Button A or Right Trigger can be used to shoot" +
            "\n\nIn all menus: A or 'start' to select, B or 'back' to cancel/go back",

            "Left stick moves knight left/right as well as controlling the \ncurrent angle of the lance" +
            "\n\nEither Button A or Right Trigger can be used to shoot" +
            "\n\nIn all menus: A or 'start' to select, B or 'back' to cancel/go back",
            
            "Right stick moves knight left/right as well as controlling the \ncurrent angle of the lance" +
            "\n\nEither Button A or Right Trigger can be used to shoot" +
            "\n\nIn all menus: A or 'start' to select, B or 'back' to cancel/go back"
            
            };
        /// <summary>
        /// When true, Draw shows the map texture over the whole viewport instead of the controls
        /// text.
        /// </summary>
        public bool showMap =false;
        Texture2D map;
        string controlStyleText="";

        public OptionsMenuScreen()
		    : base("Controls")
        {
            invertMenuEntry = new MenuEntry(string.Empty);
            controlStyleMenuEntry = new MenuEntry(string.Empty);
            // Captions are built from the static state, so a reopened screen shows the earlier
            // choices.
            SetMenuEntryText();

            MenuEntry back = new MenuEntry("Back");
            
            invertMenuEntry.Selected += invertMenuEntrySelected;
            controlStyleMenuEntry.Selected += ControlStyleMenuEntrySelected;
            back.Selected += OnCancel;
            
            // Only these two entries are listed, which is why HandleInput wraps the selection
            // between indices 0 and 1.
            MenuEntries.Add(invertMenuEntry);
            MenuEntries.Add(controlStyleMenuEntry);
        }


        void SetMenuEntryText()
        {
            invertMenuEntry.Text = "Invert up/down : " + (invert ? "on" : "off");
            // A value outside 1 to 4 leaves the previous caption in place.
            if (ControlStyle == 1)
                controlStyleText = "Alderman";
            if (ControlStyle == 2)
                controlStyleText = "Shooter";
            if (ControlStyle == 3)
                controlStyleText = "Single Stick (left)";
            if (ControlStyle == 4)
                controlStyleText = "Single Stick (right)";

            controlStyleMenuEntry.Text = "Control Style: " + controlStyleText;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            map = ScreenManager.Game.Content.Load<Texture2D>("textures\\map2");
        }
        
        public override void HandleInput(InputState input)
        {
            if (input.IsMenuUp(ControllingPlayer))
            {
                // Wraps around: up from 0 goes to 1, and down from 1 goes to 0.
                selectedEntry--;
                if (selectedEntry < 0)
                    selectedEntry = 1;
            }

            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;
                if (selectedEntry >= 2)
                    selectedEntry = 0;
            }

            if (input.IsMenuRight(ControllingPlayer))
            {
                if (selectedEntry == 0)
                {
                    // The invert entry is a toggle, so left and right do the same thing.
                    invertMenuEntry.OnSelectEntry(ControllingPlayer.Value);
                }

                if (selectedEntry == 1)
                    controlStyleMenuEntry.OnSelectEntry(ControllingPlayer.Value);
            }

            if (input.IsMenuLeft(ControllingPlayer))
            {
                if (selectedEntry == 0)
                {
                    invertMenuEntry.OnSelectEntry(ControllingPlayer.Value);
                }

                if (selectedEntry == 1)
                {
                    // Left subtracts 2 before the handler adds 1, a net step of -1; for example
                    // from 1, 1 - 2 = -1, the handler adds 4 to get 3 and then 1 to get 4,
                    // wrapping to the last style.
                    ControlStyle -= 2;
                    controlStyleMenuEntry.OnSelectEntry(ControllingPlayer.Value);
                }
 
            }
 
            PlayerIndex playerIndex;

            // A or Start can be used to select an item from the list.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Select runs the base class handling for the highlighted index.
                OnSelectEntry(selectedEntry, playerIndex);
            }
                // B or Back can be used to cancel the menu.
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }
        

        void invertMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            invert = !invert;
            // invert drives the caption, and ScreenManager.invertControls is toggled alongside it
            // for the game.
            ScreenManager.invertControls = !ScreenManager.invertControls;
            SetMenuEntryText();

        }

        void ControlStyleMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Undoes the -2 of a left press by lifting values below 1 by four; a right press skips
            // this and only adds one.
            if (ControlStyle < 1)
            {
                ControlStyle += 4;
            }
            ControlStyle++;
            // Past 4 wraps to 1, so right cycles 1, 2, 3, 4, 1.
            if (ControlStyle > 4 ) ControlStyle = 1;
            // Published to the ScreenManager so gameplay can read the chosen style.
            ScreenManager.controlStyle = ControlStyle;
            SetMenuEntryText();
        }


        public override void Draw(GameTime gameTime)
        {
            if (showMap)
            {
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Rectangle fullscreen =
                    new Rectangle(0, 0, viewport.Width, viewport.Height);

                SpriteBatch spriteBatchB = ScreenManager.SpriteBatch;

                spriteBatchB.Begin(SpriteBlendMode.AlphaBlend);

                spriteBatchB.Draw(map, fullscreen, Color.White);

                spriteBatchB.End();

            }
            else
            {
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

                SpriteBatch spriteBatchB = ScreenManager.SpriteBatch;

                spriteBatchB.Begin(SpriteBlendMode.AlphaBlend);

                
                // The text starts an eighth of the way across and a third of the way down the
                // viewport.
                spriteBatchB.DrawString(ScreenManager.Font,
                    controlDescriptions[ControlStyle-1],
                    new Vector2(viewport.Width/8, viewport.Height /3), Color.Black);
                spriteBatchB.End();

            }
            base.Draw(gameTime);

        }
    }
}
