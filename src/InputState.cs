/*
 * Reads every player's input into arrays indexed by (int)PlayerIndex, once a frame. Each Update
 * copies the current snapshot into the last one before reading new states, so every query compares
 * two frames. Update must run exactly once per frame before any query; a second call in the same
 * frame would make last equal current and hide every press. The menu helpers combine key and
 * button checks, and report through playerIndex which player matched.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Fishbowl
{
    /// <summary>
    /// Reads the keyboard and the pads of four players once a frame and keeps the last frame's
    /// states, so that a new press can be told from a held key.
    /// </summary>
    public class InputState
    {
        #region Fields

        /// <summary>
        /// Sizes every array and bounds the Update loop. The loop index is cast straight to
        /// PlayerIndex, so this must match the four PlayerIndex values.
        /// </summary>
        public const int MaxInputs = 4;

        /// <summary>
        /// Every keyboard slot holds the same snapshot, because Update copies one keyboard read
        /// into all four.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly GamePadState[] CurrentGamePadStates;

        /// <summary>
        /// Until the first Update these hold default structs.
        /// </summary>
        public readonly KeyboardState[] LastKeyboardStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// Whether each pad has been seen connected, so that pulling it out can pause the game.
        /// </summary>
        public readonly bool[] GamePadWasConnected;

        #endregion

        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            // Starts all false; Update only ever sets entries to true, never back.
            GamePadWasConnected = new bool[MaxInputs];
        }

        #region Public Methods

        public void Update()
        {
            // The one keyboard serves every player, as on a PC.
            KeyboardState keyboard = Keyboard.GetState();

            // Last must be filled before current is overwritten. With the order reversed, last
            // would equal current and no press would ever count as new.
            for (int i = 0; i < MaxInputs; i++)
            {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboard;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Stays true after the pad is pulled out, so a pad that is not connected now but
                // has this flag set has been unplugged.
                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }

        /// <summary>
        /// A key pressed this frame and not the last, by the given player or, when null, by any
        /// player, who is reported in playerIndex.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                            out PlayerIndex playerIndex)
        {
            // A given player is checked directly, using the enum value as the array index.
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) &&
                        LastKeyboardStates[i].IsKeyUp(key));
            }

            // With no player given, players One to Four are tried in order and the first match
            // stops the search. Because all slots share one keyboard, a new key press always
            // reports PlayerIndex.One. When nothing matches, playerIndex is left as Four, from the
            // last call.
            return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Two, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                    IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// The pad counterpart of IsNewKeyPress.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;

                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
            }

            // Pads are read separately, so this reports the first pad, in order, that pressed the
            // button.
            return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Two, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                    IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
        }

        /// <summary>
        /// playerIndex comes from whichever check matched first, in the order written.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            // Only the result is wanted, so the reporting player is discarded.
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Up, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            return IsNewKeyPress(Keys.Down, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Escape and Back also count as menu cancel, so one press can satisfy both checks.
            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        #endregion
    }
}
