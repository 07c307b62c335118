/*
 * Wraps the four PlayerController objects, one per PlayerIndex, and keeps a list of the active
 * ones so that callers can treat them as a single input source. Reading a single button or axis
 * takes the first active controller's value, and writing one goes to every active controller.
 * ControllerItem sums a slot across all active controllers. GameModeController rebuilds the active
 * list through the activate and deactivate methods on mode changes, while LastActiveController
 * looks at all four controllers to find which one last gave input.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Tree.Managers {
    public class PlayerControllerAbstracter {
        /// <summary>
        /// Indexed by PlayerIndex value, so (int)player selects that player's controller.
        /// </summary>
        private PlayerController[] allControllers = new PlayerController[4];
        /// <summary>
        /// Order matters here: the byte properties read entry 0, which is the earliest-added active
        /// controller.
        /// </summary>
        private List<PlayerController> activeControllers = new List<PlayerController>();

        /// <summary>
        /// The controllerItem slots that PlayerController's constructor assigns. The buffered
        /// right trigger has no slot of its own and reads the right trigger's.
        /// </summary>
        public enum defController {
            /// <summary>
            /// Members count from 0 in declaration order, startButton 0 through dPadRight 19, so an
            /// int cast gives the controllerItem slot used by ControllerItem(int).
            /// </summary>
            startButton, backButton, rightStickX, rightStickY, leftStickX, leftStickY,
            rightTrigger, leftTrigger, leftShoulder, rightShoulder, leftThumbstickPress,
            rightThumbstickPress, aButton, bButton, xButton, yButton, dPadUp, dPadDown,
            dPadLeft, dPadRight, rightTriggerBuffered = rightTrigger
        }

        /// <summary>
        /// Creates one controller for each PlayerIndex from 0 to 3 and starts with all of them
        /// active.
        /// </summary>
        public PlayerControllerAbstracter() {
            for (int i = 0; i<allControllers.Length; i++) {
                allControllers[i] = new PlayerController((PlayerIndex)i);
            }
            ActivateAllPlayers();
        }

        /// <summary>
        /// Returns which by which player input is being read
        /// </summary>
        public PlayerIndex LastActiveController {
            // Scans all four controllers, active or not, in index order and keeps the last one
            // with any nonzero item, so the later index wins a tie. Example: if the players at
            // indexes 1 and 3 both have input, index 3 is returned. With no input anywhere,
            // PlayerIndex 0 is returned.
            get {
                PlayerIndex player = (PlayerIndex)0;
                float value;
                foreach (PlayerController controller in allControllers) {
                    foreach (float item in controller.controllerItem) {
                        value = item;
                        if (value != 0) {
                            player = controller.PlayerIndex;
                        }
                    }
                }

                return player;
            }
        }

        #region Player Management

        /// <summary>
        /// Appends only if the controller is absent. An activated player goes to the end of the
        /// list and becomes entry 0 only when the list was empty.
        /// </summary>
        public void ActivatePlayer(PlayerIndex player) {
            if (!activeControllers.Contains(allControllers[(int)player])) {
                activeControllers.Add(allControllers[(int)player]);
            }
        }

        public void DeActivatePlayer(PlayerIndex player) {
            if (activeControllers.Contains(allControllers[(int)player])) {
                activeControllers.Remove(allControllers[(int)player]);
            }
        }

        /// <summary>
        /// Clearing first keeps each controller in the list once and puts them in index order, so
        /// the controller for index 0 becomes the entry the properties read.
        /// </summary>
        public void ActivateAllPlayers() {
            activeControllers.Clear();
            foreach (PlayerController player in allControllers) {
                activeControllers.Add(player);
            }
        }

        /// <summary>
        /// With no active controllers, ControllerItem returns 0, ReadController and PlayerActive
        /// return false, the byte getters return 0, and every write does nothing.
        /// </summary>
        public void DeActivateAllPlayers() {
            activeControllers.Clear();
        }

        #endregion

        #region Controller Inputs

        /// <summary>
        /// Every active controller is read with no early exit, so each one still gets its
        /// ReadController call after another has reported true.
        /// </summary>
        public bool ReadController(GameTime gameTime) {
            bool active = false;
            foreach (PlayerController controller in activeControllers) {
                if (controller.ReadController(gameTime)) {
                    active = true;
                }
            }
            return active;
        }

        /// <summary>
        /// Adds the slot across all active controllers instead of picking one. Example: two active
        /// controllers holding 0.5 and -0.25 give 0.25.
        /// </summary>
        public float ControllerItem(int index) { 
            float value = 0;
            foreach (PlayerController controller in activeControllers) {
                value+=controller.controllerItem[index];
            }
            return value;
        }

        /// <summary>
        /// Writes the same value into that slot of each active controller. Inactive controllers
        /// keep their own values.
        /// </summary>
        public void ControllerItem(int index, float value) {
            foreach (PlayerController controller in activeControllers) {
                controller.controllerItem[index] = value;
            }
        }

        /// <summary>
        /// The result depends only on the active list: it is true when any active controller has
        /// playerActive set, whatever index is passed.
        /// </summary>
        public bool PlayerActive(int index) {
            bool returnValue = false;
            foreach (PlayerController controller in activeControllers) {
                if (controller.playerActive) {
                    returnValue = true;
                }
            }
            return returnValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Every byte property below follows this pattern: the getter returns the first active
        /// controller's value, or 0 when none is active, and the setter copies the value to all
        /// active controllers.
        /// </summary>
        public byte leftTrigger {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].leftTrigger;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.leftTrigger = value;
                }
            }
        }

        public byte rightTrigger {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].rightTrigger;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.rightTrigger = value;
                }
            }
        }

        /// <summary>
        /// The stick axes here are bytes taken from one controller, unlike ControllerItem, which
        /// returns a float summed over all active controllers.
        /// </summary>
        public byte leftStickX {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].leftStickX;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.leftStickX = value;
                }
            }
        }

        public byte leftStickY {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].leftStickY;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.leftStickY = value;
                }
            }
        }

        public byte rightStickX {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].rightStickX;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.rightStickX = value;
                }
            }
        }

        public byte rightStickY {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].rightStickY;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.rightStickY = value;
                }
            }
        }

        public byte bButton {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].bButton;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.bButton = value;
                }
            }
        }

        public byte aButton {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].aButton;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.aButton = value;
                }
            }
        }

        public byte xButton {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].xButton;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.xButton = value;
                }
            }
        }

        public byte yButton {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].yButton;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.yButton = value;
                }
            }
        }

        public byte backButton {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].backButton;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.backButton = value;
                }
            }
        }

        /// <summary>
        /// In the menu and title modes all four controllers are active in index order, so reads
        /// come from the index 0 controller even while another player is pressing buttons.
        /// </summary>
        public byte startButton {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].startButton;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.startButton = value;
                }
            }
        }

        public byte leftShoulder {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].leftShoulder;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.leftShoulder = value;
                }
            }
        }

        public byte rightShoulder {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].rightShoulder;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.rightShoulder = value;
                }
            }
        }

        public byte dPadUp
        {
            get
            {
                if (activeControllers.Count > 0)
                    return activeControllers[0].dPadUp;
                else
                    return 0;
            }
            set
            {
                foreach (PlayerController controller in activeControllers)
                {
                    controller.dPadUp = value;
                }
            }
        }

        public byte dPadDown
        {
            get
            {
                if (activeControllers.Count > 0)
                    return activeControllers[0].dPadDown;
                else
                    return 0;
            }
            set
            {
                foreach (PlayerController controller in activeControllers)
                {
                    controller.dPadDown = value;
                }
            }
        }

        public byte dPadLeft
        {
            get
            {
                if (activeControllers.Count > 0)
                    return activeControllers[0].dPadLeft;
                else
                    return 0;
            }
            set
            {
                foreach (PlayerController controller in activeControllers)
                {
                    controller.dPadLeft = value;
                }
            }
        }

        public byte dPadRight
        {
            get
            {
                if (activeControllers.Count > 0)
                    return activeControllers[0].dPadRight;
                else
                    return 0;
            }
            set
            {
                foreach (PlayerController controller in activeControllers)
                {
                    controller.dPadRight = value;
                }
            }
        }

        public byte leftThumbstickPress {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].leftThumbstickPress;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.leftThumbstickPress = value;
                }
            }
        }

        /// <summary>
        /// After ChangeMode switches to running, only one controller stays active, so this and
        /// every other property then reads and writes that one controller.
        /// </summary>
        public byte rightThumbstickPress {
            get {
                if (activeControllers.Count > 0)
                    return activeControllers[0].rightThumbstickPress;
                else
                    return 0;
            }
            set {
                foreach (PlayerController controller in activeControllers) {
                    controller.rightThumbstickPress = value;
                }
            }
        }
        #endregion
    }
}
