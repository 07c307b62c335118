#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tree.List;
using Tree.List.Nymph;
using Tree.List.Enemy;
using Tree.List.Environment;
using Microsoft.Xna.Framework.Audio;
#endregion

namespace Tree.Managers
{
    /// <summary>
    /// Manages three types of enemies that will harm the tree
    /// over time, each has its own complex particle simulation 
    /// and unique behaviors. Increases in number over time
    /// </summary>
    class Enemy
    {
        //class fields
        public List<EnemyNode> enemyList = new List<EnemyNode>();
        /// <summary>
        /// Holds the truncated whole part of challengeIncrementer, so it only moves in whole steps
        /// even though the incrementer grows by fractions.
        /// </summary>
        private float challengeLevel = 1;
        private Random random = new Random();
        public List<PixieDust> pixieDustList = new List<PixieDust>();
        private SoundBank soundBank;
        //timers
        private double phaseSetPoint = phaseSetpointDefault;
        private double phaseIncrement = 100;
        /// <summary>
        /// Unrounded running total that drives the pollution count directly; with DIFFICULTY_LEVEL
        /// 1.25 and under 500 leaves it grows 1 -&gt; 2.25 -&gt; 3.5 per bump.
        /// </summary>
        private float challengeIncrementer = 1;
        /// <summary>
        /// Subtracted from every spawn Y so new enemies start this far beyond the world's minimum Y
        /// edge.
        /// </summary>
        private const int spawnDistance = 1000;
        /// <summary>
        /// Counts spawn phases from 0 to 4; reaching 5 wraps it to 0 and raises the challenge.
        /// </summary>
        byte state;
        
        private float DIFFICULTY_LEVEL = 1.25f;  //may change max level with this multiplier, 1 should set all at 20
        /// <summary>
        /// The incrementer is capped at maxChallenge * 100, not at maxChallenge itself.
        /// </summary>
        private const int maxChallenge = 600;
        private const double phaseSetpointDefault = 20000;
        
        //class images
        public Texture2D[] sapSuckerSprite;
        public Texture2D[] woodPeckerSprite;
        public Texture2D[] polutionSprite;

        //class collision maps
        public uint[][] sapSuckerCollisionData;
        public uint[][] woodPeckerCollisionData;
        public uint[][] polutionCollisionData;

        //tree and leaf References
        public Tree.List.BinaryTree tree;
        public List<Tree.List.Tree.LeafNode> leafList;
        /// <summary>
        /// Static, so every manager instance and every spawned enemy shares the same scale;
        /// SetTreeScale must run before FindTarget or targets collapse to the origin.
        /// </summary>
        protected static float treeScaleFactor;
        
        private int sapsuckerCount;
        private int woodPeckerCount;
        private int pollutionCount;
        protected double enemiesKilled = 0;
        private double milliseconds;
        private int woodpeckerCounter;
        Sound sound;
        /// <summary>
        /// initializes the enemies sprites and textures
        /// for i don't know why i didn't do this in screens it would make more sense
        /// but since we have this it's the best way to load all their images all the time
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="content"></param>
        public void Initialize(SpriteBatch spriteBatch, ContentManager content, Sound sound)
        {
            // Kept for handing to WoodPecker; the other enemy types take no Sound here.
            this.sound = sound;
            // Each enemy class loads static images and collision maps once, so this must run
            // before any enemy is built or drawn.
            SapSuckers.Initialize(spriteBatch, content);
            WoodPecker.Initialize(spriteBatch, content, sound);
            Polution.Initialize(spriteBatch, content);
        }
        /// <summary>
        /// Resets variables an cleans up lists
        /// </summary>
        public void Reset()
        {
            // The per-type counters are zeroed below to match this empty list; if they drift, the
            // spawn loops in NewEnemyMill under- or over-fill.
            enemyList.Clear();
            //timers
            phaseSetPoint = phaseSetpointDefault;
            state = 0;
            //challeneg
            challengeLevel = 1;
            challengeIncrementer = 1;
            // Needs leafList set, since it reads leafList.Count, so a fresh reset already starts
            // one bump above 1 (2.25 with fewer than 500 leaves).
            IncrementChallenge();
            //counter to limit number enemy types already higher
            enemiesKilled = 0;
            // Static total shared by all EnemyNode instances; clearing it here is what resets the
            // kill score between games.
            EnemyNode.EnemiesKilled = 0;
            sapsuckerCount = 0;
            woodPeckerCount = 0;
            pollutionCount = 0;
        }

