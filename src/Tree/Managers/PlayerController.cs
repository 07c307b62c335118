using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Tree.Managers
{
    /// <summary>
    /// This class is used to store the state of the player's controller.
    /// Currently it stores basic inputs.
    /// </summary>
    public class PlayerController
    {
        /// <summary>
        /// A flag indicating whether or not the player should use the mouse.
        ///</summary>
        public static bool useMouse = true;

        /// <summary>
        /// A variable relating to the sensitivity of the mouse, allowing it to
        /// be easily changed.
        ///</summary>
        public static float mouseSensitivity = .5f;

        /// <summary>
        /// Exposes the mouse sensitivity for external use.
        /// </summary>
        public static float MouseSensitivity
        {
            get
            {
                return mouseSensitivity;
            }
            set
            {
                mouseSensitivity = value;
            }
        }

        /// <summary>
        /// Sets the lower frequency vibration of the controller.
        /// </summary>
        public float vibrationLowFreq;

        /// <summary>
        /// Sets the higher frequency vibration of the controller.
        /// </summary>
        public float vibrationHighFreq;

        /// <summary>
        /// Variable that detects whether the left trigger is pressed.
        /// </summary>
        public byte leftTrigger;

        /// <summary>
        /// Variable that detects whether the right trigger is pressed.
        /// </summary>
        public byte rightTrigger;

        /// <summary>
        /// Variable that detects whether the left thumbstick was moved along
        /// the X axis.
        /// </summary>
        public byte leftStickX;

        /// <summary>
        /// Variable that detects whether the left thumbstick was moved along
        /// the Y axis.
        /// </summary>
        public byte leftStickY;

        /// <summary>
        /// Variable that detects whether the right thumbstick was moved along
        /// the X axis.
        /// </summary>
        public byte rightStickX;

        /// <summary>
        /// Variable that detects whether the right thumbstick was moved along
        /// the Y axis.
        /// </summary>
        public byte rightStickY;

        /// <summary>
        /// Variable that detects whether the B button has been pressed.
        /// </summary>
        public byte bButton;

        /// <summary>
        /// Variable that detects whether the A button has been pressed.
        /// </summary>
        public byte aButton;

        /// <summary>
        /// Variable that detects whether the X button has been pressed.
        /// </summary>
        public byte xButton;

        /// <summary>
        /// Variable that detects whether the Y button has been pressed.
        /// </summary>
        public byte yButton;

        /// <summary>
        /// Variable that detects whether the Back button has been pressed.
        /// </summary>
        public byte backButton;

        /// <summary>
        /// Variable that detects whether the Start button has been pressed.
        /// </summary>
        public byte startButton;

        /// <summary>
        /// Variable that detects whether the left shoulder button has been 
        /// pressed.
        /// </summary>
        public byte leftShoulder;

        /// <summary>
        /// Variable that detects whether the right shoulder button has been 
        /// pressed.
        /// </summary>
        public byte rightShoulder;

        /// <summary>
        /// Variable that detects whether the d-pad up button has been pressed.
        /// </summary>
        public byte dPadUp;

        /// <summary>
        /// Variable that detects whether the d-pad down button has been 
        /// pressed.
        /// </summary>
        public byte dPadDown;

        /// <summary>
        /// Variable that detects whether the d-pad left button has been 
        /// pressed.
        /// </summary>
        public byte dPadLeft;

        /// <summary>
        /// Variable that detects whether the d-pad right button has been 
        /// pressed.
        /// </summary>
        public byte dPadRight;

        /// <summary>
        /// Variable that detects whether the left thumbstick has been pressed.
        /// </summary>
        public byte leftThumbstickPress;

        /// <summary>
        /// Variable that detects whether the right thumbstick has been pressed.
        /// </summary>
        public byte rightThumbstickPress;

        /// <summary>
        /// An array of all of the booleans. written this way so that future
        /// parts of the game can easily use them as a list, but also as
        /// individual entities stored within.
        ///</summary>
        public float[] controllerItem = new float[20];

        /// <summary>
        /// An array of the timers for the button, as opposed to the state of
        /// those buttons.
        ///</summary>
        public float[] controllerTimer = new float[20];

        /// <summary>
        /// Variable that detects whether a player has anything plugged in and
        /// should be read from or not. Implimentation is ugly, but effecient
        /// given time constraints.
        ///</summary>
        public bool playerActive = true;

        /// <summary>
        /// Tracked mouse positions, starting at the center of the screen.
        ///</summary>
        private Vector2[] mouseMomentum = new Vector2[5];

        

        /// <summary>
        /// The PlayerIndex for the player controller.
        /// </summary>
        PlayerIndex playerIndex;

        /// <summary>
        /// Exposes the PlayerIndex for external use.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get
            {
                return playerIndex;
            }
        }

        /// <summary>
        /// Initializes the PlayerController and sets the PlayerIndex. Also
        /// initializes object booleans for accessing within the array of
        /// booleans.
        /// </summary>
        /// <param name="playerIndex">
        /// This is the index of the player in the game and controller that's
        /// being associated with them.
        /// </param>
        public PlayerController(PlayerIndex playerIndex)
        {
            this.playerIndex = playerIndex;

            // These bytes are slots in controllerItem and controllerTimer. There are 20 of them,
            // 0x0 to 0x13, which matches both array lengths.
            startButton = 0x0;
            backButton = 0x1;

            rightStickX = 0x2;
            rightStickY = 0x3;
            leftStickX = 0x4;
            leftStickY = 0x5;

            rightTrigger = 0x6;
            leftTrigger = 0x7;

            leftShoulder = 0x8;
            rightShoulder = 0x9;

            leftThumbstickPress = 0xA;
            rightThumbstickPress = 0xB;

            aButton = 0xC;
            bButton = 0xD;

            xButton = 0xE;
            yButton = 0xF;

            dPadUp = 0x10;
            dPadDown = 0x11;
            dPadLeft = 0x12;
            dPadRight = 0x13;

            // Every tracked mouse position starts at the screen centre.
            for (int i = 0; i < mouseMomentum.Length; ++i)
                mouseMomentum[i] = new Vector2(Tree.List.Environment.
                    LevelBorders.halfScreenWidth, Tree.List.Environment.
                    LevelBorders.halfScreenHeight);
        }

        /// <summary>
        /// Controls each individual button pressed and sets that
        /// equal to its property in the controller state.
        /// </summary>
        /// <returns>
        /// Returns whether or not the controller can be connected
        /// </returns>
        public bool ReadController(GameTime gameTime)
        {
            // this function proved to be the least brittle, and the 
            // most intuative to help find errors with associating
            // components of the controller form this point without
            // reordering the bit map.

            bool read;

            // Connection is checked on this snapshot, but the buttons below are read from fresh
            // GetState calls, so they may come from a later poll.
            GamePadState state = GamePad.GetState(playerIndex);

            if (state.IsConnected)
            {
                // ButtonState casts to 0 when released and 1 when pressed.
                controllerItem[aButton] = (byte)
                    GamePad.GetState(playerIndex).Buttons.A;
                controllerItem[bButton] = (byte)
                    GamePad.GetState(playerIndex).Buttons.B;

                controllerItem[backButton] = (byte)
                    GamePad.GetState(playerIndex).Buttons.Back;
                controllerItem[startButton] = (byte)
                    GamePad.GetState(playerIndex).Buttons.Start;

                controllerItem[leftShoulder] = (byte)
                    GamePad.GetState(playerIndex).Buttons.LeftShoulder;
                controllerItem[rightShoulder] = (byte)
                    GamePad.GetState(playerIndex).Buttons.RightShoulder;

                controllerItem[xButton] = (byte)
                    GamePad.GetState(playerIndex).Buttons.X;
                controllerItem[yButton] = (byte)
                    GamePad.GetState(playerIndex).Buttons.Y;

                controllerItem[dPadDown] = (byte)
                    GamePad.GetState(playerIndex).DPad.Down;
                controllerItem[dPadUp] = (byte)
                    GamePad.GetState(playerIndex).DPad.Up;
                controllerItem[dPadLeft] = (byte)
                    GamePad.GetState(playerIndex).DPad.Left;
                controllerItem[dPadRight] = (byte)
                    GamePad.GetState(playerIndex).DPad.Right;

                controllerItem[leftThumbstickPress] = (byte)
                    GamePad.GetState(playerIndex).Buttons.LeftStick;
                controllerItem[rightThumbstickPress] = (byte)
                    GamePad.GetState(playerIndex).Buttons.RightStick;

                // Sticks are stored as floats from -1 to 1 and triggers from 0 to 1, which is why
                // controllerItem holds floats.
                controllerItem[leftStickX] = 
                    GamePad.GetState(playerIndex).ThumbSticks.Left.X;
                controllerItem[leftStickY] = 
                    GamePad.GetState(playerIndex).ThumbSticks.Left.Y;
                controllerItem[rightStickX] = 
                    GamePad.GetState(playerIndex).ThumbSticks.Right.X;
                controllerItem[rightStickY] = 
                    GamePad.GetState(playerIndex).ThumbSticks.Right.Y;

                controllerItem[rightTrigger] = 
                    GamePad.GetState(playerIndex).Triggers.Right;
                controllerItem[leftTrigger] = 
                    GamePad.GetState(playerIndex).Triggers.Left;

                // activate the controller
                GamePad.SetVibration(
                    playerIndex,
                    vibrationLowFreq,
                    vibrationHighFreq);

                read = true;    // read from the controller without error
            }
            
            else
            {
                // Keyboard input is read, but the method still reports false, so callers see the
                // pad as disconnected.
                read = false;

                KeyboardState keyState = Keyboard.GetState();

                // Shift holds the left shoulder down.
                if(keyState.IsKeyDown(Keys.LeftShift)
                   || keyState.IsKeyDown(Keys.RightShift))
                {
                    controllerItem[leftShoulder] = 1;
                }
                else
                {
                    controllerItem[leftShoulder] = 0;
                }
                // Up takes priority over down and left over right; with neither held the axis
                // returns to 0.
                if(keyState.IsKeyDown(Keys.W) 
                   || keyState.IsKeyDown(Keys.Up))
                {
                    controllerItem[leftStickY] = 1;
                }
                else if(keyState.IsKeyDown(Keys.S) 
                   || keyState.IsKeyDown(Keys.Down))
                {
                    // The Y axis follows the gamepad sign, with positive meaning up.
                    controllerItem[leftStickY] = -1;
                }
                else
                {
                    controllerItem[leftStickY] = 0;
                }

                if(keyState.IsKeyDown(Keys.A) 
                   || keyState.IsKeyDown(Keys.Left))
                {
                    controllerItem[leftStickX] = -1;
                }
                else if(keyState.IsKeyDown(Keys.D) 
                   || keyState.IsKeyDown(Keys.Right))
                {
                    controllerItem[leftStickX] = 1;
                }
                else
                {
                    controllerItem[leftStickX] = 0;
                }

                if(keyState.IsKeyDown(Keys.LeftShift))
                {
                    controllerItem[leftTrigger] = 1;
                }
                else
                {
                    controllerItem[leftTrigger] = 0;
                }

                if(keyState.IsKeyDown(Keys.RightShift))
                {
                    controllerItem[rightTrigger] = 1;
                }
                else
                {
                    controllerItem[rightTrigger] = 0;
                }

                if(keyState.IsKeyDown(Keys.Escape))
                {
                    controllerItem[backButton] = 1;
                }
                else
                {
                    controllerItem[backButton] = 0;
                }

                // E stands in for pressing the right thumbstick. Keyboard buttons not set here
                // keep their last value.
                if(keyState.IsKeyDown(Keys.E))
                {
                    controllerItem[rightThumbstickPress] = 1;
                }
                else
                {
                    controllerItem[rightThumbstickPress] = 0;
                }
            }

            // playerActive mirrors gamepad connection only, so a keyboard player shows as
            // inactive.
            playerActive = read;

            return read;
        }
    }
}
