/*
 * Holds the state shared by enemy types: position, heading toward a target, health, images with
 * collision data, and a byte state taken from stateMachine plus two extra codes. Screen size, tree
 * scale and kill count are static and shared by all enemies. Initialize fills in the screen size.
 * NextTarget aims the enemy at a point and switches it to STATE_MOVETO, while subclasses supply
 * Update and Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tree.List.Enemy
{
    abstract class EnemyNode
    {
        protected Texture2D[] image;
        protected uint[][] collisionData;
        protected int currentImage;
        protected float xTarget, yTarget;
        protected Vector2 loc;
        protected float angle;
        protected int enemyType;
        protected int health;
        protected byte state;
        protected Vector4[] component;
        public List<Tree.LeafNode> leafList;
        /// <summary>
        /// Static, so SetTreeScale on any instance changes it for every enemy.
        /// </summary>
        protected static float treeScaleFactor;
        public abstract void Update(GameTime gameTime);
        public abstract void Draw();
        protected int targetNode;
        protected static double enemiesKilled = 0;
        protected int l;
        protected static int screenHeight, screenWidth;
        internal enum stateMachine { Wander, MoveTo, Attack, Flee, Kill };
        internal enum enemyTypes { WoodPecker = EnemyClass.woodpecker, SapSucker = EnemyClass.sapsucker, Polution = EnemyClass.pollution };
        /// <summary>
        /// STATE_FALL and STATE_HOLD use 5 and 6, just past the enum's values 0–4.
        /// </summary>
        protected const byte STATE_WANDER = (byte)stateMachine.Wander, STATE_MOVETO = (byte)stateMachine.MoveTo,
            STATE_ATTACK = (byte)stateMachine.Attack, STATE_FLEE = (byte)stateMachine.Flee,
            STATE_DEAD = (byte)stateMachine.Kill, STATE_FALL = 5, STATE_HOLD = 6;
        public EnemyNode() ///<summary>Creates a new Enemy object</summary>
        {

        }

        public static void Initialize()
        {
            // Full screen size is twice the half sizes from LevelBorders.
            screenWidth = Environment.LevelBorders.halfScreenWidth*2;
            screenHeight = Environment.LevelBorders.halfScreenHeight*2;
        }

        public void NextTarget(Vector2 targetLocation)
        {
            xTarget = targetLocation.X;
            yTarget = targetLocation.Y;
            // Nudging xTarget off loc.X keeps the divisor below from being zero when the target is
            // straight above or below.
            if (xTarget - loc.X == 0)
                xTarget = loc.X + 0.0000000001f;
            // Atan only covers −π/2..π/2, so about π is added for targets to the left. For
            // example, target (−1, 0) from the origin gives atan(0) + π ≈ π.
            angle = (float)Math.Atan((yTarget - loc.Y) / (xTarget - loc.X));
            if (xTarget - loc.X < 0)
                angle += 3.14159f;
                state = STATE_MOVETO;
        }


        /// <summary>
        /// Reads from the array set by LoadImages, so that must run first.
        /// </summary>
        public virtual Texture2D CurrentImage() { return image[currentImage]; }

        public virtual float Scale() { return 10f; }
        public float Angle() {return 0f;}

        public float XLocation { get { return loc.X; } set { loc.X = value; } }
        public float YLocation { get { return loc.Y; } set { loc.Y = value; } }
        public Vector2 Location() { return loc; }
        public int EnemyType { get { return enemyType; } }
        public int Health {get {return health;}}
        public int State { get { return state; } }
        public virtual bool CheckCollision(Vector2 location){
            return false;
        }
        public Vector4[] Component {get {return component;}}
        public void SetTreeScale(float scaleFactor) {treeScaleFactor = scaleFactor;}
        public static double EnemiesKilled 
        { get {return enemiesKilled;}
          set { enemiesKilled = value; }
        }
        public void LoadImages(Texture2D[] images, uint[][] collisionData)
        {
            image = images;
            this.collisionData = collisionData;
        }
        public int Mode { get { return state; } }
    }


}
