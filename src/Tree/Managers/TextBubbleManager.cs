/*
 * Chooses, positions and draws one speech bubble at a time, spoken either by a swarm member or by
 * a leaf of the tree. Initialize loads four bubble frames, fifty-one text images and eight rows of
 * allowed text indices, and it must run before Update or Draw. Update adds up elapsed time and
 * picks a new speaker and saying when the interval passes or a static flag is raised. On every
 * pass it then follows that speaker and turns its position into screen coordinates centred on
 * nymphList[0], and Draw renders the chosen frame and text there. The flags and quantity are
 * static, so the setters reach every instance without a reference.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tree.List.Enemy;
using Tree.List.Nymph;
using System;
using System.Collections.Generic;
using Tree.List;
using Tree.List.Environment;
using Tree.List.Tree;

#endregion

namespace Tree.Managers
{
    /// <summary>
    /// Expects nymphList to hold at least one member whenever Update runs, since every pick and
    /// every placement reads nymphList[0].
    /// </summary>
    class TextBubbleManager
    {
        #region Fields

        /// <summary>
        /// How often bubbles appear; zero turns them off
        /// </summary>
        private static int quantity = 50;

        /// <summary>
        /// Used by advisor
        /// determines whether a command will override the bubble expiration
        /// frequency.
        /// </summary>
        private static Boolean commandOverride = false;

        /// <summary>
        /// Used by advisor. Forces all bubbles to expire for this turn.
        /// </summary>
        private static Boolean commandExpired = false;
        
        /// <summary>
        /// When raised it opens the selection gate, and the pass that reaches its branch clears it
        /// without picking a bubble or resetting the timer.
        /// </summary>
        private static Boolean woodPeckerMad = false;

        /// <summary>
        /// Used by advisor.
        /// determines whether a command to a plant will override the bubble
        /// expiration frequency.
        /// </summary>
        private static Boolean treeOverride = false;

        /// <summary>
        /// Used twice: as the factor on the 400-unit offset that pushes the bubble away from its
        /// speaker (700 units), and, doubled, as the draw scale (3.5 times screenScale).
        /// </summary>
        private float scale = 1.75f;
        private Texture2D[] speechBubbles;
        private Texture2D[] text;
        private Vector2 location = new Vector2();
        private Rectangle viewRectangle = new Rectangle();
        private SpriteBatch spriteBatch;
        /// <summary>
        /// Origin for both draws, taken from frame 0's size in Initialize, so all four frames are
        /// placed as if they shared that size.
        /// </summary>
        private Vector2 spriteCenter = new Vector2();

        /// <summary>
        /// Milliseconds since the current bubble was chosen; it is reset to zero on each pick and
        /// drives both the next-pick interval and the five-second lifetime.
        /// </summary>
        private double timeAccumulator;
        private int bubbleIndex;
        private Random random = new Random();
        private List<NymphNode> nymphList;
        private List<EnemyNode> enemyList;
        private List<LeafNode> leafList;
        /// <summary>
        /// Direction from the speaker toward nymphList[0]; it is normalized at pick time and then
        /// snapped to plus or minus one on each axis while placing.
        /// </summary>
        private Vector2 Quadrant = new Vector2();

        private int halfScreenWidth;
        private int halfScreenHeight;
        /// <summary>
        /// Index into speechBubbles, chosen from the signs of Quadrant.
        /// </summary>
        private int bubbleType;
        /// <summary>
        /// Index of the speaker in nymphList when personTalking is 0, or in leafList when it is 1.
        /// </summary>
        private int nymphSpeaking;
        private GameModeController gameModeController;
        private Boolean bubbleExists;
        private int nymphMode;
        /// <summary>
        /// 0 means a swarm member speaks and 1 means a leaf; it selects the branch both when
        /// picking and when following the speaker.
        /// </summary>
        private int personTalking;

        /// <summary>
        /// Each row lists indices into text; the general branch picks rows by flock mode, row 5
        /// serves leaves and row 7 follows an expired command.
        /// </summary>
        private int[][] sayingsAllowedList = new int[8][];

        private float treeScaleFactor;
        /// <summary>
        /// Size of the speaker's list; zero skips screen placement for that pass.
        /// </summary>
        private int listCount;

        #endregion
        #region Initialization

        public void Initialize(SpriteBatch spriteBatch, ContentManager content, List<NymphNode> nymphList, List<EnemyNode> enemyList, List<LeafNode> leafList, GameModeController gameModeController, float treeScaleFactor)
        {
            this.spriteBatch = spriteBatch;
            this.nymphList = nymphList;
            this.enemyList = enemyList;
            this.leafList = leafList;
            this.treeScaleFactor = treeScaleFactor;
            this.gameModeController = gameModeController;
            // Update uses bubbleType values 0 to 3 as direct indices here, so each frame's slot
            // must match the quadrant it is chosen for.
            speechBubbles = new Texture2D[4];
            speechBubbles[0] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubbleDownLeft");
            speechBubbles[1] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubbleDownRight");
            speechBubbles[2] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubbleUpLeft");
            speechBubbles[3] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubbleUpRight");
            text = new Texture2D[51];
            text[0] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_goTeamNanobot");
            text[1] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_hiMom");
            text[2] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_howBoutSomeOrders");
            text[3] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_letsGetBusy");
            text[4] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_ATreeADay");
            text[5] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_CeaseFire");
            text[6] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_Charge");
            text[7] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_Conga");
            text[8] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_cutItOut");
            text[9] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_DinnerIsServed");
            text[10] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_forTheBiosphere");
            text[11] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_waterme");
            text[12] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_Geronimo");
            text[13] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_helpme");
            text[14] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_hey");
            text[15] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_HoldHands");
            text[16] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_holdTheLine");
            text[17] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_HoldUp");
            text[18] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_waterwaterEverywhere");
            text[19] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_LineUp");
            text[20] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_MmmmTasty");
            text[21] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_peskyNanobots");
            text[22] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_PressBlueButton");
            text[23] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_PressRedButton");
            text[24] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_saveme");
            text[25] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_soThirsty");
            text[26] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_StandDown");
            text[27] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_TakeFive");
            text[28] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_ToraToraTora");
            text[29] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_vitaminD");
            text[30] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\lunchBreak");
            text[31] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\openForBusiness");
            text[32] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\paidForThis");
            text[33] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\sapsuckers");
            text[34] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\tinyMachines");
            text[35] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\treeNinjas");
            text[36] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\treesplosion");
            text[37] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\weDeliver");
            text[38] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\wheresWater");
            text[39] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\whereTo");
            text[40] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\videoGames");
            text[41] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\spirit");
            text[42] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_todaysDefenseIs");
            text[43] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_tryY");
            text[44] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_goal");
            text[45] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_fillerUp");
            text[46] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_takeSomeOThat");
            text[47] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_videoGameCharacters");
            text[48] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_tvLooksFat");
            text[49] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_lookGoodInOrange");
            text[50] = content.Load<Texture2D>("Content\\Picture\\speechBubbles\\speechBubble_lostAContact");
            // Entries are positions in text, so every value must stay below 51, and a row's length
            // sets how many sayings that row can pick from.
            sayingsAllowedList[0] = new int[15];
            sayingsAllowedList[0][0] = 0;
            sayingsAllowedList[0][1] = 1;
            sayingsAllowedList[0][2] = 2;
            sayingsAllowedList[0][3] = 3;
            sayingsAllowedList[0][4] = 22;
            sayingsAllowedList[0][5] = 23;
            sayingsAllowedList[0][6] = 30;
            sayingsAllowedList[0][7] = 33;
            sayingsAllowedList[0][8] = 40;
            sayingsAllowedList[0][9] = 42;
            sayingsAllowedList[0][10] = 43;
            sayingsAllowedList[0][11] = 47;
            sayingsAllowedList[0][12] = 48;
            sayingsAllowedList[0][13] = 49;
            sayingsAllowedList[0][14] = 50;
            sayingsAllowedList[1] = new int[7];
            sayingsAllowedList[1][0] = 10;
            sayingsAllowedList[1][1] = 16;
            sayingsAllowedList[1][2] = 31;
            sayingsAllowedList[1][3] = 32;
            sayingsAllowedList[1][4] = 34;
            sayingsAllowedList[1][5] = 35;
            sayingsAllowedList[1][6] = 41;
            sayingsAllowedList[2] = new int[11];
            sayingsAllowedList[2][0] = 10;
            sayingsAllowedList[2][1] = 6;
            sayingsAllowedList[2][2] = 28;
            sayingsAllowedList[2][3] = 12;
            sayingsAllowedList[2][4] = 31;
            sayingsAllowedList[2][5] = 32;
            sayingsAllowedList[2][6] = 34;
            sayingsAllowedList[2][7] = 40;
            sayingsAllowedList[2][8] = 41;
            sayingsAllowedList[2][9] = 46;
            sayingsAllowedList[2][10] = 44;
            sayingsAllowedList[3] = new int[8];
            sayingsAllowedList[3][0] = 7;
            sayingsAllowedList[3][1] = 19;
            sayingsAllowedList[3][2] = 15;
            sayingsAllowedList[3][3] = 31;
            sayingsAllowedList[3][4] = 32;
            sayingsAllowedList[3][5] = 35;
            sayingsAllowedList[3][6] = 36;
            sayingsAllowedList[3][7] = 39;
            sayingsAllowedList[4] = new int[12];
            sayingsAllowedList[4][0] = 9;
            sayingsAllowedList[4][1] = 18;
            sayingsAllowedList[4][2] = 3;
            sayingsAllowedList[4][3] = 31;
            sayingsAllowedList[4][4] = 32;
            sayingsAllowedList[4][5] = 34;
            sayingsAllowedList[4][6] = 35;
            sayingsAllowedList[4][7] = 36;
            sayingsAllowedList[4][8] = 37;
            sayingsAllowedList[4][9] = 38;
            sayingsAllowedList[4][10] = 39;
            sayingsAllowedList[4][11] = 45;
            sayingsAllowedList[5] = new int[1];
            sayingsAllowedList[5][0] = 25;
            sayingsAllowedList[6] = new int[5];
            sayingsAllowedList[6][0] = 20;
            sayingsAllowedList[6][1] = 21;
            sayingsAllowedList[6][2] = 4;
            sayingsAllowedList[6][3] = 8;
            sayingsAllowedList[6][4] = 14;
            sayingsAllowedList[7] = new int[4];
            sayingsAllowedList[7][0] = 5;
            sayingsAllowedList[7][1] = 17;
            sayingsAllowedList[7][2] = 26;
            sayingsAllowedList[7][3] = 27;
            // The half-screen sizes are copied once here, so later changes in LevelBorders go
            // unseen, while screenScale is read live in Update and Draw.
            this.halfScreenWidth = LevelBorders.halfScreenWidth;
            this.halfScreenHeight = LevelBorders.halfScreenHeight;
            spriteCenter.X = speechBubbles[0].Width / 2;
            spriteCenter.Y = speechBubbles[0].Height / 2;
        }
        
        #endregion

        #region Update

        /// <summary>
        /// updates the current speech bubble
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // A quantity of zero or below skips the whole pass, so the timer stops, and Draw hides
            // the bubble as well.
            if (quantity > 0)
            {
                timeAccumulator += gameTime.ElapsedGameTime.TotalMilliseconds;
                // The regular interval is 15000 - quantity * 50 ms, so 50 gives 12500 ms and 250
                // gives 2500 ms; any raised flag opens the gate early instead. Below 5000 ms, new
                // bubbles replace old ones before they expire.
                if (timeAccumulator > 15000 - (quantity * 50) || commandOverride || commandExpired || woodPeckerMad || treeOverride)
                {
                    // Whatever opened the gate, at least one second must pass since the last pick;
                    // flags left raised wait here and are handled on a later pass.
                    if (timeAccumulator > 1000)
                    {
                        // The flag is read and cleared together, so one expiration gets one
                        // chance: if the flock-mode-0 check or the one-in-three roll fails, the
                        // pass falls through to the branches below and a regular saying is picked
                        // instead.
                        Boolean expired = commandExpired;
                        commandExpired = false;
                        if (expired && nymphList[0].FlockMode == 0 && random.Next(3) == 0)
                        {
                            bubbleExists = true;
                            timeAccumulator = 0;
                            personTalking = 0;
                            listCount = nymphList.Count;
                            nymphMode = nymphList[0].FlockMode;
                            // Row 7 holds the sayings reserved for this case.
                            bubbleIndex = sayingsAllowedList[7][random.Next(sayingsAllowedList[7].Length)];
                            if (nymphList.Count == 1)
                            {
                                nymphSpeaking = 0;
                            }
                            else
                            {
                                // Index 0 is the reference member the screen is centred on, so it
                                // speaks only when alone; for four members Next(3) gives 0 to 2,
                                // making the speaker 1, 2 or 3.
                                nymphSpeaking = random.Next(nymphList.Count - 1) + 1;
                            }
                            location = nymphList[nymphSpeaking].Location();
                            // Only the signs of this direction are used later, to pick the frame
                            // and the side the bubble is pushed toward.
                            Quadrant = nymphList[0].Location() - location;
                            Quadrant.Normalize();
                        }
                        else if (woodPeckerMad)
                        {
                            woodPeckerMad = false;
                        }
                        else
                        {
                            // Only this branch clears commandOverride, so a raised override keeps
                            // opening the gate until a regular pick happens.
                            commandOverride = false;
                            bubbleExists = true;
                            timeAccumulator = 0;
                            personTalking = 0;
                            // One pass in ten, or any pass with a pending plant command, lets a
                            // leaf speak instead of a swarm member, while the tree has leaves.
                            if ((random.Next(10) == 0 || treeOverride) && leafList.Count > 0)
                            {
                                personTalking = 1;
                                treeOverride = false;
                            }
                            switch (personTalking)
                            {
                                case 0:
                                    listCount = nymphList.Count;
                                    nymphMode = nymphList[0].FlockMode;
                                    // Flock mode selects the row, so FlockMode must lie between 0
                                    // and 7; mode 3, for example, picks one of the eight indices
                                    // in row 3.
                                    bubbleIndex = sayingsAllowedList[nymphMode][random.Next(sayingsAllowedList[nymphMode].Length)];
                                    if (nymphList.Count == 1)
                                    {
                                        nymphSpeaking = 0;
                                    }
                                    else
                                    {
                                        nymphSpeaking = random.Next(nymphList.Count - 1) + 1;
                                    }
                                    location = nymphList[nymphSpeaking].Location();
                                    Quadrant = nymphList[0].Location() - location;
                                    Quadrant.Normalize();
                                    break;
                                case 1:
                                    // listCount is non-zero here because the leaf list was checked
                                    // above.
                                    this.listCount = leafList.Count;
                                    bubbleIndex = sayingsAllowedList[5][random.Next(sayingsAllowedList[5].Length)];
                                    // leafList is not empty here (checked above), so the index
                                    // is valid.
                                    nymphSpeaking = random.Next(leafList.Count);
                                    // Leaf positions are scaled by treeScaleFactor and have Y
                                    // negated before being compared with swarm locations; the same
                                    // conversion is repeated while following the leaf.
                                    location = leafList[nymphSpeaking].getLocation() * treeScaleFactor;
                                    location.Y *= -1;
                                    Quadrant = nymphList[0].Location() - location;
                                    Quadrant.Normalize();
                                    break;
                            }
                        }
                    }
                }
                // A bubble lives five seconds after its pick; the check comes after the pick, so a
                // bubble chosen this pass, with the accumulator just reset, survives.
                if (timeAccumulator >= 5000)
                {
                    bubbleExists = false;
                }
                // Placement is redone every pass so the bubble follows a moving speaker.
                if (bubbleExists)
                {
                    switch (personTalking)
                    {
                        case 0:
                            // The list can shrink while a bubble is shown, so an index past the
                            // end falls back to the last member rather than throwing.
                            if (nymphSpeaking >= nymphList.Count)
                            {
                                location = nymphList[nymphList.Count - 1].Location();
                            }
                            else
                            {
                                location = nymphList[nymphSpeaking].Location();
                            }
                            break;
                        case 1:
                            // With no leaves left, listCount is zero and location keeps its
                            // screen place from the previous pass.
                            this.listCount = leafList.Count;
                            if (leafList.Count > 0)
                            {
                                if (nymphSpeaking >= leafList.Count)
                                {
                                    // Same fallback as for swarm members, using the last leaf.
                                    location = leafList[listCount - 1].getLocation() * treeScaleFactor;
                                    location.Y *= -1;
                                }
                                else
                                {
                                    location = leafList[nymphSpeaking].getLocation() * treeScaleFactor;
                                    location.Y *= -1;
                                }
                            }
                            break;
                    }
                    // Offsets are taken from nymphList[0], which becomes the screen centre once
                    // the half-screen sizes are added below.
                    if (listCount != 0)
                    {
                        location -= nymphList[0].Location();
                        // The signs select the frame and snap Quadrant to plus or minus one: (0.6,
                        // -0.8) gives frame 3 and (1, -1). Because snapping keeps the signs, later
                        // passes reselect the same frame until a new pick.
                        if (Quadrant.X >= 0)
                        {
                            if (Quadrant.Y <= 0)
                            {
                                bubbleType = 3;
                                Quadrant.X = 1;
                                Quadrant.Y = -1;
                            }
                            else
                            {
                                bubbleType = 1;
                                Quadrant.X = 1;
                                Quadrant.Y = 1;
                            }
                        }
                        else
                        {
                            if (Quadrant.Y <= 0)
                            {
                                bubbleType = 2;
                                Quadrant.X = -1;
                                Quadrant.Y = -1;
                            }
                            else
                            {
                                bubbleType = 0;
                                Quadrant.X = -1;
                                Quadrant.Y = 1;
                            }
                        }
                        // The bubble is pushed 700 units against Quadrant, away from nymphList[0];
                        // with Quadrant (1, -1), X drops by 700 and Y rises by 700.
                        location.X -= 400 * Quadrant.X * scale;
                        location.Y -= 400 * Quadrant.Y * scale;
                        // World offsets become pixels through screenScale, and the half-screen
                        // sizes then move the reference to the centre of the screen.
                        location *= LevelBorders.screenScale;
                        location.X += halfScreenWidth;
                        location.Y += halfScreenHeight;
                    }
                }
            }
        }

        /// <summary>
        /// Write-only and static; once raised, it opens the selection gate on every pass past one
        /// second until a regular pick clears it.
        /// </summary>
        public static Boolean CommandOverride
        {
            set { commandOverride = value; }
        }

        /// <summary>
        /// Raising it gives the next eligible pick a one-in-three chance at a row-7 saying when
        /// flock mode is 0, and that pass clears it either way.
        /// </summary>
        public static Boolean CommandExpired
        {
            set { commandExpired = value; }
        }

        /// <summary>
        /// Raising it makes the next regular pick come from a leaf if the tree has any, and it
        /// stays raised until a leaf is picked.
        /// </summary>
        public static Boolean TreeOverride
        {
            set { treeOverride = value; }
        }

        /// <summary>
        /// Values of 280 or more make the regular interval one second or less, so the one-second
        /// floor in Update sets the pace.
        /// </summary>
        public static int Amount
        {
            set { quantity = value; }
        }
        #endregion

        /// <summary>
        /// Read on every later Update pass wherever leaf positions are converted, so a leaf already
        /// speaking moves with the new factor.
        /// </summary>
        public void SetTreeScaleFactor(float factor)
        {
            this.treeScaleFactor = factor;
        }

        #region Rendering + live text bubbles

        /// <summary>
        /// Draws the current speech bubble and its text
        /// </summary>
        public void Draw()
        {
            // Nothing is drawn after game over, before the first pick, or while quantity is zero
            // or below.
            if (!gameModeController.GameOver && bubbleExists && quantity > 0)
            {
                // The source rectangle starts at the texture origin and takes the frame's size,
                // and the text draw reuses it, so each text image is cut to the current frame's
                // size.
                viewRectangle.Width = speechBubbles[bubbleType].Width;
                viewRectangle.Height = speechBubbles[bubbleType].Height;
                spriteBatch.Draw(speechBubbles[bubbleType], location, viewRectangle, Color.White, 0, spriteCenter, LevelBorders.screenScale * 2 * scale, SpriteEffects.None, 1);
                // The text is drawn with the same position, origin, scale and layer as the frame,
                // so the two line up.
                spriteBatch.Draw(text[bubbleIndex], location, viewRectangle, Color.White, 0, spriteCenter, LevelBorders.screenScale * 2 * scale, SpriteEffects.None, 1);
            }
        }

        #endregion
    }
}
