/*
 * Holds the flags that tell the game loop what to read, update and draw, and sets them as a group
 * whenever ChangeMode receives a new mode. Each mode first clears every flag except radarOn and
 * then turns on its own. Some modes also capture the back buffer for the menu backdrop, switch the
 * menu sound flag, or change which controllers are active. Initialize must run before any capture
 * can happen, and the ViewPort setter supplies the viewport that a capture uses.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tree.Managers {
    class GameModeController {
        bool updateMenu, drawMenu, testMode, gameOver, gamePaused, gameDemo, drawHighscore, updateHighScore, gameEnded, typeInput, drawMenuBackdrop, optionsMenu, titleScreen, drawVictoryScreen, drawCreditScreen;
        bool readControls = true, updatePlayer = true, drawGame = true, radarOn = true;
        public bool updateGame = true;
        GraphicsDeviceManager graphics;
        Texture2D screenShot, alternateScreenShot;
        public byte CurrentMode;
        bool exiting = false;
        public PlayerControllerAbstracter playerController;
        Viewport defaultViewport;
        /// <summary>
        /// Starts on the title screen. Initialize has not run yet, so graphics is still null, which
        /// the title-screen case does not need.
        /// </summary>
        public GameModeController(PlayerControllerAbstracter playerController) {
            this.playerController = playerController;
            ChangeMode((byte)GameMode.titleScreen);        
        }
        public void Initialize(GraphicsDeviceManager graphics, ContentManager content) {
            this.graphics = graphics;
            // Loaded here as the fallback that MenuBackdrop returns whenever no screenshot is
            // held.
            alternateScreenShot = content.Load<Texture2D>("Content//Picture//gameSprites//alternateScreenShot");
        }

        #region Mode Switch Methods

        private void ClearAll() {
            // radarOn is not reset, so the radar setting survives mode changes. updateGame is
            // reset, which is why the main-menu case reads it before calling this.
            readControls = false; updatePlayer = false; updateGame = false; updateMenu = false; drawGame = false; drawMenu = false; testMode = false; gameOver = false; gamePaused = false; drawHighscore = false; updateHighScore = false; gameEnded = false; typeInput = false; drawMenuBackdrop = false; optionsMenu = false; titleScreen = false; drawMenuBackdrop = false; drawVictoryScreen = false; drawCreditScreen = false; gameDemo = false; exiting = false;
        }
        public Viewport ViewPort {
            set {
                defaultViewport = value;
            }
        }

        /// <summary>
        /// CurrentMode is stored even for a value that matches no case. In that case every flag
        /// keeps its previous value.
        /// </summary>
        public void ChangeMode(byte newMode) {
            CurrentMode = newMode;
            switch (newMode) {
                // Running is the only mode that turns the menu sound flag off. Test mode,
                // inputHighScore and victory leave that flag as it was.
                case (byte)GameMode.running:
                    ClearAll();
                    readControls = true;
                    updatePlayer = true;
                    updateGame = true;
                    drawGame = true; ToggleSoundOff();
                    // Leaves exactly one controller active. LastActiveController scans all four
                    // controllers, not just the active ones, so clearing the active list first
                    // does not change its answer.
                    playerController.DeActivateAllPlayers(); 
                    playerController.ActivatePlayer(playerController.LastActiveController);
                    break;
                case (byte)GameMode.paused:
                    ClearAll();
                    
                    gamePaused = true; 
                    drawMenuBackdrop = true; ToggleSoundOn();
                    break;
                case (byte)GameMode.mainMenu:
                    // Checked before ClearAll resets updateGame, so a screenshot is taken only
                    // when coming from a mode that was updating the game, such as running or test
                    // mode.
                    if (updateGame == true) {
                    CaptureScreenShot();
                    }
                    ClearAll();
                    readControls = true;
                    updateMenu = true;
                    drawMenu = true; drawMenuBackdrop = true; ToggleSoundOn();
                    
                    playerController.ActivateAllPlayers(); 
                    break;
                case (byte)GameMode.gameOver:
                    // gameEnded stops repeated game-over calls from recapturing the screen and
                    // resetting flags. Any other mode clears it, so a later game over applies
                    // again.
                    if (!gameEnded) {
                        ClearAll();
                        readControls = true;
                        updatePlayer = true;

                        drawGame = true;
                        gameOver = true;
                        gameEnded = true;
                        CaptureScreenShot();
                        ToggleSoundOn();
                    }
                    break;
                case (byte)GameMode.testMode:
                    ClearAll();
                    readControls = true;
                    updatePlayer = true;
                    updateGame = true;
                    drawGame = true;
                    testMode = true;
                    break;
                case (byte)GameMode.displayHighScore:
                    ClearAll();
                    drawHighscore = true;
                    updateHighScore = true;
                    drawMenuBackdrop = true;
                    readControls = true; ToggleSoundOn();
                    break;
                case (byte)GameMode.inputHighScore:
                    ClearAll();
                    drawMenuBackdrop = true;
                    readControls = true;
                    typeInput = true;
                    CaptureScreenShot();
                    break;
                case (byte)GameMode.optionsMode:
                    ClearAll();
                    optionsMenu = true;
                    readControls = true; ToggleSoundOn();
                    break;
                case (byte)GameMode.titleScreen:
                    ClearAll();
                    titleScreen = true; ToggleSoundOn();

                    playerController.ActivateAllPlayers();
                    break;
                case (byte)GameMode.victory:
                    ClearAll();
                    drawVictoryScreen = true;
                    drawMenuBackdrop = true;
                    CaptureScreenShot();
                    break;
                case (byte)GameMode.credits:
                    ClearAll();
                    drawCreditScreen = true;
                    drawMenuBackdrop = true; ToggleSoundOn();
                    break;
                // The two demo modes differ only in the exiting flag.
                case (byte)GameMode.demoExit:
                    ClearAll();
                    gameDemo = true;
                    drawMenuBackdrop = true; ToggleSoundOn();
                    exiting = true;
                    break;
                case (byte)GameMode.demoReturn:
                    ClearAll();
                    gameDemo = true;
                    drawMenuBackdrop = true; ToggleSoundOn();
                    exiting = false;
                    break;
            }
        }

        public bool DrawBackdrop { get { return drawMenuBackdrop; } }

        public bool TitleScreen { get { return titleScreen; } }

        public bool OptionsMode { get { return optionsMenu; } }

        public bool Exiting { get { return exiting; } }


        public bool TestMode { get { return testMode; } }

        public bool GameOver { get { return gameOver; } }

        public bool UpdatePlayer { get { return updatePlayer; } }

        public bool UpdateHighScore { get { return updateHighScore; } }

        public bool DrawHighScore { get { return drawHighscore; } }

        public bool DrawGame { get { return drawGame; } }

        public bool GamePaused { get { return gamePaused; } }

        public bool GameDemo { get { return gameDemo; } }
        
        public bool TypingInput { get { return typeInput; } }

        /// <summary>
        /// Besides RadarOn, this is the only flag with a setter, and updateGame is also a public
        /// field. Either way it can change without a mode change.
        /// </summary>
        public bool UpdateGame {
            get { return updateGame; }
            set { updateGame = value; }
        }
        public bool UpdateMenu { get { return updateMenu; } }

        public bool ReadController { get { return readControls; } }

        public bool DrawMenu { get { return drawMenu; } }

        public bool DrawVictoryScreen { get { return drawVictoryScreen; } }

        /// <summary>
        /// Before Initialize both textures are null, so this returns null.
        /// </summary>
        public Texture2D MenuBackdrop {
            get {
                if (screenShot == null) {
                    return alternateScreenShot;
                } else
                    return screenShot;
            }
        }

        public bool DrawCredits { get { return drawCreditScreen; } }

        /// <summary>
        /// Does nothing while ArborVitae.sound is null, as for any mode change made before it is
        /// set.
        /// </summary>
        private void ToggleSoundOn() {
            if (ArborVitae.sound != null) {
                ArborVitae.sound.MenuShown = true;
            }
        }
        private void ToggleSoundOff() {
            if (ArborVitae.sound != null) {
                ArborVitae.sound.MenuShown = false;
            }
        }

        public bool RadarOn { get { return radarOn; } set { radarOn = value; } }

        /// <summary>
        /// This is where you must change the code if you want to change the background that is shown during the menu
        /// Screen Capture is set off right now because it was unecessary
        /// </summary>
        public void CaptureScreenShot() {
            // Without Initialize there is no device, so nothing is captured and screenShot stays
            // as it was.
            if (graphics != null) {
                try {
                    // The stored viewport is applied first so that the texture below is sized from
                    // it, not from whatever viewport was last set. If ViewPort was never assigned,
                    // this is a default Viewport.
                    graphics.GraphicsDevice.Viewport = defaultViewport;
                    // The previous screenshot is disposed before a replacement exists. Each path
                    // below then sets screenShot to the new capture or to null.
                    if (screenShot != null) screenShot.Dispose();
                    Texture2D capture = new Texture2D(graphics.GraphicsDevice, graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height, false, SurfaceFormat.Bgr32);

                    // The capture is created as Bgr32, so its Format is not Rgba1010102. The else
                    // branch therefore disposes it and leaves screenShot null, and MenuBackdrop
                    // returns alternateScreenShot.
                    if (capture.Format == SurfaceFormat.Rgba1010102) {
                        uint[] data = new uint[capture.Width * capture.Height];
                        graphics.GraphicsDevice.GetBackBufferData(data);
                        capture.SetData(data);
                        screenShot = capture;
                    } else {
                        capture.Dispose();
                        screenShot = null;
                    }

                } catch {
                    // An exception from any device call also leaves no screenshot.
                    screenShot = null;
                }
            }
        }

        #endregion
    }
}
