/*
 * Keeps this update's and the previous update's keyboard and gamepad snapshots for four players,
 * and answers "newly pressed" questions by comparing the two. Update must run once per frame
 * before any query; a second call in the same frame copies current into last and hides every
 * press. The menu and pause questions are fixed sets of keys and buttons built on the two press
 * tests. When no controlling player is given, these tests try players One to Four in order and
 * report the first that matches.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace JoustingGame
{
    /// <summary>
    /// Reads the keyboard and four gamepads once per update and answers the menu and pause
    /// questions. A null controlling player means any player may answer, and the one who did is
    /// handed back.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Sizes every array below; slot i belongs to PlayerIndex i.
        /// </summary>
        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];

        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        /// <summary>
        /// Set once a pad is seen connected and never cleared here, so it stays true after the pad
        /// goes away.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        public void Update()
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                // The copy must come before the reads below, or last and current would match and
                // no press would ever show.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                // One keyboard serves every player.
                CurrentKeyboardStates[i] = Keyboard.GetState();
                // Each pad is read for its own player index.
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }

        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                  out PlayerIndex playerIndex)
        {
            // With a player named, only that player's pair of snapshots counts.
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentKeyboardStates[i].IsKeyDown(key) &&
                       LastKeyboardStates[i].IsKeyUp(key);
            }

            // Tries each player in turn. Every slot holds the same keyboard, so a key press with
            // no controlling player is always reported as PlayerIndex.One.
            for (int i = 0; i < MaxInputs; i++)
            {
                if (IsNewKeyPress(key, (PlayerIndex)i, out playerIndex))
                    return true;
            }
            // PlayerIndex.One here only fills the out parameter; the false result is what callers
            // test.
            playerIndex = PlayerIndex.One;
            return false;
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return CurrentGamePadStates[i].IsButtonDown(button) &&
                       LastGamePadStates[i].IsButtonUp(button);
            }

            // The lowest-numbered pad that newly pressed the button wins.
            for (int i = 0; i < MaxInputs; i++)
            {
                if (IsNewButtonPress(button, (PlayerIndex)i, out playerIndex))
                    return true;
            }
            playerIndex = PlayerIndex.One;
            return false;
        }

        /// <summary>Enter, Space, A or Start.</summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Short-circuits in this order, so playerIndex comes from the first test that
            // succeeds; each failed test still overwrites it.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>Escape, B or Back.</summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Escape and Back also count as pause keys below, so one press answers both questions
            // when both are asked.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            // The key, the directional pad or the left stick pushed that way each count;
            // IsAnyNewPress drops which player answered.
            return IsAnyNewPress(Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp, controllingPlayer);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            return IsAnyNewPress(Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown, controllingPlayer);
        }

        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            return IsAnyNewPress(Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft, controllingPlayer);
        }

        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            return IsAnyNewPress(Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight, controllingPlayer);
        }

        /// <summary>Escape, Back or Start.</summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // The same as cancel, except that Start takes B's place.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// True on a new press of any of the three for the given player, or for any player when
        /// null.
        /// </summary>
        bool IsAnyNewPress(Keys key, Buttons pad, Buttons stick, PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(key, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(pad, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(stick, controllingPlayer, out playerIndex);
        }
    }
}
