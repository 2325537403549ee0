/*
 * Keeps two frames of keyboard and pad state for four player slots so that a press can be told
 * from a hold. Update must run once per frame before any query: it moves the current states into
 * the last ones, then reads the devices again and copies the one keyboard state into every slot.
 * The press queries compare the two frames. IsNew tries a key and then a button, and the menu and
 * pause queries are built on it.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Puddle.ScreenSystem
{
    /// <summary>
    /// Current and previous keyboard and pad states of the four players
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Slots are indexed 0 to 3 and cast straight to PlayerIndex, so the arrays and loops rely
        /// on this matching the four PlayerIndex values.
        /// </summary>
        public const int MaxInputs = 4;

        #region Properties

        /// <summary>
        /// One state per slot. Before the first Update every entry is the default state with
        /// nothing pressed, so a key already held at startup reads as new on the first frame.
        /// </summary>
        public KeyboardState[] CurrentKeyboardStates { get; private set; }
        public KeyboardState[] LastKeyboardStates { get; private set; }
        public GamePadState[] CurrentGamePadStates { get; private set; }
        public GamePadState[] LastGamePadStates { get; private set; }

        /// <summary>
        /// Whether a pad has ever been plugged in for each player
        /// </summary>
        public bool[] GamePadWasConnected { get; private set; }

        #endregion

        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            LastKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];
            GamePadWasConnected = new bool[MaxInputs];
        }

        /// <summary>
        /// Reads the devices; the keyboard counts for every player
        /// </summary>
        public void Update()
        {
            KeyboardState keyboard = Keyboard.GetState();
            for (int i = 0; i < MaxInputs; i++)
            {
                // Shifting before reading is what makes a press last one frame. Enter held over
                // two updates reads down after up on the first, a new press, and down after down
                // on the second, not new.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];
                // The same keyboard state goes to all four slots, so a key press matches whichever
                // slot is checked first.
                CurrentKeyboardStates[i] = keyboard;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
                // The |= keeps the flag true after the pad is unplugged.
                GamePadWasConnected[i] |= CurrentGamePadStates[i].IsConnected;
            }
        }

        /// <summary>
        /// Whether a key went down this frame, for the given player or (null) any player, and which one
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Slots are tried from 0 to 3 and the first match wins, so with a null
            // controllingPlayer a keyboard press always reports PlayerIndex.One.
            for (int i = 0; i < MaxInputs; i++)
            {
                playerIndex = (PlayerIndex)i;
                if ((controllingPlayer == null || controllingPlayer == playerIndex) &&
                    CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key))
                    return true;
            }
            // The out value must still be set when nothing matched, so it falls back to the
            // controlling player, or to One when any player was allowed.
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// Whether a pad button went down this frame, as IsNewKeyPress
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                playerIndex = (PlayerIndex)i;
                if ((controllingPlayer == null || controllingPlayer == playerIndex) &&
                    CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                    return true;
            }
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return false;
        }

        /// <summary>
        /// If the key test fails, the button test runs and overwrites playerIndex, so the out value
        /// comes from whichever test matched, or from the fallback.
        /// </summary>
        private bool IsNew(Keys key, Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(key, controllingPlayer, out playerIndex) || IsNewButtonPress(button, controllingPlayer, out playerIndex);
        }

        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Takes Enter or A, then Space or Start. Start is also IsPauseGame's button, so a
            // screen that checks both sees one press as both.
            return IsNew(Keys.Enter, Buttons.A, controllingPlayer, out playerIndex) || IsNew(Keys.Space, Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Takes Escape or B, or the Back button, which has no key paired with it.
            return IsNew(Keys.Escape, Buttons.B, controllingPlayer, out playerIndex) || IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // LeftThumbstickUp is tested as a button, so the stick counts only on the frame it
            // first reads as down.
            return IsNew(Keys.Up, Buttons.DPadUp, controllingPlayer, out playerIndex) || IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNew(Keys.Down, Buttons.DPadDown, controllingPlayer, out playerIndex) || IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape or Start
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // Escape is also IsMenuCancel's key, so one press can serve both where a screen checks
            // the two.
            return IsNew(Keys.Escape, Buttons.Start, controllingPlayer, out playerIndex);
        }
    }
}