        /// <summary>
        /// draws all the enemies in the enemyList
        /// </summary>
        public void Draw()
        {
            foreach (EnemyNode enemy in enemyList)
            {
                enemy.Draw();
            }
        }
        /// <summary>
        /// Run the demo mode
        /// adds new enemies on their own
        /// </summary>
        /// <param name="gameTime"></param>
        public void DemoMode(GameTime gameTime)
        {
            //if no enemies are present make more
            if (enemyList.Count < 1)
            {
                // Uses the char overload, so demo mode keeps exactly one sap sucker at a fixed
                // spot rather than spawning by challenge.
                CreateNewSapSucker('d');
            }
            //update the enemy nodes
            foreach (EnemyNode enemy in enemyList)
            {
                enemy.Update(gameTime);
            }
        }
        /// <summary>
        /// increments or resets the challenge level
        /// bumping the difficulty a bit based on leaves alive
        /// </summary>
        private void IncrementChallenge()
        {
            /*every 500 leaves increase level by amount*/
            challengeIncrementer += ((leafList.Count / 500) + 1) * DIFFICULTY_LEVEL;
            //get a rounded challeneg level
            challengeLevel = (int)challengeIncrementer;
            //limit the challenge incrementer,
            //that many enemies on the screen could cause lag
            if (challengeIncrementer > maxChallenge * 100)
            {
                challengeIncrementer = maxChallenge * 100;
            }
        }
        /// <summary>
        /// updates all the enemies on screen
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            //create new enemies
            NewEnemyMill(gameTime.ElapsedGameTime.Milliseconds);
            //update the enemies
            foreach (EnemyNode enemy in enemyList)
            {
                enemy.Update(gameTime);
                //if pixie collides with enemy block and remove it
                foreach (PixieDust pixieDust in pixieDustList)
                {
                    //if contact kill the nymph, unless infinite bullets is enabled
                    if (enemy.CheckCollision(pixieDust.Location()) && !LevelBorders.InfiniteBullets)
                    {
                        pixieDust.removeFlag = true;
                        //set pixies target to aquire easier
                        if (pixieDust.playerFiredBullet)
                        {
                            pixieDust.aquiredTarget = true;
                        }
                    }
                }
            }
            // Read after the collision pass so kills made this frame count in the score.
            enemiesKilled = EnemyNode.EnemiesKilled;

            //iterate through remove flagged enemies and process the count
            for (int i = 0; i < enemyList.Count; i++)
            {
                if (enemyList[i].State == (byte)EnemyNode.stateMachine.Kill)
                {
                    switch (enemyList[i].EnemyType)
                    {
                        case (byte)EnemyNode.enemyTypes.WoodPecker: woodPeckerCount--; break;
                        case (byte)EnemyNode.enemyTypes.SapSucker: sapsuckerCount--; break;
                        case (byte)EnemyNode.enemyTypes.Polution: pollutionCount--; break;
                        default: break;
                    }
                    // Removal happens in a second pass because removing inside the foreach above
                    // would invalidate its enumerator.
                    enemyList.RemoveAt(i);
                    // Steps back so the element shifted into slot i is not skipped.
                    i--;
                }
            }
        }

        /// <summary>
        /// shows the current challenge level
        /// </summary>
        public float ChallengeLevel
        {
            get { return challengeLevel; }
        }

        /// <summary>
        /// shows enemies killed
        /// </summary>
        public double EnemiesKilled
        {
            get { return enemiesKilled; }
        }
        /// <summary>
        ///controls new enemies arriving on screen, with a timer, of course :P
        /// </summary>
        /// <param name="gameTime"></param>
        private void NewEnemyMill(double gameMilliseconds)
        {
            // Elapsed time accumulates across frames; it is zeroed rather than reduced on each
            // phase, so any overshoot is dropped.
            milliseconds += gameMilliseconds;
            //once the phase time has passed
            if (milliseconds > phaseSetPoint)
            {
                milliseconds = 0;
                //add to state counter (how many freinds we got)
                state++;
                //restart state counter and short wait so the player has a few seconds
                if (state > 4)
                {
                    //increase the shes threat
                    IncrementChallenge();
                    state = 0;
                    //increase wait times
                    phaseSetPoint += phaseIncrement;
                    //increment wood pecker spawn counter
                    woodpeckerCounter++;
                }
                // Compares against the unrounded incrementer, so at 2.25 the loop runs until 3
                // clouds exist; each spawn raises pollutionCount so it ends.
                while(pollutionCount < challengeIncrementer)
                {
                    CreateNewPolution((int)challengeLevel);
                }
                //depending on shes threat level and shess supplies
                while (sapsuckerCount < (((challengeLevel*challengeLevel)/2 + state) ))
                {
                    CreateNewSapSucker((int)challengeLevel);
                }

                //depending on shes threat level and shess supplies
                if (woodpeckerCounter >= 2 && woodPeckerCount < 1)
                {
                    CreateNewWoodPecker(1);
                    woodpeckerCounter = 0;
                }
                
            }
        }
        /// <summary>
        /// creates new Sap Suckers to send to tree
        /// </summary>
        private void CreateNewSapSucker(int level)
        {
            Vector2 target = FindTarget();

            //target an outside vector
            SapSuckers temp = new SapSuckers((random.Next(2) * 4 * LevelBorders.worldMaxX) - (LevelBorders.worldMaxX * 2), (random.Next(10) * LevelBorders.worldMinY / 10) - spawnDistance,level,soundBank);
            //load targets path and traits
            temp.NextTarget(target);
            //give node referance to leaves
            temp.leafList = leafList;
            //passtree scale so it focuses properly on the leaves
            temp.SetTreeScale(treeScaleFactor);
            //add it to the list
            enemyList.Add(temp);
            sapsuckerCount++;
        }

