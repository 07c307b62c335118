/*
 * Runs the whole game through XNA's Game loop: the constructor and Initialize build the shared
 * state, LoadContent loads textures and sound, and then Update and Draw run once per frame. Update
 * reads input through ReadController, rebuilds the camera in updateInput, and advances leaves,
 * tree, nymphs, enemies, particles and weather while the mode controller allows it. Draw eases the
 * zoom, renders the world, HUD, minimap and menu overlays, and also spends mode charge, moves
 * pixie dust and checks for victory. GameModeController is the hub: its flags decide which
 * branches of Update, Draw and ReadController run. The decaying controllerHistories array is
 * shared across frames as a press lock for every screen.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Tree.Managers;
using Tree.List;
using Tree.List.Nymph;
using Tree.List.Environment;
using Particle3DSample;

namespace Tree
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class ArborVitae : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Number of background layers, kept as a constant byte.
        /// </summary>
        private const byte numberBkgdLayers = 9;
        
        private GraphicsDeviceManager graphics;
        private ContentManager content;
        private SpriteBatch spriteBatch;
        /// <summary>
        /// defaultViewport covers the full back buffer; M_Map is a fifth-size viewport in the lower
        /// right corner, which Draw switches to while it renders the minimap.
        /// </summary>
        private Viewport defaultViewport, M_Map;
        private TextBubbleManager speechBubbleManager;
        /// <summary>
        /// Static, so other classes can reach the one Sound instance; it is created in LoadContent
        /// and disposed in UnloadContent.
        /// </summary>
        internal static Sound sound;

        private GameModeController gameModeController;
        private Menu mainMenu;
        private HighScoreTable highScoreTable;

        /// <summary>
        /// yAmplitudeAdjust turns tree-space leaf positions into world units; squareScale is the
        /// mean of the X and Y resolution scales and sizes the HUD bar and button.
        /// </summary>
        private float yAmplitudeAdjust, squareScale;

        /// <summary>
        /// Screen size relative to an 800x600 layout, e.g. 1280x720 gives (1.6, 1.2). All HUD
        /// positions are written for 800x600 and multiplied by this.
        /// </summary>
        private Vector2 resolutionScale;

        public PlayerControllerAbstracter playerController = new PlayerControllerAbstracter();

        /// <summary>
        /// Index 0 is always the player nymph; Update, Draw and ReadController all read the
        /// player's location, modes and shots through nymphList[0], so the list must never be
        /// empty.
        /// </summary>
        List<NymphNode> nymphList = new List<NymphNode>();
        List<PixieDust> pixieDustList = new List<PixieDust>();

        /// <summary>
        /// Holds enemyList plus references to the pixie dust list, tree and leaf list, which
        /// Initialize and NewGame wire in.
        /// </summary>
        Enemy Enemies = new Enemy();
        Texture2D [] leafSprite = new Texture2D[5];
        Texture2D genericButton, instructionScreen, pressAToStart, pressAToContinue, pressAToPurchase, pressBToExit, pressBToReturn;
        Texture2D gameOver, enemiesDeterred, ChargeBar, ChargeBarFill, pixel, mMapTex, mMapOverLay, endCap, cap, menuBackdrop, menuFader, screenShot, demoScreen;
        Tree.Managers.Environment environment;
        Lines.LineManager lineManager;

        /// <summary>
        /// modeCharge is the fuel for nymph orders, from 0 up to maxModeCharge; Draw refills it
        /// while no order is active and drains it while one is.
        /// </summary>
        float poolPhase, modeCharge;
        /// <summary>
        /// One flag per face button (A, B, Y, X). It turns true while a button stays held after its
        /// lock has run out, so one long press toggles a mode only once.
        /// </summary>
        bool[] flashingCounter = new bool[4];

        Matrix viewMatrix, projMatrix;
        /// <summary>
        /// Static copies of the back buffer size, set in Initialize, so that other classes can
        /// place things relative to the screen centre.
        /// </summary>
        public static int screenHeight, screenWidth, halfScreenHeight, halfScreenWidth;
        
        // tracking and counters
        double oxygenScore = 0, gameTimeTracker = 0, totalOxygen = 0;
        /// <summary>
        /// Counts levels across a run; NewGame increments it, and only a New Game from the menu
        /// resets it to 0 first.
        /// </summary>
        int level = 0;
        /// <summary>
        /// Oxygen needed to finish the level, level * 1000 (level 3 needs 3000).
        /// </summary>
        float goalScore;

        /// <summary>
        /// Current zoom of the world view. It starts at 10 and Draw eases it toward the player's
        /// preferred scale, never letting the Y value drop below 0.1.
        /// </summary>
        Vector2 screenScale = new Vector2(10);
        bool screenMaxScale = false;
        Color green = new Color(37,167,67),
            yellow = new Color(132,167,37),
            brown = new Color(70,40,16),
            leafColor = new Color(),
            color = Color.DodgerBlue,
            hudColor = new Color(225, 135, 70);

        /// <summary>
        /// Active order index read from the player's FlockMode: 0 is none (charge refills), 1 to 4
        /// pick the HUD colour, drain rate and order icon.
        /// </summary>
        byte selectedNymphOrders = 0;

        Random random = new Random();

        // counter-recounter button lockers
        float[] controllerHistories = new float[8];
        
        /// <summary>
        /// Toggled with the left shoulder and mirrored into gameModeController.RadarOn; the minimap
        /// draws only when both are true.
        /// </summary>
        bool miniMap = true;
        /// <summary>
        /// alpha is the opacity of the blinking press-a-button prompts. Every screen that shows one
        /// adds iter each frame and flips its sign once alpha leaves 0.2..0.6, so the prompt pulses
        /// roughly between those values.
        /// </summary>
        float alpha = 0.5f, iter = 0.007f;
        /// <summary>
        /// Cap for modeCharge; NewGame restores it to 100.
        /// </summary>
        float maxModeCharge = 100;
        /// <summary>
        /// Full width of the charge bar in 800x600 units, before squareScale is applied.
        /// </summary>
        int maxChargeBarWidth = 250;
        /// <summary>
        /// Alpha (out of 255) of the dark layer drawn over the menu backdrop.
        /// </summary>
        byte menuDarkness = 180;

        /// <summary>
        /// Static so that game objects elsewhere can emit particles; Draw gives all four the same
        /// view and projection matrices as the tree.
        /// </summary>
        public static ParticleSystem particle_Trail, waterParticles, bioEnergyParticles, pollutionFizzleParticles;
        
        /// <summary>
        /// Rebuilt on every NewGame over the shared leafList and lineManager; leaf removal in
        /// Update goes through tree.DeleteNode as well as through leafList.
        /// </summary>
        BinaryTree tree;

        /// <summary>
        /// Icons for orders 1 to 4, looked up with selectedNymphOrders - 1.
        /// </summary>
        Texture2D[] nymphOrderIcon = new Texture2D[4];

        /// <summary>
        /// Shared with the tree, the player, the enemies and the speech bubbles. An empty list
        /// means the tree is gone and ends the game in Update.
        /// </summary>
        List<Tree.List.Tree.LeafNode> leafList = new List<Tree.List.Tree.LeafNode>();

        /// <summary>
        /// Spawn timer for Baby nymphs, in seconds; with 2 per second a baby is due once more than
        /// 0.5 s has built up.
        /// </summary>
        private float nanobotTimer, nanobotsPerSecond = 2;

        GamerServicesComponent gsc;

        #region OptionsLoaded
        /// <summary>
        /// Reapplies the option menu values after the high score table loads its data: entries 0
        /// and 1 are percentages turned into volumes (80 gives 0.8), entry 2 goes straight to
        /// TextBubbleManager.Amount.
        /// </summary>
        private void OptionsLoaded()
        {
            sound.MusicVolume = mainMenu.OptionsMenu.GetMenuValue(0) / 100f;
            sound.SoundEffectVolume = mainMenu.OptionsMenu.GetMenuValue(1) / 100f;
            TextBubbleManager.Amount = mainMenu.OptionsMenu.GetMenuValue(2);
        }
        #endregion

        #region Constructor
        public ArborVitae()
        {
            // Created before the graphics manager so it holds the shared input abstraction from
            // the start; its Initialize call comes later, in Initialize.
            gameModeController = new GameModeController(playerController);

            graphics = new GraphicsDeviceManager(this);
            content = new ContentManager(Services);

            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
           
            // The buffer requested is 1280x720. Initialize reads the real viewport size back, so
            // every later layout value comes from what the device actually gives.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.ApplyChanges();
            Guide.SimulateTrialMode = false;

            // Gamer services must be registered as a component before Guide functions such as
            // IsTrialMode, ShowMarketplace or the message box can be used.
            gsc = new GamerServicesComponent(this);
            Components.Add(gsc);
        }
        #endregion

        #region Initialize
        protected override void Initialize()
        {
            // World extents are derived from the borders' min and max before anything reads them.
            LevelBorders.worldHeight = LevelBorders.worldMaxY - LevelBorders.worldMinY;
            LevelBorders.worldWidth = LevelBorders.worldMaxX - LevelBorders.worldMinX;

            spriteBatch = new SpriteBatch(GraphicsDevice);

            mainMenu = new Menu();

            environment = new Tree.Managers.Environment();

            speechBubbleManager = new TextBubbleManager();
            
            gameModeController.Initialize(graphics, content);

            Viewport tempView;

            tempView = graphics.GraphicsDevice.Viewport;
            // Screen size and half size come from the live viewport; the half values are the
            // screen centre, where the player is drawn.
            screenHeight = tempView.Height;
            screenWidth = graphics.GraphicsDevice.Viewport.Width;
            halfScreenHeight = screenHeight / 2;
            halfScreenWidth = screenWidth / 2;

            // Scale from tree coordinates to world coordinates, tied to the screen height, so with
            // 720 lines it is 360 * BinaryTree.DrawScale. Leaves, tree bounds and the player's
            // tree scale all use it.
            yAmplitudeAdjust = halfScreenHeight * BinaryTree.DrawScale;

            resolutionScale.Y = (float)screenHeight / 600;
            resolutionScale.X = (float)screenWidth / 800;
            LevelBorders.resolutionScale = resolutionScale;
            // At 1280x720 this is (1.6 + 1.2) / 2 = 1.4.
            squareScale = (resolutionScale.X + resolutionScale.Y) / 2;
            LevelBorders.halfScreenHeight = halfScreenHeight;
            LevelBorders.halfScreenWidth = halfScreenWidth;

            Tree.List.Enemy.EnemyNode.Initialize();

            lineManager = new Lines.LineManager();
            lineManager.Init(graphics.GraphicsDevice, content);
            // The tree takes the same leafList the game reads, so leaves it grows show up in the
            // Update and Draw loops.
            tree = new BinaryTree(leafList, lineManager);

            // Copied after the device is set up; Draw restores it after drawing into the minimap
            // viewport.
            defaultViewport = graphics.GraphicsDevice.Viewport;
            gameModeController.ViewPort = defaultViewport;

            // The minimap is one fifth of the screen in each direction, anchored at 75% across and
            // down; at 1280x720 that is 256x144 at (960, 540).
            M_Map.Width = screenWidth / 5;
            M_Map.Height = screenHeight / 5;
            M_Map.X = (int)(screenWidth * 0.75f);
            M_Map.Y = (int)(screenHeight * 0.75f);

            // The player is created at the origin here and wired to every shared list; the setters
            // must run before the first Update, which reads these lists through the player.
            nymphList.Add(new Player(0, 0));
            nymphList[0].SetListRoot(nymphList);
            nymphList[0].SetPixieList(pixieDustList);
            nymphList[0].SetLeafList(leafList);
            nymphList[0].SetTreeScaleFactor(yAmplitudeAdjust);
            nymphList[0].SetEnvironment(environment);
            nymphList[0].SetEnemyList(Enemies.enemyList);
            nymphList[0].SetTreeScaleFactor(yAmplitudeAdjust);

            lineManager.Init(graphics.GraphicsDevice, content);

            // Builds projMatrix once, from the screen size found above; it does not change after
            // this.
            Create2DProjectionMatrix();

            Enemies.pixieDustList = pixieDustList;
            Enemies.tree = tree;
            Enemies.leafList = leafList;
            Enemies.SetTreeScale(yAmplitudeAdjust);

            // Particle systems are sized from the preferred buffer size rather than the measured
            // viewport.
            Vector2 screenSize = new Vector2(graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

            particle_Trail = new BugGuts(this, content, screenSize);
            // The four particle systems share a DrawOrder of 500 and are each initialised before
            // first use; Draw later renders them by hand after the sprite batch ends.
            particle_Trail.DrawOrder = 500;
            particle_Trail.Initialize();

            waterParticles = new WaterSplash(this, content, screenSize);
            waterParticles.DrawOrder = 500;
            waterParticles.Initialize();

            bioEnergyParticles = new BioEnergy(this, content, screenSize);
            bioEnergyParticles.DrawOrder = 500;
            bioEnergyParticles.Initialize();

            pollutionFizzleParticles = new PollutionFizzle(this, content, screenSize);
            pollutionFizzleParticles.DrawOrder = 500;
            pollutionFizzleParticles.Initialize();

            // Given references to the live lists, so bubbles follow nymphs, enemies and leaves as
            // they change.
            speechBubbleManager.Initialize(spriteBatch, content, nymphList, Enemies.enemyList, leafList, gameModeController, yAmplitudeAdjust);
            // base.Initialize runs last and calls LoadContent, so everything LoadContent uses
            // (mainMenu, environment, Enemies) must already exist.
            base.Initialize();
        }
        #endregion

        #region LoadContent
        protected override void LoadContent()
        {
            mainMenu.Initialize(spriteBatch, content, gameModeController, sound);
            // The Sound instance is made here and handed to the menu; the volumes are then taken
            // from option entries 0 and 1 as percentages, the same way OptionsLoaded does it.
            sound = new Sound();
            mainMenu.Sound = sound;
            sound.MusicVolume = mainMenu.OptionsMenu.GetMenuValue(0) / 100f;
            sound.SoundEffectVolume = mainMenu.OptionsMenu.GetMenuValue(1) / 100f;
            mainMenu.Sound = sound;

            // Nymph drawing is static and needs the screen centre, because every nymph is drawn
            // relative to the player in the middle of the screen.
            NymphNode.Initialize(spriteBatch, content, halfScreenWidth, halfScreenHeight);
            Enemies.Initialize(spriteBatch, content, sound);

            menuBackdrop = content.Load<Texture2D>("Content\\Picture\\gameSprites\\menuBackground");
            menuFader = content.Load<Texture2D>("Content\\Picture\\gameSprites\\darkScreen");

            Texture2D[] temp = new Texture2D[2];
            
            temp[0] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\rain0");
            temp[1] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\rain0");
            // Both rain frames are loaded from the same asset.
            environment.rain.SetImage(temp);
            
            // Five leaf sprites; each leaf's Picture value picks one in Draw, so Picture must stay
            // in 0..4.
            leafSprite[0] = content.Load<Texture2D>("Content\\Picture\\treeSprites\\fadeLeaf0");
            leafSprite[1] = content.Load<Texture2D>("Content\\Picture\\treeSprites\\fadeLeaf1");
            leafSprite[2] = content.Load<Texture2D>("Content\\Picture\\treeSprites\\fadeLeaf2");
            leafSprite[3] = content.Load<Texture2D>("Content\\Picture\\treeSprites\\fadeLeaf3");
            leafSprite[4] = content.Load<Texture2D>("Content\\Picture\\treeSprites\\fadeLeaf4");

            TextWriter.Initialize(spriteBatch, content);
                        
            genericButton = content.Load<Texture2D>("Content\\Picture\\gameSprites\\AllButtonC");
            instructionScreen = content.Load<Texture2D>("Content\\Picture\\gameSprites\\instructions5");
            pressAToStart = content.Load<Texture2D>("Content\\Picture\\gameSprites\\pressAtoStart");
            pressAToContinue = content.Load<Texture2D>("Content\\Picture\\gameSprites\\pressAtoContinue");
            pressAToPurchase = content.Load<Texture2D>("Content\\Picture\\gameSprites\\pressAtoPurchase");
            pressBToExit = content.Load<Texture2D>("Content\\Picture\\gameSprites\\pressBtoExit");
            pressBToReturn = content.Load<Texture2D>("Content\\Picture\\gameSprites\\pressBtoReturn");
            
            gameOver = content.Load<Texture2D>("Content\\Picture\\gameSprites\\gameOver");
            enemiesDeterred = content.Load<Texture2D>("Content\\Picture\\gameSprites\\enemiesDeterred");

            ChargeBar = content.Load<Texture2D>("Content\\Picture\\gameSprites\\bar");

            ChargeBarFill = content.Load<Texture2D>("Content\\Picture\\gameSprites\\Charge");
            pixel = content.Load<Texture2D>("Content\\Picture\\gameSprites\\pixel");
            mMapTex = content.Load<Texture2D>("Content\\Picture\\gameSprites\\miniMapDark");
            mMapOverLay = content.Load<Texture2D>("Content\\Picture\\gameSprites\\radarOverlay");

            endCap = content.Load<Texture2D>("Content\\Picture\\gameSprites\\EndCap");
            cap = content.Load<Texture2D>("Content\\Picture\\gameSprites\\cap");

            demoScreen = content.Load<Texture2D>("Content\\Picture\\gameSprites\\demoScreen");

            // Icon order matches orders 1 to 4: green, red, yellow, blue.
            nymphOrderIcon[0] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\nymphOutlineGreenMode");
            nymphOrderIcon[1] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\nymphOutlineRedMode");
            nymphOrderIcon[2] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\nymphOutlineYellowMode");
            nymphOrderIcon[3] = content.Load<Texture2D>("Content\\Picture\\gameSprites\\nymphOutlineBlueMode");

            // Width over height, e.g. 1280/720 gives 1.78.
            float graphicSize = (float)screenWidth / screenHeight;

            // The aspect ratio computed just above is handed to each of these for its own sizing.
            environment.Initialize(spriteBatch, content, graphicSize);
            TypingManager.Initialize(spriteBatch, content, graphicSize);
            PixieDust.Initialize(spriteBatch, content, graphicSize);
        }
        #endregion

        #region NewGame
        /// <summary>
        /// Starts the next level, not a fresh run: level goes up by one and totalOxygen is kept, so
        /// a menu New Game zeroes both before calling this. Per-level state (charge, score, zoom,
        /// borders, leaves, dust, enemies, orders) goes back to its starting values.
        /// </summary>
        private void NewGame()
        {
            level++;
            gameTimeTracker = 0;
            // Level 1 needs 1000 oxygen, level 2 needs 2000, and so on; the end-of-Draw check
            // compares oxygenScore against this.
            goalScore = level * 1000;
            TextBubbleManager.TreeOverride = true;
            gameModeController.ChangeMode((byte)GameMode.running);

            // Clears held-button flags so a button still down from the menu does not block the
            // first mode toggle.
            for (int i = 0; i < flashingCounter.Length; i++)
            {
                flashingCounter[i] = false;
            }

            modeCharge = 0;
            maxModeCharge = 100;
            maxChargeBarWidth = 250;
            oxygenScore = 0;

            environment.Reset();

            leafList.Clear();

            // Zoom restarts far out at 10 and eases in from there.
            screenScale = new Vector2(10);
            screenMaxScale = false;

            LevelBorders.Reset();
            lineManager.Init(graphics.GraphicsDevice, content);
            // A fresh tree is built on the cleared leafList; Enemies then gets the new tree
            // reference, because it would otherwise keep the old one.
            tree = new BinaryTree(leafList, lineManager);

            pixieDustList.Clear();
            
            Enemies.Reset();
            Enemies.pixieDustList = pixieDustList;
            Enemies.tree = tree;
            Enemies.leafList = leafList;

            selectedNymphOrders = 0;
            
            nymphList.Clear();
            // The player now starts at (0, -270) and is again the only nymph; babies come back
            // over time from the spawn timer.
            nymphList.Add(new Player(0, -270));
        }
        #endregion

        #region InstatiateHighScoreTable
        private void InstatiateHighScoreTable()
        {
            // Creates the table only when the title screen is left. The end-of-game check in
            // Update and the credits and high score screens call highScoreTable, so they depend on
            // this having run.
            highScoreTable = new HighScoreTable(mainMenu);
            mainMenu.highScoreTable = highScoreTable;
            // After the scores load, OptionsLoaded is passed in so the volumes and bubble amount
            // can be applied again.
            mainMenu.highScoreTable.OptionsLoaded = new StateSwitching.StateGraphs.DelegateNode(OptionsLoaded);
            highScoreTable.LoadHighScores();
            highScoreTable.Initialize(spriteBatch, content, this);
        }
        #endregion

        #region UnloadContent
        protected override void UnloadContent()
        {
            content.Unload();
            sound.Dispose();
        }
        #endregion

        #region Update
        protected override void Update(GameTime gameTime)
        {
            #region Pausing if not in focus
            // When the window loses focus during play, a running game takes a screenshot and stops
            // updating, then moves to the main menu with the return option selected; the main menu
            // and high score entry are left as they are, and the title screen is put back into
            // title mode.
            if (!IsActive)
            {
                if (!gameModeController.TitleScreen)
                {
                    if (gameModeController.CurrentMode != (byte)GameMode.mainMenu && gameModeController.CurrentMode != (byte)GameMode.inputHighScore)
                    {
                        if(gameModeController.CurrentMode == (byte)GameMode.running)
                        {
                            // The screenshot is taken before the mode change so the menu can use
                            // it as its backdrop (see MenuBackdrop in Draw).
                            gameModeController.CaptureScreenShot();
                            gameModeController.UpdateGame = false;
                        }
                        gameModeController.ChangeMode((byte)GameMode.mainMenu);
                        mainMenu.ReturnOption = true;
                        mainMenu.SetMenuOption(1);
                    }
                }
                else if (gameModeController.TitleScreen)
                    gameModeController.ChangeMode((byte)GameMode.titleScreen);
            }
            #endregion

            // Sound and input are handled on every frame, even when the game itself is frozen, so
            // the menus still work.
            sound.Update();

            ReadController(gameTime);
            // Rebuilds viewMatrix from the player's position, using the screenScale left by the
            // previous Draw.
            updateInput(gameTime);
            
            if (gameModeController.UpdateGame)
            {
                float sapEnergy = 0;
                // Dead leaves are collected and removed after the loop, because removing items
                // from a List inside its foreach throws InvalidOperationException.
                List<Tree.List.Tree.LeafNode> tempLeafList = new List<Tree.List.Tree.LeafNode>();

                foreach (Tree.List.Tree.LeafNode leaf in leafList)
                {
                    // Weather waters every leaf each frame: 0.0008 when rainy, a smaller 0.0003
                    // when stormy, nothing otherwise.
                    if (environment.Weather == (byte)WeatherState.stormy)
                        leaf.setWater(0.0003f);
                    else if (environment.Weather == (byte)WeatherState.rainy)
                        leaf.setWater(0.0008f);

                    leaf.Update(gameTime);
                    
                    // The total energy of all leaves feeds both the oxygen score and tree.Update
                    // below.
                    sapEnergy += leaf.getEnergy();
                    // A leaf whose radius has shrunk below 0.0001 counts as dead: it is first
                    // unlinked from the tree starting at the root, then queued for removal from
                    // the list.
                    if (leaf.getRadius() < 0.0001f)
                    {
                        tree.DeleteNode(tree.root, leaf);
                        tempLeafList.Add(leaf);
                    }
                }

                // remove dead leaf from the array of Leaves
                foreach (Tree.List.Tree.LeafNode temp in tempLeafList)
                {
                    leafList.Remove(temp);
                }

                tempLeafList.Clear();

                // Only positive totals score, so a frame where leaves lose energy costs nothing; a
                // sapEnergy of 0.3 adds 0.2 oxygen.
                if(sapEnergy > 0)
                    oxygenScore += sapEnergy / 1.5;

                // has the tree been destroyed?
                if (leafList.Count == 0 && !gameModeController.TestMode)
                {
                    // check for a new highscore
                    if(highScoreTable.CheckScore(totalOxygen + oxygenScore))
                    {
                        if (!Guide.IsTrialMode)
                        {
                            // close to highscore screen
                            gameModeController.ChangeMode((byte)GameMode.inputHighScore);
                        }
                        else
                        {
                            gameModeController.ChangeMode((byte)GameMode.demoReturn);
                        }
                    }
                    else
                    {
                        // end
                        gameModeController.ChangeMode((byte)GameMode.gameOver);
                    }
                }
                // Runs after dead leaves are removed, with the energy summed from the survivors.
                tree.Update(sapEnergy);

                // Adds the frame time in seconds; once more than 1/nanobotsPerSecond has built up
                // the timer drops to 0, so any excess is thrown away.
                nanobotTimer += gameTime.ElapsedGameTime.Milliseconds * 0.001f;
                if (1 / nanobotsPerSecond < nanobotTimer)
                {
                    nanobotTimer = 0;
                    // Babies spawn at the player's position only while there are fewer than three
                    // nymphs per leaf and at most 500 nymphs; with 10 leaves, spawning stops at
                    // 30.
                    if (nymphList.Count < leafList.Count * 3 && nymphList.Count <= 500)
                    {
                        Baby baby = new Baby(nymphList[0].Location());
                        nymphList.Add(baby);
                    }
                }

                for (int i = 0; i < nymphList.Count; i++)
                {
                    nymphList[i].Update(gameTime);

                    // Any nymph inside a pool picks up water on every frame it stays there.
                    if(environment.CheckInPool(nymphList[i].Location()))
                    {
                        nymphList[i].PickUpWater();
                    }
                }
                Enemies.Update(gameTime);

                // Every particle system is updated at scale factor 1 here; only particle_Trail is
                // null-checked first.
                if (particle_Trail != null)
                {
                    particle_Trail.ScaleFactor = 1;
                    particle_Trail.Update(gameTime);
                }

                waterParticles.ScaleFactor = 1;
                waterParticles.Update(gameTime);

                bioEnergyParticles.ScaleFactor = 1;
                bioEnergyParticles.Update(gameTime);

                pollutionFizzleParticles.ScaleFactor = 1;
                pollutionFizzleParticles.Update(gameTime);

                environment.Update(gameTime);

                #region Screen Scale
                // World borders are recomputed each frame from the leaves the tree has right now.
                SetTreeBoundaries();

                #endregion

                speechBubbleManager.Update(gameTime);
            }

            #region MiniMap Code

            // The player's location is published on every frame, even while the game is frozen, so
            // the minimap and border code keep a current position.
            LevelBorders.playerLocation = nymphList[0].Location();

            #endregion

            base.Update(gameTime);
        }
        #endregion
        
        #region Draw
        protected override void Draw(GameTime gameTime)
        {
            #region Update the Screen Position
            // determine screen scale
            if(gameModeController.UpdatePlayer)
            {
                if (!screenMaxScale)
                {
                    // Moves 1% of the remaining distance toward the player's wanted scale each
                    // frame: from 10 toward 0.5 the first step gives 10 - 9.5/100 = 9.905.
                    screenScale = screenScale - (screenScale - nymphList[0].ScreenScale()) / 100;
                    // Zoom is capped by tree size: a root radius of 0.02 gives a cap of 0.16, and
                    // a bigger tree lowers the cap so the view pulls back further. X is rescaled
                    // by the old X/Y ratio so the aspect stays the same.
                    if (screenScale.Y > 0.2 - tree.root.obj.getRadius() * 2)
                    {
                        float ratio = screenScale.X / screenScale.Y;
                        screenScale.Y = 0.2f - tree.root.obj.getRadius() * 2;
                        screenScale.X = ratio * screenScale.Y;
                    }
                }
                else
                {
                    // Once screenMaxScale is set, Y is pinned at 0.05, again keeping the X/Y
                    // ratio.
                    float ratio = screenScale.X / screenScale.Y;

                    screenScale.Y = 0.05f;
                    screenScale.X = ratio * screenScale.Y;
                }
            
                // Floor for every path above: Y is raised to at least 0.1, with X moving in step.
                if(screenScale.Y < 0.1f)
                {
                    float ratio = screenScale.X / screenScale.Y;
                    screenScale.Y = 0.1f;
                    screenScale.X = ratio * screenScale.Y;
                }

                LevelBorders.screenScale = screenScale;
            }

            #endregion

            #region Draw Game
            if (gameModeController.DrawGame)
            {
                graphics.GraphicsDevice.Viewport = defaultViewport;

                // The sky is cleared to the environment's current colour, and the environment is
                // drawn in its own batch before the tree and sprites.
                graphics.GraphicsDevice.Clear(environment.SkyColor);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                Vector2 origin,
                pos;
                Rectangle values = new Rectangle(0, 0, 1, 1);
                origin = new Vector2(0, 0);

                environment.Draw();

                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                // Culling is set on the device before tree.Draw issues its geometry.
                graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

                #region Draws Tree
                float elapsed = (float)gameTime.TotalGameTime.TotalSeconds;

                int t = 0;

                // The tree uses the camera matrices from updateInput and Create2DProjectionMatrix,
                // not the sprite batch transform.
                tree.Draw(elapsed, viewMatrix, projMatrix);

                #region Draws Leaves

                Vector2 scaledDrawDistance;
                // Leaves are drawn only if their screen position falls within a margin of 500
                // layout pixels (scaled by resolution) of the visible area.
                scaledDrawDistance.X = 500 * resolutionScale.X;
                scaledDrawDistance.Y = 500 * resolutionScale.Y;

                foreach (Tree.List.Tree.LeafNode leaf in leafList)
                {
                    // Tree coordinates become screen pixels: scale to world units, flip Y, take
                    // the player's position away, apply zoom, then move to the screen centre. A
                    // leaf at the player's own world position lands at (640, 360) on a 1280x720
                    // screen.
                    pos = leaf.getLocation() * yAmplitudeAdjust;

                    // the next line inverts the y coord
                    pos.Y *= -1;
                    pos -= nymphList[0].Location();
                    pos *= screenScale;
                    pos.X += halfScreenWidth;
                    pos.Y += halfScreenHeight;

                    float leafSize;
                    // Leaf size grows almost linearly for small radii and then levels off: r =
                    // 0.01 gives about 10, r = 1 gives 500.
                    leafSize = 1000 * leaf.getRadius() / (1 + leaf.getRadius() * leaf.getRadius());
                    if (pos.X - scaledDrawDistance.X < halfScreenWidth && pos.X + scaledDrawDistance.X > -halfScreenWidth &&
                       pos.Y - scaledDrawDistance.Y < halfScreenHeight && pos.Y + scaledDrawDistance.Y > -halfScreenHeight)
                    {
                        origin.X = leafSprite[0].Width / 2;
                        origin.Y = leafSprite[0].Height / 2;

                        // Energy is mapped to 0..100: an energy of 0.01 gives 50, and anything at
                        // 0.02 or above gives 100.
                        t = (int)(leaf.getEnergy() * 5000);
                        if (t > 100)
                            t = 100;
                        else if (t < 0)
                            t = 0;

                        // Dead leaves are drawn in flat brown whatever their energy.
                        if (leaf.State == Tree.List.Tree.states.Dead)
                        {
                            leafColor = brown;
                        }
                        else
                        {
                            // At t = 100 the colour is (37, 167, 67), the same as the green field;
                            // at t = 50 it is (87, 117, 33); at t = 0 it is (137, 67, 0).
                            leafColor = new Color((byte)(137 - t * 1), (byte)(t + 67), (byte)(t * 0.67f));
                        }

                        // The sprite scale is a Vector2, so the zoom is applied per axis and
                        // leaves stretch if the X and Y zoom differ.
                        spriteBatch.Draw(leafSprite[leaf.Picture], pos, null, leafColor,
                            leaf.getRotation(), origin, leafSize * screenScale * 0.4f, SpriteEffects.None, 0f);
                    }
                }
                #endregion Draws Leaves
                #endregion

                #region Draws Rain
                // Rain is drawn only for weather values below cloudy in the WeatherState order.
                if(environment.Weather < (byte)WeatherState.cloudy)
                {
                    origin.X = environment.rain.Image.Width / 2;
                    origin.Y = environment.rain.Image.Height / 2;

                    Vector2 pos2, pos3;

                    pos2 = new Vector2();

                    // Size of one rain tile on screen after zoom and resolution scaling.
                    pos3 = new Vector2(environment.rain.Image.Width * screenScale.X, (int)(environment.rain.Image.Height * screenScale.Y));
                    pos3 *= LevelBorders.resolutionScale;

                    values.X = 0;
                    values.Y = 0;
                    values.Width = environment.rain.Image.Width;
                    values.Height = environment.rain.Image.Height;
                    float rightEdge, leftEdge;
                    int yS;
                    
                    // Adds four extra tile columns on each side of the centre; with a half width
                    // of 640 and 100-pixel tiles this is (6 + 4) * 100 = 1000, covering -360 to
                    // 1640 once moved by the centre.
                    rightEdge = (((int)(halfScreenWidth/pos3.X)) + 4) * pos3.X;
                    leftEdge = -rightEdge;
                    yS = 2;

                    float downEdge, topEdge;

                    // Tile rows get two extra per side, plus the fall offset, so the grid still
                    // covers the screen while it scrolls down.
                    downEdge = (((int)(halfScreenHeight / pos3.Y)) + yS) * pos3.Y + environment.rain.FallPosition / 10f;
                    topEdge = -downEdge;

                    downEdge += halfScreenHeight;
                    topEdge += halfScreenHeight;

                    leftEdge += halfScreenWidth;
                    rightEdge += halfScreenWidth;

                    for (float loop = topEdge; loop < downEdge; loop += values.Height * screenScale.Y)
                    {
                        // Each row is moved by the fall position and by the player's position
                        // divided by the tile size, which makes the rain move slowly as the player
                        // travels.
                        pos2.Y = loop - environment.rain.FallPosition / 10f - nymphList[0].Location().Y / (values.Width * screenScale.X * LevelBorders.resolutionScale.X);
                        for (float loop2 = leftEdge; loop2 < rightEdge; loop2 += values.Width * screenScale.X)
                        {
                            pos2.X = loop2 - nymphList[0].Location().X / (values.Width * screenScale.X * LevelBorders.resolutionScale.X);
                            spriteBatch.Draw(environment.rain.Image, pos2, values, Color.SteelBlue, 0, origin, screenScale, SpriteEffects.None, 0);
                        }
                    }
                }
                #endregion Draws Rain

                Enemies.Draw();

                NymphNode.SetScreenScale = screenScale;
                // Drawn from last to first so that the player, at index 0, is drawn last in this
                // deferred batch and appears on top of the babies.
                for (int lp = nymphList.Count - 1; lp >= 0; lp--)
                    nymphList[lp].Draw();

                #region Draws Oxygen
                // The text markers around each HUD string are passed on to TextWriter as part of
                // the text.
                TextWriter.DrawTextRightJustified("#OXYGEN " + ((int)oxygenScore).ToString() + "#",
                        new Vector2(760 * resolutionScale.X, 30 * resolutionScale.Y), 0.35f * resolutionScale, hudColor);

                TextWriter.DrawText("$ENEMIES " + Enemies.EnemiesKilled.ToString() + "$",
                        new Vector2(40 * resolutionScale.X, 30 * resolutionScale.Y), 0.35f * resolutionScale, hudColor);
                #endregion

                # region Draws Level and HighScore
                // Counts draw time since NewGame in milliseconds; the level goal banner shows for
                // the first four seconds.
                gameTimeTracker += gameTime.ElapsedGameTime.Milliseconds;
                if (gameTimeTracker < 4000)
                {
                    TextWriter.DrawCenteredText("Level " + level + " Make " + goalScore + " oxygen",
                        new Vector2(halfScreenWidth, halfScreenHeight * 0.5f), 0.5f * resolutionScale, hudColor);
                }
                #endregion

                #region Draws Energy Bar
                
                if(gameModeController.UpdateGame)
                {
                    // An empty charge cancels every order, puts the player back in wander mode and
                    // flags the expiry for the speech bubbles; FlockMode is then read again for
                    // the switch below.
                    if (modeCharge <= 0)
                    {
                        selectedNymphOrders = 0;
                        nymphList[0].ClearModes();
                        nymphList[0].ToggleWanderMode();
                        TextBubbleManager.CommandExpired = true;
                    }
                    selectedNymphOrders = nymphList[0].FlockMode;

                    // The trigger presses recorded in ReadController ('1' for left, '2' for right,
                    // '3' for both) are compared with this sequence; a match fills the charge and
                    // sets LevelBorders.cheated.
                    if (LevelBorders.ReadTriggerSequence(8) == "11111112")
                    {
                        modeCharge = maxModeCharge;
                        LevelBorders.cheated = true;
                    }

                    switch (selectedNymphOrders)
                    {
                        case 0:
                            hudColor = Color.LightGray;
                            // With no order active the charge refills faster the fuller it is: at
                            // 50 charge and a 16 ms frame it gains (0.005 + 0.001) * 16 = 0.096,
                            // up to the cap.
                            modeCharge += ((modeCharge / 10000) + 0.001f) * gameTime.ElapsedGameTime.Milliseconds;
                            if (modeCharge > maxModeCharge)
                                modeCharge = maxModeCharge;
                            break;
                        case 1:
                            hudColor = Color.Chartreuse;
                            // Orders 1 and 4 drain 0.004 per millisecond, so a full 100 lasts 25
                            // seconds; orders 2 and 3 drain 0.005, which lasts 20 seconds.
                            modeCharge -= (0.004f) * gameTime.ElapsedGameTime.Milliseconds;
                            break;
                        case 2:
                            hudColor = Color.Red;
                            modeCharge -= (0.005f) * gameTime.ElapsedGameTime.Milliseconds;
                            break;
                        case 3:
                            hudColor = Color.Orange;
                            modeCharge -= (0.005f) * gameTime.ElapsedGameTime.Milliseconds;
                            break;
                        case 4:
                            hudColor = Color.DodgerBlue;
                            modeCharge -= (0.004f) * gameTime.ElapsedGameTime.Milliseconds;
                            break;
                        default:
                            hudColor = Color.White;
                            break;
                    }
                }
                else
                {
                    // While frozen the charge stays put; only the HUD colour is kept in line with
                    // the last order.
                    switch (selectedNymphOrders)
                    {
                        case 0:
                            hudColor = Color.LightGray;
                            break;
                        case 1:
                            hudColor = Color.Chartreuse;
                            break;
                        case 2:
                            hudColor = Color.Red;
                            break;
                        case 3:
                            hudColor = Color.Orange;
                            break;
                        case 4:
                            hudColor = Color.DodgerBlue;
                            break;
                        default:
                            hudColor = Color.White;
                            break;
                    }
                }

                pos.X = 130 * squareScale;
                pos.Y = screenHeight - genericButton.Height / 2 * squareScale;

                values.X = (int)pos.X;
                values.Y = (int)pos.Y;
                values.Height = (int)(30 * squareScale);
                // Fill width is proportional to the charge: 50 of 100 at squareScale 1.4 is 0.5 *
                // 250 * 1.4 = 175 pixels, with the end cap drawn right after it.
                values.Width = (int)(modeCharge / maxModeCharge * maxChargeBarWidth * squareScale);

                spriteBatch.Draw(ChargeBarFill, values, hudColor);

                values.X += values.Width;
                values.Width = (int)(5 * squareScale);
                spriteBatch.Draw(endCap, values, hudColor);

                values.X = (int)(pos.X);
                values.Width = (int)(250 * squareScale);
                // The empty frame is always drawn at full length at 40% opacity over the fill.
                spriteBatch.Draw(ChargeBar, values, new Color(new Vector4(1,1,1,0.4f)));

                values.Width = (int)(5 * squareScale);
                values.X = (int)(values.X + maxChargeBarWidth * squareScale);
                spriteBatch.Draw(cap, values, new Color(new Vector4(1,1,1,0.4f)));
                #endregion

                #region Draws Orders Button
                // The orders button sits above the bar, and the current order icon is drawn into
                // the same rectangle.
                values.X = (int)pos.X - genericButton.Width / 2;
                values.Y = screenHeight - (int)(genericButton.Height / 2 * squareScale + 30);
                values.Width = (int)(genericButton.Width / 2 * squareScale);
                values.Height = (int)(genericButton.Height / 2 * squareScale);

                spriteBatch.Draw(genericButton, values, hudColor);
                #endregion

                #region Draws Current Tree Orders
                Color borderColor = new Color(255, 255, 255, 200);
                // Order 0 (no order) shows no icon; 1 to 4 pick icons 0 to 3.
                if (selectedNymphOrders < 5 && selectedNymphOrders > 0)
                {                    
                    spriteBatch.Draw(nymphOrderIcon[selectedNymphOrders - 1], values, borderColor);
                }
                #endregion

                #region Updates and Draws PixieDusts
                // Pixie dust is updated and culled here in Draw, and only moves while the game
                // updates. After RemoveAt the index is stepped back so the item that moves into
                // that slot is not skipped.
                for (int lp = 0; lp < pixieDustList.Count; lp++)
                {
                    if (gameModeController.UpdateGame)
                    {
                        pixieDustList[lp].Update(gameTime);
                    }
                    if (pixieDustList[lp].removeFlag)
                    {
                        // Only player shots that found a target report a hit position to the
                        // nymphs.
                        if (pixieDustList[lp].aquiredTarget && pixieDustList[lp].playerFiredBullet)
                        {
                            NymphNode.TargetHit = pixieDustList[lp].Location();
                        }
                        pixieDustList.RemoveAt(lp);
                        lp--;
                    }
                    else
                    {
                        pixieDustList[lp].Draw();
                    }
                }
                #endregion

                #region Draws Speech Bubbles;
                speechBubbleManager.Draw();
                #endregion
                
                spriteBatch.End();
                
                #region Draws Imposed Particle Systems

                // Particles are drawn after the sprite batch has ended, with the same camera as
                // the tree, so they appear over the sprites.
                particle_Trail.SetCamera(viewMatrix, projMatrix);
                waterParticles.SetCamera(viewMatrix, projMatrix);
                bioEnergyParticles.SetCamera(viewMatrix, projMatrix);
                pollutionFizzleParticles.SetCamera(viewMatrix, projMatrix);

                particle_Trail.Draw(gameTime);
                waterParticles.Draw(gameTime);
                bioEnergyParticles.Draw(gameTime);
                pollutionFizzleParticles.Draw(gameTime);
                #endregion
                
                #region Draws Game Over Screen
                // The game over image is centred and scaled by resolution; the continue prompt
                // below it pulses through the shared alpha.
                if (gameModeController.GameOver)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    pos.X = (float)(halfScreenWidth - gameOver.Width * 0.5 * resolutionScale.X);
                    pos.Y = (float)(halfScreenHeight - gameOver.Height * 0.5 * resolutionScale.Y);
                    values.X = (int)(pos.X);
                    values.Y = (int)(pos.Y);
                    values.Width = (int)(gameOver.Width * resolutionScale.X);
                    values.Height = (int)(gameOver.Height * resolutionScale.Y);

                    spriteBatch.Draw(gameOver, values, Color.White);

                    if (alpha > 0.6 || alpha < 0.2)
                        iter = -iter;
                    alpha += iter;

                    spriteBatch.Draw(pressAToContinue, new Vector2(screenWidth * 0.5f, screenHeight * 0.7f), null,
                        new Color(new Vector4(1, 1, 1, alpha)), 0, new Vector2(pressAToContinue.Width / 2, pressAToContinue.Height / 2), 0.5f * resolutionScale, SpriteEffects.None, 0);

                    spriteBatch.End();
                }
                #endregion

                #region Draws MiniMap
                if (miniMap && gameModeController.RadarOn)
                {
                    // From here on, drawing goes into the minimap viewport, whose coordinates
                    // start at its own top-left corner.
                    graphics.GraphicsDevice.Viewport = M_Map;

                    graphics.GraphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    // Map scale comes from how deep the world goes: with worldMinY at -6500,
                    // MapHeight is 5000 / 250 = 20, and a 144-pixel map gives a ratio of 7.2.
                    float MapHeight = -(LevelBorders.worldMinY + 1500);
                    MapHeight /= 250;
                    float miniMapScreenRatio = M_Map.Height / MapHeight;
                    Matrix mapMatrix = Matrix.CreateScale(miniMapScreenRatio) * Matrix.CreateTranslation(0, -1, 0);

                    spriteBatch.Draw(mMapTex, new Rectangle(0, 0, screenWidth / 5, screenHeight / 5), new Color(new Vector4(0.2f, 0.5f, 1, 0.4f)));
                    spriteBatch.Draw(mMapOverLay, new Rectangle(0, 0, screenWidth / 5, screenHeight / 5), new Color(new Vector4(1, 1, 1, 0.4f)));
                    // The tree is drawn again, this time with the map matrix in place of the
                    // camera view.
                    tree.Draw(elapsed, mapMatrix, projMatrix);

                    pos = new Vector2();
                    origin = Vector2.Zero;
                    // The map origin is the bottom centre of the minimap, where the tree base
                    // sits.
                    origin.X = M_Map.Width / 2;
                    origin.Y = M_Map.Height;

                    Vector2 pixOrigin = new Vector2(pixel.Width / 2, pixel.Height / 2);

                    // Leaves are placed by the same world depth ratio, so a larger world shrinks
                    // the tree on the map; each leaf is a green pixel scaled by radius * 800 + 4.
                    float treeScale = yAmplitudeAdjust / 10 * M_Map.Height / (-(LevelBorders.worldMinY + 1500) / 10);
                    
                    foreach (Tree.List.Tree.LeafNode leaf in leafList)
                    {
                        pos = leaf.getLocation() * treeScale;

                        // the next line inverts the y coord
                        pos.Y = -(pos.Y);
                        pos += origin;

                        spriteBatch.Draw(pixel, pos, null, Color.Green,
                            0, pixOrigin, leaf.getRadius() * 800 + 4, SpriteEffects.None, 1);
                    }

                    // Enemies and the player are mapped by dividing world position by 5 and by
                    // this value, then multiplying by the map height; with worldMinY at -6500 it
                    // is 1000, so an x of 5000 maps to 5000 / 5 / 1000 * 144 = 144 pixels right of
                    // the origin.
                    float minimapRadar = -(LevelBorders.worldMinY + 1500f) / 5;

                    foreach (Tree.List.Enemy.EnemyNode comp in Enemies.enemyList)
                    {
                        foreach (Vector4 vect in comp.Component)
                        {
                            // Only enemy components whose W value is positive get a red dot.
                            if (vect.W > 0)
                            {
                                pos.X = vect.X / 5 / minimapRadar;
                                pos.Y = vect.Y / 5 / minimapRadar;
                                pos *= M_Map.Height;
                                pos += origin;
                                spriteBatch.Draw(pixel, pos, null, Color.Red,
                                    0, pixOrigin, 4, SpriteEffects.None, 1);
                            }
                        }
                    }

                    // The player is the yellow dot.
                    pos = nymphList[0].Location() / 5 / minimapRadar;
                    pos *= M_Map.Height;
                    pos += origin;
                    spriteBatch.Draw(pixel, pos, null, Color.Yellow, 0, pixOrigin, 4, SpriteEffects.None, 1);

                    spriteBatch.End();
                }
                #endregion
            }
            #endregion

            #region Draw Title Screen
            if(gameModeController.TitleScreen)
            {                
                // The title screen pulses the prompt and runs the enemies in demo mode as a moving
                // background.
                if (alpha > 0.6 || alpha < 0.2)
                    iter = -iter;
                alpha += iter;

                Enemies.DemoMode(gameTime);

                graphics.GraphicsDevice.Clear(new Color(250,250,250));

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                TextWriter.DrawCenteredText("ARBOR", new Vector2(halfScreenWidth, 150*resolutionScale.Y), 1.3f * resolutionScale, new Color(190, 245, 255));
                TextWriter.DrawCenteredText("VITAE", new Vector2(halfScreenWidth, 250*resolutionScale.Y), 1.3f * resolutionScale, new Color(190, 245, 255));

                spriteBatch.Draw(pressAToStart, new Vector2(screenWidth * 0.5f, screenHeight * 0.9f), null,
                    new Color(new Vector4(1, 1, 1, alpha)), 0, new Vector2(pressAToStart.Width / 2, pressAToStart.Height/2), 0.5f * resolutionScale, SpriteEffects.None, 0);

                Enemies.Draw();

                spriteBatch.End();
            }
            #endregion

            #region Draws Menus
            {
                // The menu backdrop is the controller's image when it offers one (such as the
                // pause screenshot), which then replaces menuBackdrop for good; a dark layer at
                // menuDarkness alpha goes over it.
                if (gameModeController.DrawBackdrop)
                {
                    graphics.GraphicsDevice.Viewport = defaultViewport;

                    graphics.GraphicsDevice.Clear(new Color(250,250,250));

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    Rectangle destination = new Rectangle();
                    destination.Width = screenWidth;
                    destination.Height = screenHeight;

                    if (gameModeController.MenuBackdrop != null)
                    {
                        menuBackdrop = gameModeController.MenuBackdrop;
                    }

                    spriteBatch.Draw(menuBackdrop, destination, Color.White);
                    spriteBatch.Draw(menuFader, destination, new Color(0, 0, 0, (int)menuDarkness));

                    spriteBatch.End();
                }

                if (gameModeController.DrawVictoryScreen)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    TextWriter.DrawCenteredText("$$$Victory$$$",
                        new Vector2(halfScreenWidth, halfScreenHeight * 0.5f), 0.6f * resolutionScale, hudColor);
                    TextWriter.DrawCenteredText("You have created " + (int)totalOxygen + " oxygen",
                        new Vector2(halfScreenWidth, halfScreenHeight - halfScreenHeight * 0.15f), 0.4f * resolutionScale, hudColor);
                    // Picks singular or plural by level count.
                    if (level > 1)
                        TextWriter.DrawCenteredText("and saved " + level + " trees",
                            new Vector2(halfScreenWidth, halfScreenHeight), 0.4f * resolutionScale, hudColor);
                    else
                        TextWriter.DrawCenteredText("and saved " + level + " tree",
                            new Vector2(halfScreenWidth, halfScreenHeight), 0.4f * resolutionScale, hudColor);

                    if (alpha > 0.6 || alpha < 0.2)
                        iter = -iter;
                    alpha += iter;

                    spriteBatch.Draw(pressAToContinue, new Vector2(screenWidth * 0.5f, screenHeight * 0.7f), null,
                        new Color(new Vector4(1, 1, 1, alpha)), 0, new Vector2(pressAToContinue.Width / 2, pressAToContinue.Height / 2), 0.5f * resolutionScale, SpriteEffects.None, 0);
                    
                    spriteBatch.End();
                }

                if (gameModeController.DrawCredits)
                {
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    // Reads highScoreTable, so this screen relies on the table created when the
                    // title screen was left.
                    highScoreTable.DisplayCredits();

                    if (alpha > 0.6 || alpha < 0.2)
                        iter = -iter;
                    alpha += iter;

                    spriteBatch.Draw(pressAToContinue, new Vector2(screenWidth * 0.5f, screenHeight * 0.9f), null,
                        new Color(new Vector4(1, 1, 1, alpha)), 0, new Vector2(pressAToContinue.Width / 2, pressAToContinue.Height / 2), 0.5f * LevelBorders.resolutionScale, SpriteEffects.None, 0);

                    spriteBatch.End();
                }

                // Each overlay below is independent; more than one may draw in the same frame if
                // the controller sets several flags.
                if (gameModeController.TypingInput)
                {
                    graphics.GraphicsDevice.Viewport = defaultViewport;
                    
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    TypingManager.DrawKeyboard();
                    spriteBatch.End();
                }

                if (gameModeController.DrawMenu)
                {
                    graphics.GraphicsDevice.Viewport = defaultViewport;

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                    mainMenu.DrawMenu(gameTime);
                    spriteBatch.End();
                }

                if (gameModeController.DrawHighScore)
                {
                    graphics.GraphicsDevice.Viewport = defaultViewport;
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    highScoreTable.DisplayHighScore();

                    if (alpha > 0.6 || alpha < 0.2)
                        iter = -iter;
                    alpha += iter;

                    spriteBatch.Draw(pressAToContinue, new Vector2(screenWidth * 0.5f, screenHeight * 0.9f), null,
                        new Color(new Vector4(1, 1, 1, alpha)), 0, new Vector2(pressAToContinue.Width / 2, pressAToContinue.Height / 2), 0.5f * resolutionScale, SpriteEffects.None, 0);

                    spriteBatch.End();
                }
                if (gameModeController.GamePaused)
                {
                    graphics.GraphicsDevice.Viewport = defaultViewport;

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    Rectangle destination = new Rectangle();
                    destination.Width = screenWidth;
                    destination.Height = screenHeight;

                    spriteBatch.Draw(instructionScreen, destination, Color.White);

                    if (alpha > 0.6 || alpha < 0.2)
                        iter = -iter;
                    alpha += iter;

                    spriteBatch.Draw(pressAToContinue, new Vector2(screenWidth * 0.695f, screenHeight * 0.93f), null,
                        new Color(new Vector4(1, 1, 1, alpha)), 0, new Vector2(pressAToContinue.Width / 2, pressAToContinue.Height / 2), 0.5f * resolutionScale, SpriteEffects.None, 0);

                    spriteBatch.End();
                }
                if (gameModeController.GameDemo)
                {
                    graphics.GraphicsDevice.Viewport = defaultViewport;
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

                    Rectangle destination = new Rectangle();
                    destination.Width = screenWidth;
                    destination.Height = screenHeight;

                    // In demo mode the A prompt pulses with alpha while the B prompt uses 0.8 -
                    // alpha, so the two fade in opposite directions.
                    if (alpha > 0.6 || alpha < 0.2)
                        iter = -iter;

                    // The B prompt reads exit or return depending on whether the demo screen was
                    // reached while exiting.
                    if (gameModeController.Exiting)
                    {
                        spriteBatch.Draw(pressBToExit, new Vector2(screenWidth * 0.305f, screenHeight * 0.93f), null,
                            new Color(new Vector4(1, 1, 1, 0.8f - alpha)), 0, new Vector2(pressBToExit.Width / 2, pressBToExit.Height / 2), 0.5f * resolutionScale, SpriteEffects.None, 0);
                    }
                    else
                    {
                        spriteBatch.Draw(pressBToReturn, new Vector2(screenWidth * 0.305f, screenHeight * 0.93f), null,
                            new Color(new Vector4(1, 1, 1, 0.8f - alpha)), 0, new Vector2(pressBToReturn.Width / 2, pressBToReturn.Height / 2), 0.5f * resolutionScale, SpriteEffects.None, 0);
                    }


                    alpha += iter;

                    spriteBatch.Draw(pressAToPurchase, new Vector2(screenWidth * 0.695f, screenHeight * 0.93f), null,
                        new Color(new Vector4(1, 1, 1, alpha)), 0, new Vector2(pressAToPurchase.Width / 2, pressAToPurchase.Height / 2), 0.5f * resolutionScale, SpriteEffects.None, 0);

                    // The demo image fills the middle 80% of the screen, leaving a 10% border.
                    destination.Width = (int)(screenWidth * 0.8f);
                    destination.Height = (int)(screenHeight * 0.8f);
                    destination.X = (int)(screenWidth * 0.1f);
                    destination.Y = (int)(screenHeight * 0.1f);

                    spriteBatch.Draw(demoScreen, destination, Color.White);

                    spriteBatch.End();
                }
            }
            #endregion

            // The victory check runs after all drawing, so the frame that reaches the goal still
            // shows the game.
            base.Draw(gameTime);

            // Reaching the goal while updating ends the level: trial players go back to the demo
            // screen with the menu set to its first option, while full players get the victory
            // screen and the level's oxygen is added to the run total.
            if (oxygenScore >= goalScore && gameModeController.UpdateGame)
            {
                if (Guide.IsTrialMode)
                {
                    gameModeController.ChangeMode((byte)GameMode.demoReturn);
                    mainMenu.SetMenuOption(0);
                    mainMenu.ReturnOption = false;
                }
                else
                {
                    gameModeController.ChangeMode((byte)GameMode.victory);
                    // Locks the A button for longer than usual: 5 * 0.9^n drops below 0.1 after 38
                    // calls, so the A that was being pressed when the goal was reached does not
                    // skip the victory screen.
                    controllerHistories[0] = 5;
                    totalOxygen += oxygenScore;
                }
            }
        }

        #endregion
        
        private void ReadController(GameTime gameTime)
        {
            // Input is ignored while a system Guide screen is open.
            if (Guide.IsVisible)
                return;

            // A false result from the controller read sends the game to the main menu with the
            // return option selected.
            if (!playerController.ReadController(gameTime))
            {
                mainMenu.SetMenuOption(1);
                mainMenu.ReturnOption = true;
                gameModeController.ChangeMode((byte)GameMode.mainMenu);
            }

            {
                #region Detects Start Button and Ignores it
                if (playerController.ControllerItem(playerController.startButton) == 1)
                {
                    // start button, doing nothing to stop your crazy controllers
                    controllerHistories[0] = controllerHistories[0];
                }
                #endregion

                #region Sets control value histories
                // Each slot is a press lock that decays by 10% per call: 0 is A and menus, 1 is B
                // and cursor moves, 2 is Y and backspace, 3 is X, 4 is the map toggle, 5 is pause,
                // 6 and 7 are the triggers. A lock set to 1 takes 22 calls to drop below 0.1 and
                // 12 to drop below 0.3.
                for (int i = 0; i < controllerHistories.Length; i++)
                {
                    controllerHistories[i] *= 0.9f;
                }
                #endregion

                #region Checks to see which state the game is in to determine what the controller should do
                #region Menu Control
                if (gameModeController.UpdateMenu)
                {
                    #region A button
                    // MenuResult picks the action: 0 starts a new run, 1 to 4 open the selected
                    // item, and 5 exits (in trial mode it shows the demo exit screen instead).
                    if (playerController.ControllerItem(playerController.aButton) == 1 && controllerHistories[0] < 0.1)
                    {
                        switch (mainMenu.MenuResult)
                        {
                            case 0:         // New Game
                                // Level and total are zeroed and the trigger sequence is cleared,
                                // so NewGame then starts at level 1 with a goal of 1000.
                                level = 0;
                                totalOxygen = 0;
                                LevelBorders.ClearTriggerSequence();
                                NewGame();
                                break;
                            case 1:
                                mainMenu.SelectItem();
                                break;
                            case 2:
                                mainMenu.SelectItem();
                                break;
                            case 3:
                                mainMenu.SelectItem();
                                break;
                            case 4:
                                mainMenu.SelectItem();
                                break;
                            case 5:
                                if (Guide.IsTrialMode)
                                {
                                    // Any exception from the mode change or menu calls is
                                    // swallowed here, and the menu stays where it was.
                                    try
                                    {
                                        gameModeController.ChangeMode((byte)GameMode.demoExit);
                                        mainMenu.SetMenuOption(0);
                                        mainMenu.ReturnOption = false;
                                    }
                                    catch
                                    {

                                    }
                                }
                                else
                                    Exit();
                                break;
                        }
                        // assist lockers
                        playerController.ControllerItem(playerController.aButton, 0);
                        // After any A press in the menu all locks are set to 2, which blocks every
                        // button for 29 calls (below 0.1) or 19 calls (below 0.3).
                        for (int i = 0; i < controllerHistories.Length; i++)
                        {
                            controllerHistories[i] = 2;
                        }
                    }
                    #endregion

                    #region Directional Navigation
                    // Up and down lock for 1 (12 calls before the next scroll) while left and
                    // right lock for 0.5, which allows another step after 5 calls, so values
                    // scroll faster sideways than through the menu.
                    if (controllerHistories[0] < 0.3f)
                    {
                        // dPad up
                        if (playerController.ControllerItem(playerController.dPadUp) == 1 ||
                            playerController.ControllerItem(playerController.rightStickY) > 0.5 ||
                            playerController.ControllerItem(playerController.leftStickY) > 0.5)
                        {
                            mainMenu.ScrollUp();
                            controllerHistories[0] = 1;
                        }
                        // dPad down
                        if (playerController.ControllerItem(playerController.dPadDown) == 1 ||
                            playerController.ControllerItem(playerController.rightStickY) < -0.5 ||
                            playerController.ControllerItem(playerController.leftStickY) < -0.5)
                        {
                            mainMenu.ScrollDown();
                            controllerHistories[0] = 1;
                        }
                        // dPad left
                        if (playerController.ControllerItem(playerController.dPadLeft) == 1 ||
                            playerController.ControllerItem(playerController.rightStickX) < -0.5 ||
                            playerController.ControllerItem(playerController.leftStickX) < -0.5)
                        {
                            mainMenu.ScrollLeft();
                            controllerHistories[0] = 0.5f;
                        }
                        // dPad right
                        if (playerController.ControllerItem(playerController.dPadRight) == 1 ||
                            playerController.ControllerItem(playerController.rightStickX) > 0.5 ||
                            playerController.ControllerItem(playerController.leftStickX) > 0.5)
                        {
                            mainMenu.ScrollRight();
                            controllerHistories[0] = 0.5f;
                        }
                    }
                    #endregion
                }
                #endregion
                #region HighScores Control
                else if (gameModeController.UpdateHighScore)
                {
                    // On the high score and credits screens A, once the lock has run down, only
                    // returns to the main menu.
                    if (playerController.ControllerItem(playerController.aButton) == 1 && controllerHistories[0] < 0.1)
                    {
                        gameModeController.ChangeMode((byte)GameMode.mainMenu);
                        controllerHistories[0] = 1;
                    }
                }
                #endregion
                #region Credits Control
                else if (gameModeController.DrawCredits)
                {
                    if (playerController.ControllerItem(playerController.aButton) == 1 && controllerHistories[0] < 0.1)
                    {
                        gameModeController.ChangeMode((byte)GameMode.mainMenu);
                        controllerHistories[0] = 1;
                    }
                }
                #endregion
                #region Controller Input
                else if (gameModeController.TypingInput)
                {
                    // Trial players cannot enter a name; the screen drops straight back to the
                    // main menu with every lock set to 1.
                    if (Guide.IsTrialMode)
                    {
                        gameModeController.ChangeMode((byte)GameMode.mainMenu);
                        for (int i = 0; i < controllerHistories.Length; i++)
                        {
                            controllerHistories[i] = 1;
                        }
                    }

                    #region Directional Navigation
                    if (playerController.ControllerItem(playerController.dPadDown) == 1 ||
                            playerController.ControllerItem(playerController.leftStickY) < -0.3f)
                    {
                        // Cursor moves repeat after 12 calls from a lock of 1; a full vertical
                        // tilt past 0.7 sets the lock to 0.7 (9 calls) and a full sideways tilt
                        // sets it to 0.5 (5 calls), so a harder push repeats faster.
                        if (controllerHistories[1] < 0.3f)
                        {
                            TypingManager.MoveCursorDown();
                            controllerHistories[1] = 1;

                            if (playerController.ControllerItem(playerController.leftStickY) < -0.7f)
                            {
                                controllerHistories[1] = 0.7f;
                            }
                        }
                    }
                    if (playerController.ControllerItem(playerController.dPadUp) == 1 ||
                            playerController.ControllerItem(playerController.leftStickY) > 0.3f)
                    {
                        if (controllerHistories[1] < 0.3f)
                        {
                            TypingManager.MoveCursorUp();
                            controllerHistories[1] = 1;

                            if (playerController.ControllerItem(playerController.leftStickY) > 0.7f)
                            {
                                controllerHistories[1] = 0.7f;
                            }
                        }
                    }
                    if (playerController.ControllerItem(playerController.dPadRight) == 1 ||
                            playerController.ControllerItem(playerController.leftStickX) > 0.3f)
                    {
                        if (controllerHistories[1] < 0.3f)
                        {
                            TypingManager.MoveCursorRight();
                            controllerHistories[1] = 1;

                            if (playerController.ControllerItem(playerController.leftStickX) > 0.7f)
                            {
                                controllerHistories[1] = 0.5f;
                            }
                        }
                    }
                    if (playerController.ControllerItem(playerController.dPadLeft) == 1 ||
                            playerController.ControllerItem(playerController.leftStickX) < -0.3f)
                    {
                        if (controllerHistories[1] < 0.3f)
                        {
                            TypingManager.MoveCursorLeft();
                            controllerHistories[1] = 1;

                            if (playerController.ControllerItem(playerController.leftStickX) < -0.7f)
                            {
                                controllerHistories[1] = 0.5f;
                            }
                        }
                    }
                    #endregion

                    #region Select Character
                    // Either trigger or A types the highlighted key. Once TypingManager reports
                    // the entry is complete, the run total is submitted with the typed name and
                    // the high score display follows.
                    if (playerController.ControllerItem(playerController.rightTrigger) > 0.5f ||
                        playerController.ControllerItem(playerController.leftTrigger) > 0.5f ||
                        playerController.ControllerItem(playerController.aButton) == 1)
                    {
                        if (controllerHistories[0] < 0.1)
                        {
                            TypingManager.TypeKey();
                            controllerHistories[0] = 1;
                            if (TypingManager.ValueIsEntered)
                            {
                                highScoreTable.SubmitScore(totalOxygen + oxygenScore, TypingManager.String);
                                TypingManager.ClearString();
                                gameModeController.ChangeMode((byte)GameMode.displayHighScore);
                                mainMenu.ReturnOption = false;
                                controllerHistories[1] = 1;
                            }
                        }
                    }
                    #endregion

                    #region Delete Character
                    // Either shoulder deletes one character, at most once every 12 calls.
                    if (playerController.ControllerItem(playerController.leftShoulder) == 1 ||
                        playerController.ControllerItem(playerController.rightShoulder) == 1)
                    {
                        if (controllerHistories[2] < 0.3f)
                        {
                            TypingManager.Backspace();
                            controllerHistories[2] = 1;
                        }
                    }
                    #endregion
                }
                #endregion
                #region Title Screen
                else if (gameModeController.TitleScreen)
                {
                    // A or Start leaves the title screen, but only after the high score table
                    // exists; the A lock of 2 stops the same press from also choosing a menu item.
                    if (playerController.ControllerItem(playerController.aButton) == 1 ||
                            playerController.ControllerItem(playerController.startButton) == 1)
                    {
                        InstatiateHighScoreTable();
                        gameModeController.ChangeMode((byte)GameMode.mainMenu);
                        controllerHistories[0] = 2;
                    }
                }
                #endregion
                #region Victory Screen
                else if (gameModeController.DrawVictoryScreen)
                {
                    if (controllerHistories[0] < .1f)
                    {
                        // Continuing from victory does not reset level or totalOxygen, so NewGame
                        // moves on to the next level with a higher goal.
                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.aButton) == 1)
                        {
                            playerController.ControllerItem((int)PlayerControllerAbstracter.defController.backButton, 0);
                            gameModeController.ChangeMode((byte)GameMode.running);
                            controllerHistories[0] = 2;
                            NewGame();
                        }
                    }
                }
                #endregion
                #region Play Controls
                else
                {
                    #region Game Continue Controls
                    // On the instructions screen, A goes back to the main menu.
                    if (gameModeController.GamePaused && playerController.ControllerItem(playerController.aButton) == 1 && controllerHistories[0] < 0.1)
                    {
                        gameModeController.ChangeMode((byte)GameMode.mainMenu);
                        controllerHistories[0] = 1;
                    }
                    #endregion
                    #region Game Demo
                    if (gameModeController.GameDemo)
                    {
                        if (playerController.ControllerItem(playerController.aButton) == 1 && controllerHistories[0] < 0.1)
                        {
                            controllerHistories[0] = 1;
                            // If opening the marketplace throws, a message box is shown and its
                            // callback, NoLoginPurchaseDone, returns to the main menu.
                            try
                            {
                                Guide.ShowMarketplace(playerController.LastActiveController);

                                mainMenu.SetMenuOption(0);
                                mainMenu.ReturnOption = false;
                                gameModeController.ChangeMode((byte)GameMode.mainMenu);
                            }
                            catch
                            {
                                List<string> buttonConditions = new List<string>();
                                buttonConditions.Add("OK");

                                Guide.BeginShowMessageBox(playerController.LastActiveController,
                                    "Not logged in!",
                                    "Only XBox Live members may purchase content.  Please sign in using the XBox Dashboard in order to purchase this game.",
                                    buttonConditions, 0, MessageBoxIcon.None,
                                    NoLoginPurchaseDone, null);
                            }
                        }
                        // B on the demo screen quits the game when it was reached while exiting,
                        // and otherwise returns to the main menu.
                        if (playerController.ControllerItem(playerController.bButton) == 1 && controllerHistories[0] < 0.1)
                        {
                            controllerHistories[1] = 1;
                            if (gameModeController.Exiting)
                            {
                                Exit();
                            }
                            else
                            {
                                gameModeController.ChangeMode((byte)GameMode.mainMenu);
                            }
                        }
                    }
                    #endregion
                    #region Pause & Radar Control
                    // Start at any time, or Back once its lock has run down, opens the main menu.
                    // Return is offered only while a game can still be played; after game over, an
                    // empty tree or the demo screen the menu points to its first option instead.
                    if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.startButton) == 1 ||
                        (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.backButton) == 1 && controllerHistories[5] < 0.1))
                    {
                        controllerHistories[5] = 1;
                        if (gameModeController.GameOver || leafList.Count == 0 || gameModeController.GameDemo)
                        {
                            mainMenu.SetMenuOption(0);
                            mainMenu.ReturnOption = false;
                        }
                        else
                        {
                            mainMenu.SetMenuOption(1);
                            mainMenu.ReturnOption = true;
                        }
                        gameModeController.ChangeMode((byte)GameMode.mainMenu);
                    }
                    #endregion                
                    // to exit the game over screen easily
                    #region Gameover Main Menu Return
                    if (gameModeController.GameOver && playerController.ControllerItem(playerController.aButton) == 1 && controllerHistories[0] < 0.1)
                    {
                        controllerHistories[0] = 1;
                        mainMenu.SetMenuOption(0);
                        mainMenu.ReturnOption = false;
                        gameModeController.ChangeMode((byte)GameMode.mainMenu);

                    }
                    #endregion
                
                    // Gameplay input below is read only while the controller says the player may
                    // act.
                    if (gameModeController.ReadController)
                    {
                        #region Button Mode Interpretation
                        // Each face button toggles one order per press: the first frame toggles
                        // and sets the lock, held frames set the flashing flag so nothing more
                        // happens after the lock runs out, and releasing clears the flag. A is
                        // defend, B summon, Y dragon, X water.
                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.aButton) == 1 && controllerHistories[0] < 0.1 && !flashingCounter[0])
                        {
                            controllerHistories[0] = 1;
                            nymphList[0].ToggleDefendMode();
                            TextBubbleManager.CommandOverride = true;
                        }
                        else if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.aButton) == 1)
                        {
                            flashingCounter[0] = true;
                        }
                        else
                        {
                            flashingCounter[0] = false;
                        }

                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.bButton) == 1 && controllerHistories[1] < 0.1 && !flashingCounter[1])
                        {
                            controllerHistories[1] = 1;
                            nymphList[0].ToggleSummonMode();
                            TextBubbleManager.CommandOverride = true;
                        }
                        else if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.bButton) == 1)
                        {
                            flashingCounter[1] = true;
                        }
                        else
                        {
                            flashingCounter[1] = false;
                        }

                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.yButton) == 1 && controllerHistories[2] < 0.1 && !flashingCounter[2])
                        {
                            controllerHistories[2] = 1;
                            nymphList[0].ToggleDragonMode();
                            TextBubbleManager.CommandOverride = true;
                        }
                        else if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.yButton) == 1)
                        {
                            flashingCounter[2] = true;
                        }
                        else
                        {
                            flashingCounter[2] = false;
                        }

                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.xButton) == 1 && controllerHistories[3] < 0.1 && !flashingCounter[3])
                        {
                            controllerHistories[3] = 1;
                            nymphList[0].ToggleWaterMode();
                            TextBubbleManager.CommandOverride = true;
                        }
                        else if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.xButton) == 1)
                        {
                            flashingCounter[3] = true;
                        }
                        else
                        {
                            flashingCounter[3] = false;
                        }
                        #endregion

                        #region Add Baby Nymph
                        // Only in test mode, each frame the right shoulder is held adds one baby
                        // at the player, with no lock.
                        if (gameModeController.TestMode && playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightShoulder) == 1)
                        {
                            Baby baby = new Baby(nymphList[0].Location());
                            nymphList.Add(baby);
                        }
                        #endregion

                        #region Map On/Off
                        // The left shoulder flips the minimap and radar flags together, once per
                        // 22-call lock.
                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftShoulder) == 1 && controllerHistories[4] < 0.1)
                        {
                            controllerHistories[4] = 1;
                            if (miniMap)
                            {
                                miniMap = false;
                                gameModeController.RadarOn = false;
                            }
                            else
                            {
                                miniMap = true;
                                gameModeController.RadarOn = true;
                            }
                        }
                        #endregion

                        playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightTriggerBuffered);

                        #region Move Nymph
                        // Any right stick deflection fires one pixie dust per frame in the stick's
                        // direction, unless the game is over.
                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightStickX) != 0 ||
                            playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightStickY) != 0)
                        {
                            if (!gameModeController.GameOver)
                            {
                                float rad;

                                // A zero X is replaced by a tiny value so the division below
                                // cannot be by zero; straight up (0, 1) then gives atan(-1e10),
                                // about -pi/2.
                                if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightStickX) == 0)
                                {
                                    rad = 0.0000000001f;
                                }
                                else
                                {
                                    rad = playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightStickX);
                                }

                                // Y is negated because screen Y grows downward. Atan only covers
                                // -pi/2..pi/2, so pi is added when X is negative: stick (-1, 0)
                                // gives atan(0) + pi = pi.
                                rad = -playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightStickY) / rad;
                                rad = (float)Math.Atan(rad);
                                if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightStickX) < 0)
                                {
                                    rad += MathHelper.Pi;
                                }

                                nymphList[0].SetFireAngle(rad);
                                pixieDustList.Add(nymphList[0].Shoot());
                            }
                        }
                        #endregion

                        #region Change Nymph Speed and Adjust Energy Regeneration
                        // Encodes trigger presses as one digit: left adds 1, right adds 2, so both
                        // at once gives 3, stored as the characters '1' to '3' (z + 48). Each
                        // trigger then locks at 2 and needs 19 calls to fall below 0.3.
                        int z = 0;
                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftTrigger) == 1 && controllerHistories[6] < 0.3f)
                        {
                            z = 1;
                            controllerHistories[6] = 2;
                        }

                        if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.rightTrigger) == 1 && controllerHistories[7] < 0.3f)
                        {
                            z += 2;
                            controllerHistories[7] = 2;
                        }

                        if (z != 0)
                            LevelBorders.AddToTriggerSequence((char)(z + 48));
                        #endregion

                        #region Firing type definitions
                        byte controllerType = 2;

                        switch (controllerType)
                        {
                            case (2):
                                {
                                    // default
                                    if (playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftStickX) != 0 ||
                                        playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftStickY) != 0)
                                    {
                                        // The left stick turns the player by a thirtieth of its
                                        // deflection and moves it by the stick's length: (0.6,
                                        // 0.8) gives speed 1, and a centred stick gives 0.
                                        nymphList[0].Rotate(playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftStickX) / 30,
                                            playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftStickY) / 30);
                                    }

                                    nymphList[0].Movement((float)Math.Sqrt(playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftStickX) * playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftStickX) +
                                        playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftStickY) * playerController.ControllerItem((int)PlayerControllerAbstracter.defController.leftStickY)));
                                }
                                break;
                        }

                        #endregion
                    }
                    #endregion
                    #endregion
                }
            }
        }

        #region Create2DProjectionMatrix
        /// <summary>
        /// Builds a flat projection that squeezes the wider axis so world units are square on
        /// screen: at 1280x720, X is scaled by 720 / 1280 = 0.5625 and Y by 1. A Z scale of 0
        /// flattens all depth, and M43 = 0.5 then places everything at depth 0.5 in the row-vector
        /// matrix.
        /// </summary>
        public void Create2DProjectionMatrix()
        {
            float ScaleX, ScaleY;

            float renderedWidth = screenWidth;
            float renderedHeight = screenHeight;

            if (renderedWidth > renderedHeight)
            {
                ScaleX = renderedHeight / renderedWidth;
                ScaleY = 1f;
            }
            else
            {
                ScaleX = 1f;
                ScaleY = renderedWidth / renderedHeight;
            }

            projMatrix = Matrix.CreateScale(ScaleX, ScaleY, 0);
            projMatrix.M43 = 0.5f;
        }
        #endregion
        
        #region Handles Input
        /// <summary>
        /// Updates the view matrix from the player's position.
        /// </summary>
        private void updateInput(GameTime gameTime)
        {
            // The view matrix below moves the player to the origin in tree units (world position
            // divided by yAmplitudeAdjust, with Y flipped by the sign) and then zooms by the X
            // zoom times DrawScale, so the tree, particles and sprites line up.
            KeyboardState keyboardState = Keyboard.GetState();
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

            // calculate view matrix
            viewMatrix = Matrix.CreateTranslation(-nymphList[0].Location().X / yAmplitudeAdjust, nymphList[0].Location().Y / yAmplitudeAdjust, 0) * Matrix.CreateScale(screenScale.X * BinaryTree.DrawScale);
        }
        #endregion

        /// <summary>
        /// Widens the world borders to fit the tree: the extreme leaf positions are found in tree
        /// space, starting from 0 so the origin is always inside, then turned into world units and
        /// padded. The largest leaf Y (kept in yMin) becomes depth below the world origin, padded
        /// by 4000, and X gets 1000 on each side. With yAmplitudeAdjust at 300 and leaves spanning
        /// x -0.3..0.4 and up to y 0.5, the call gets (-4150, -1090, 1120).
        /// </summary>
        private void SetTreeBoundaries()
        {
            float yMin = 0;
            float xMin = 0;
            float xMax = 0;
            float yTemp = 0, 
                xTemp = 0;

            // determining max and min levels of the leaves
            foreach (Tree.List.Tree.LeafNode temp in leafList)
            {
                xTemp = temp.getLocation().X;
                yTemp = temp.getLocation().Y;

                if (xTemp < xMin)
                    xMin = xTemp;
                else if (xTemp > xMax)
                    xMax = xTemp;

                if (yTemp > yMin)
                    yMin = yTemp;
            }
            yMin *= -yAmplitudeAdjust;
            xMin *= yAmplitudeAdjust;
            xMax *= yAmplitudeAdjust;

            LevelBorders.SetWorldChanges(yMin - 4000, xMin - 1000, xMax + 1000);
        }

        #region NoLoginPurchaseDone
        public void NoLoginPurchaseDone(IAsyncResult result)
        {
            // The message box must be closed with its result before the menu is reset to its first
            // option and shown.
            Guide.EndShowMessageBox(result);
            mainMenu.SetMenuOption(0);
            mainMenu.ReturnOption = false;
            gameModeController.ChangeMode((byte)GameMode.mainMenu);
        }
        #endregion

        static void Main(string[] args)
        {
            // The using block disposes the game once Run returns.
            using (ArborVitae game = new ArborVitae())
            {
                game.Run();
            }
        }

        #region Exception Handling
        /// <summary>
        /// Builds a text report with an outer section and, when an inner exception is present, one
        /// inner section; deeper nested exceptions are not included.
        /// </summary>
        public static string DumpException(Exception ex)
        {
            string data = "--------- Outer Exception Data ---------\n";
            data += WriteExceptionInfo(ex);
            ex = ex.InnerException;
            if (ex != null)
            {
                data += "--------- Inner Exception Data ---------\n";
                data += WriteExceptionInfo(ex);
                ex = ex.InnerException;
            }

            return data;
        }

        public static string WriteExceptionInfo(Exception ex)
        {
            return "Null Error Message";
        }
        #endregion
    }
}
