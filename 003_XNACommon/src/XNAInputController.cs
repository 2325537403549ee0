/*
 * Polls the keyboard and four gamepads on each Update and turns them into hold times and analog
 * values for each player. It keeps a copy of the previous frame, so callers can detect presses as
 * edges. Each Update first copies this frame's values into the last-frame arrays and then refills
 * this frame from the devices, so queries made between Updates compare two consecutive polls.
 * Keyboard keys count only for player 0 and merge with pad 0's buttons. The same loop advances
 * each player's rumble, which fades linearly over the time given to RumblePad.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;



namespace XNACommon
{
    public class XNAInputController
    {
        /// <summary>
        /// Snapshot for one player, indexed by the enums below; the MAX members only size the
        /// arrays.
        /// </summary>
        public class XNAInputData
        {
            public enum InputDataButtons
            {
                DPAD_LEFT = 0,
                DPAD_RIGHT,
                DPAD_UP,
                DPAD_DOWN,
                BUTTON_A,
                BUTTON_X,
                BUTTON_B,
                BUTTON_Y,
                BUMPER_LEFT,
                BUMPER_RIGHT,
                BUTTON_START,
                BUTTON_BACK,
                BUTTON_MAX
            }

            public enum InputDataAnalogInputs
            {
                LEFT_ANALOG_X = 0,
                LEFT_ANALOG_Y,
                RIGHT_ANALOG_X,
                RIGHT_ANALOG_Y,
                LEFT_TRIGGER,
                RIGHT_TRIGGER,
                INPUT_MAX
            }

            /// <summary>
            /// Seconds each button has been held without a break; 0 means the button is up.
            /// </summary>
            public float[] mButtonsPressed;
            public float[] mAnalogValues;

            public XNAInputData()
            {
                mButtonsPressed = new float[(int)InputDataButtons.BUTTON_MAX];
                mAnalogValues = new float[(int)InputDataAnalogInputs.INPUT_MAX];
            }
        }
        /// <summary>
        /// Four entries each, indexed by player 0 to 3. The last-frame copy is what press detection
        /// compares against.
        /// </summary>
        private XNAInputData[] mPlayerInputDataThisFrame;
        private XNAInputData[] mPlayerInputDataLastFrame;

        /// <summary>
        /// Drives one pad's vibration, scaling the motor strengths set by ShakePad down linearly to
        /// zero over its duration.
        /// </summary>
        public class XNAPadRumble
        {
            private int mPlayerIndex;
            float mTime;
            float mRatio;
            float mCurrTime;
            float mLeftMotor;
            float mRightMotor;

            public XNAPadRumble(int playerIndex)
            {
                mPlayerIndex = playerIndex;
            }

            public void Stop()
            {
                GamePad.SetVibration((PlayerIndex)mPlayerIndex, 0.0f, 0.0f);
            }

            public void Update(float TimeElapsed)
            {
                // The ratio falls from 1 to 0. For example, after ShakePad(2, 1, 0.5), one second
                // later the ratio is 0.5, which gives motor values of 0.5 and 0.25.
                mCurrTime -= TimeElapsed;

                mRatio = mCurrTime / mTime;

                // Once the time runs out, Stop is called on every Update and sends zero vibration
                // each frame. Before any ShakePad both times are 0, so this branch is taken and
                // the ratio from the division by zero is never used.
                if (mCurrTime <= 0)
                {
                    Stop();
                }
                else
                {
                    GamePad.SetVibration((PlayerIndex)mPlayerIndex, mLeftMotor * mRatio, mRightMotor * mRatio);
                }

            }

            public void ShakePad(float Time, float LeftMotor, float RightMotor)
            {
                mLeftMotor = LeftMotor;
                mRightMotor = RightMotor;
                // Restarts the fade from full strength and replaces any rumble still running.
                mCurrTime = mTime = Time;
            }
        }
        XNAPadRumble[] mPadRumble;




        public XNAInputController()
        {
            mPlayerInputDataThisFrame = new XNAInputData[4];
            mPlayerInputDataLastFrame = new XNAInputData[4];
            mPadRumble                = new XNAPadRumble[4];

            for (int i = 0; i < 4; ++i)
            {
                mPlayerInputDataThisFrame[i] = new XNAInputData();
                mPlayerInputDataLastFrame[i] = new XNAInputData();
                mPadRumble[i] = new XNAPadRumble(i);
            }
        }

        private void UpdateButton(float timeStep, int playerIndex, KeyboardState keyboard, GamePadState pad, Keys keyboardKey, Buttons padButton, XNAInputData.InputDataButtons inputButton)
        {
            // The keyboard counts only for player 0; any player's own pad button counts.
            if ((playerIndex == 0 && keyboard.IsKeyDown(keyboardKey)) ||
                pad.IsButtonDown(padButton))
            {
                // Adds to the hold time. A frame step of 0 leaves it at 0, which wasButtonPressed
                // reads as still up.
                mPlayerInputDataThisFrame[playerIndex].mButtonsPressed[(int)inputButton] += timeStep;
            }
            else
            {
                // A release resets the hold time at once.
                mPlayerInputDataThisFrame[playerIndex].mButtonsPressed[(int)inputButton] = 0.0f;
            }
        }

        /// <summary>
        /// Must run before this frame's values are refilled. Otherwise both copies would match and
        /// no press edge would show.
        /// </summary>
        void updateLastFrameValues(int playerIndex)
        {
            for (int i = 0; i < (int)XNAInputData.InputDataButtons.BUTTON_MAX; ++i)
            {
                mPlayerInputDataLastFrame[playerIndex].mButtonsPressed[i] = mPlayerInputDataThisFrame[playerIndex].mButtonsPressed[i];
            }

            for (int i = 0; i < (int)XNAInputData.InputDataAnalogInputs.INPUT_MAX; ++i)
            {
                mPlayerInputDataLastFrame[playerIndex].mAnalogValues[i] = mPlayerInputDataThisFrame[playerIndex].mAnalogValues[i];
            }
        }

        private KeyboardState mKeyboardState;
        private KeyboardState mKeyboardStateLastFrame;
        public void Update(float timeStep)
        {
            // The raw keyboard states follow the same copy-then-read order;
            // wasKeyboardButtonPressed and wasKeyboardButtonHeld compare these two states.
            mKeyboardStateLastFrame = mKeyboardState;
            mKeyboardState = Keyboard.GetState();
            for (int i = 0; i < 4; ++i)
            {
                updateLastFrameValues(i);

                GamePadState currentState = GamePad.GetState((PlayerIndex)i);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.Left, Buttons.DPadLeft, XNAInputData.InputDataButtons.DPAD_LEFT);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.Right, Buttons.DPadRight, XNAInputData.InputDataButtons.DPAD_RIGHT);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.Up, Buttons.DPadUp, XNAInputData.InputDataButtons.DPAD_UP);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.Down, Buttons.DPadDown, XNAInputData.InputDataButtons.DPAD_DOWN);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.A, Buttons.A, XNAInputData.InputDataButtons.BUTTON_A);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.X, Buttons.X, XNAInputData.InputDataButtons.BUTTON_X);
                // Keyboard mapping: Z for B, S for Y, Q and E for the bumpers, Escape for Start
                // and F1 for Back.
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.Z, Buttons.B, XNAInputData.InputDataButtons.BUTTON_B);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.S, Buttons.Y, XNAInputData.InputDataButtons.BUTTON_Y);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.Q, Buttons.LeftShoulder, XNAInputData.InputDataButtons.BUMPER_LEFT);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.E, Buttons.RightShoulder, XNAInputData.InputDataButtons.BUMPER_RIGHT);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.Escape, Buttons.Start, XNAInputData.InputDataButtons.BUTTON_START);
                UpdateButton(timeStep, i, mKeyboardState, currentState, Keys.F1, Buttons.Back, XNAInputData.InputDataButtons.BUTTON_BACK);

                mPlayerInputDataThisFrame[i].mAnalogValues[(int)XNAInputData.InputDataAnalogInputs.LEFT_ANALOG_X] = currentState.ThumbSticks.Left.X;
                mPlayerInputDataThisFrame[i].mAnalogValues[(int)XNAInputData.InputDataAnalogInputs.LEFT_ANALOG_Y] = currentState.ThumbSticks.Left.Y;
                mPlayerInputDataThisFrame[i].mAnalogValues[(int)XNAInputData.InputDataAnalogInputs.RIGHT_ANALOG_X] = currentState.ThumbSticks.Right.X;
                mPlayerInputDataThisFrame[i].mAnalogValues[(int)XNAInputData.InputDataAnalogInputs.RIGHT_ANALOG_Y] = currentState.ThumbSticks.Right.Y;

                mPlayerInputDataThisFrame[i].mAnalogValues[(int)XNAInputData.InputDataAnalogInputs.LEFT_TRIGGER] = currentState.Triggers.Left;
                mPlayerInputDataThisFrame[i].mAnalogValues[(int)XNAInputData.InputDataAnalogInputs.RIGHT_TRIGGER] = currentState.Triggers.Right;

                // Rumble fades on the same time step as input, so it only moves forward while
                // Update is called.
                mPadRumble[i].Update(timeStep);
            }
        }


        public bool wasButtonPressed(XNAInputData.InputDataButtons button, int playerIndex)
        {
            if (!isPlayerIndexValid(playerIndex))
            {
                return false;
            }

            // True only on the first frame a button is down: it is held this frame and had no hold
            // time last frame.
            return mPlayerInputDataThisFrame[playerIndex].mButtonsPressed[(int)button] > 0.0f && mPlayerInputDataLastFrame[playerIndex].mButtonsPressed[(int)button] == 0.0f;
        }

        public bool wasKeyboardButtonPressed(Keys key)
        {
            return mKeyboardState.IsKeyDown(key) && !mKeyboardStateLastFrame.IsKeyDown(key);
        }

        public bool wasKeyboardButtonHeld(Keys key)
        {
            return mKeyboardState.IsKeyDown(key) && mKeyboardStateLastFrame.IsKeyDown(key);
        }

        
        /// <summary>
        /// Compares the hold time in seconds. With moreThanDuration 0.5, it turns true once the
        /// button has been held past half a second and stays true until release.
        /// </summary>
        public bool wasButtonHeld(XNAInputData.InputDataButtons button, int playerIndex, float moreThanDuration)
        {
            if (!isPlayerIndexValid(playerIndex))
            {
                return false;
            }

            return mPlayerInputDataThisFrame[playerIndex].mButtonsPressed[(int)button] > moreThanDuration;
        }

        public float getButtonHeldDuration(XNAInputData.InputDataButtons button, int playerIndex)
        {
            if (!isPlayerIndexValid(playerIndex))
            {
                return 0.0f;
            }

            return mPlayerInputDataThisFrame[playerIndex].mButtonsPressed[(int)button];
        }


        // Returns the raw analog buttons
        public float getAnalogValue(XNAInputData.InputDataAnalogInputs analogInput, int playerIndex)
        {
            if (!isPlayerIndexValid(playerIndex))
            {
                return 0.0f;
            }

            return mPlayerInputDataThisFrame[playerIndex].mAnalogValues[(int)analogInput];
        }

        /**
         * Returns true when the specified analog input is activated to the specified 
         * level. The input must go from below the specified required input level 
         * to above the required input level for this to be true.
         * 
	     * Negative values go from -1 to 0 and positive values go from 0 to 1. To activate a
	     * positive value above 0.5, use requiredInputLevel=0.5. To activate a negative
	     * non-zero value, use requiredInputLevel=-0.001.
         */
        public bool wasAnalogInputPressed(XNAInputData.InputDataAnalogInputs analogInput, int playerIndex, float requiredInputLevel)
        {
            if (!isPlayerIndexValid(playerIndex))
            {
                return false;
            }

            if (requiredInputLevel < 0.0f)
            {
                // A negative level needs the value to cross downward past it: with -0.5, a last
                // value of -0.3 and a current value of -0.6 give true. Both comparisons are
                // strict, so a value exactly at the level on either frame gives false.
                return mPlayerInputDataThisFrame[playerIndex].mAnalogValues[(int)analogInput] < requiredInputLevel && mPlayerInputDataLastFrame[playerIndex].mAnalogValues[(int)analogInput] > requiredInputLevel;
            }
            else
            {
                // With 0.5, a last value of 0.4 and a current value of 0.6 give true. On the next
                // frame the last value is 0.6, so the result turns false while the stick stays
                // held.
                return mPlayerInputDataThisFrame[playerIndex].mAnalogValues[(int)analogInput] > requiredInputLevel && mPlayerInputDataLastFrame[playerIndex].mAnalogValues[(int)analogInput] < requiredInputLevel;
            }
        }
        
        private bool isPlayerIndexValid(int index)
        {
            // Valid players are 0 to 3, which matches the four per-player arrays.
            return index >= 0 && index < 4;
        }


        public void RumblePad(int playerIndex,float time, float leftMotor, float rightMotor)
        {
            // Out-of-range players are ignored without any error.
            if (playerIndex >= 0 && playerIndex < mPadRumble.Length)
            {
                mPadRumble[playerIndex].ShakePad(time, leftMotor, rightMotor);
            }
        }

        public void StopRumble(int playerIndex)
        {
            if (playerIndex >= 0 && playerIndex < mPadRumble.Length)
            {
                mPadRumble[playerIndex].Stop();
            }
        }
    }
}