        /// <summary>
        /// Creates a single sap sucker over the screen for demo purposes
        /// </summary>
        /// <param name="c"></param>
        private void CreateNewSapSucker(char c)
        {
                // Same point as the spawn, so the demo bird starts right on its target.
                Vector2 target = new Vector2(200, 500);

            //target an outside vector
            SapSuckers temp = new SapSuckers(200, 500, 0, soundBank);
            //load targets path and traits
            temp.NextTarget(target);
            //give node referance to leaves
            temp.leafList = leafList;
            //passtree scale so it focuses properly on the leaves
            temp.SetTreeScale(treeScaleFactor);
            //add it to the list
            enemyList.Add(temp);
            sapsuckerCount++;
        }
        /// <summary>
        /// creates new pollution to send to tree
        /// </summary>
        private void CreateNewPolution(int level)
        {
            Vector2 target = FindTarget();

            //target an outside vector
            Polution temp = new Polution((random.Next(2) * 4 * LevelBorders.worldMaxX) - (LevelBorders.worldMaxX * 2), (random.Next(10) * LevelBorders.worldMinY / 10) - spawnDistance,level);
            // Gives the instance the manager's polution arrays, which may differ from the static
            // ones Polution.Initialize loaded.
            temp.LoadImages(polutionSprite, polutionCollisionData);
            //load targets path and traits
            temp.NextTarget(target);
            //give node referance to leaves
            temp.leafList = leafList;
            //passtree scale so it focuses properly on the leaves
            temp.SetTreeScale(treeScaleFactor);
            //add it to the list
            enemyList.Add(temp);
            pollutionCount++;
        }

        /// <summary>
        /// creates new wood pecker threat to send at tree
        /// </summary>
        private void CreateNewWoodPecker(int level)
        {
            Vector2 target = FindTarget();

            //target an outside vector
            WoodPecker temp = new WoodPecker((random.Next(2) * 4 * LevelBorders.worldMaxX) - (LevelBorders.worldMaxX * 2), (random.Next(10) * LevelBorders.worldMinY / 10) - spawnDistance,level);
            temp.LoadImages(woodPeckerSprite, woodPeckerCollisionData);
            //give node referance to leaves
            temp.leafList = leafList;
            //passtree scale so it focuses properly on the leaves
            temp.SetTreeScale(treeScaleFactor);
            // Gets the live enemy list, so the woodpecker can see other enemies; it must not add
            // to or remove from it during Update's foreach.
            temp.SetEnemyList(enemyList);

            //add it to the list
            enemyList.Add(temp);
            woodPeckerCount++;
        }

        /// <summary>
        /// so woodpecker and new enemies will target leaves that are alive........:D
        /// creates luck and gives a reason to create more leaves.
        /// could create artificial scarcity when all good leaves are eaten by bad guys...lollol :3
        /// </summary>
        /// <returns></returns>
        private Vector2 FindTarget()
        {
            if (leafList.Count > 0)
            {
                // Leaf positions are in tree space, so they are scaled to world space; the Y sign
                // is left unchanged here.
                return leafList[random.Next(leafList.Count)].getLocation() * treeScaleFactor;
            }
            // With no leaves left, enemies aim at the world origin.
            return new Vector2();
        }
        /// <summary>
        /// Loads the enemies sound file thingy
        /// </summary>
        /// <param name="soundBank"></param>
        public void LoadSounds(SoundBank soundBank)
        {
            this.soundBank = soundBank;
        }
        /// <summary>
        /// don't think we should use this
        /// </summary>
        /// <param name="images"></param>
        public void LoadSapSuckerImages(Texture2D[] images)
        {
        }

        /// <summary>
        /// don't think we should use this
        /// </summary>
        /// <param name="images"></param>
        public void LoadWoodPeckerImages(Texture2D[] images)
        {
        }

        /// <summary>
        /// don't think we should use this
        /// </summary>
        /// <param name="images"></param>
        public void LoadPolutionImages(Texture2D[] images)
        {
        }

        /// <summary>
        /// Sets the tree scale, think its needed for the children
        /// </summary>
        /// <param name="scaleFactor"></param>
        public void SetTreeScale(float scaleFactor)
        {
            // Writes the static field, so the new scale applies to all enemies made afterwards.
            treeScaleFactor = scaleFactor;
        }

    }
}
