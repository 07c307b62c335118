#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tree.List.Environment;
using Tree.Managers;
#endregion

namespace Tree.List.Enemy
{
    /// <summary>
    /// A woodpecker hunts the sap-sucker swarms: it flies to the leaf a swarm is draining, eats
    /// the swarm's beetles one at a time and pecks the leaf as it does. Its single component is
    /// the bird itself.
    /// </summary>
    class WoodPecker : EnemyNode
    {
        //class variables
        static SpriteBatch spriteBatch;
        static Texture2D[] images;
        static uint[][] collisionMap;
        static Sound sound;
        static Vector2 location = new Vector2();
        static Vector2 spriteCenter = new Vector2();
        /// <summary>
        /// Milliseconds between two pecks while it feeds on a swarm.
        /// </summary>
        const float peckTime = 500;
        private Random random = new Random();
        private int speed = 15;
        private int challengeLevel;
        private float peckTimer;
        /// <summary>
        /// The manager's live enemy list, read to find swarms and never changed here.
        /// </summary>
        private List<EnemyNode> enemyList;
        private SapSuckers prey;

        public WoodPecker(int xLoc, int yLoc, int challengeLevel)
        {
            this.challengeLevel = challengeLevel;
            state = (byte)stateMachine.Wander;
            enemyType = (byte)enemyTypes.WoodPecker;
            loc.X = xLoc;
            loc.Y = yLoc;
            // Ten hits of pixie dust a level bring it down.
            health = 10 * challengeLevel;
            // X and Y are its position, Z its heading, and W above 0 while it is alive.
            component = new Vector4[] { new Vector4(loc, 0, 1) };
        }

        /// <summary>
        /// Loads the shared image and collision map; must run before any woodpecker is drawn.
        /// </summary>
        public static void Initialize(SpriteBatch spriteBatch, ContentManager content, Sound sound)
        {
            WoodPecker.spriteBatch = spriteBatch;
            WoodPecker.sound = sound;

            images = new Texture2D[1];
            images[0] = content.Load<Texture2D>("Content\\Picture\\enemySprites\\woodPecker");

            collisionMap = new uint[images.Length][];
            for (int i = 0; i < images.Length; i++)
            {
                collisionMap[i] = new uint[images[i].Width * images[i].Height];
                images[i].GetData<uint>(collisionMap[i]);
            }
        }

        public void SetEnemyList(List<EnemyNode> enemyList)
        {
            this.enemyList = enemyList;
        }

        public override float Scale()
        {
            return 0.75f;
        }

        public override void Update(GameTime gameTime)
        {
            switch (state)
            {
                case (byte)stateMachine.Wander: Wander(); break;
                case (byte)stateMachine.MoveTo: MoveTo(); break;
                case (byte)stateMachine.Attack: Attack(gameTime.ElapsedGameTime.Milliseconds); break;
                default: break;
            }
            component[0].X = loc.X;
            component[0].Y = loc.Y;
            component[0].Z = angle;
        }

        /// <summary>
        /// Looks for a swarm that drains a leaf and flies at it; with none, it drifts toward the
        /// tree, now and then turning at random.
        /// </summary>
        private void Wander()
        {
            foreach (EnemyNode enemy in enemyList)
            {
                SapSuckers swarm = enemy as SapSuckers;
                if (swarm != null && swarm.State == (byte)stateMachine.Attack && swarm.Health > 0)
                {
                    prey = swarm;
                    state = (byte)stateMachine.MoveTo;
                    return;
                }
            }
            if (random.Next(100) == 0)
            {
                angle = (float)(random.Next(360) * Math.PI / 180);
            }
            else if (random.Next(20) == 0)
            {
                Heading(new Vector2(0, LevelBorders.worldMinY / 2));
            }
            loc.X += (float)(Math.Cos(angle) * speed / 3);
            loc.Y += (float)(Math.Sin(angle) * speed / 3);
        }

        /// <summary>
        /// Flies at the swarm and starts to feed within 100 units of it.
        /// </summary>
        private void MoveTo()
        {
            if (!PreyAlive())
                return;
            Heading(prey.Location());
            loc.X += (float)(Math.Cos(angle) * speed);
            loc.Y += (float)(Math.Sin(angle) * speed);
            if (10000 > Vector2.DistanceSquared(loc, prey.Location()))
            {
                state = (byte)stateMachine.Attack;
            }
        }

        /// <summary>
        /// Stays on the swarm, and each peck eats one beetle and damages the leaf it drains.
        /// </summary>
        private void Attack(float elapsedTime)
        {
            if (!PreyAlive())
                return;
            loc = prey.Location();
            peckTimer += elapsedTime;
            if (peckTimer >= peckTime)
            {
                peckTimer = 0;
                prey.KillABug();
                Tree.LeafNode leaf = prey.AttackingNode;
                if (leaf != null)
                {
                    leaf.DamageNode(challengeLevel);
                }
                sound.Play("peck");
            }
        }

        /// <summary>
        /// Drops a swarm that has no beetles left and goes back to wandering.
        /// </summary>
        private bool PreyAlive()
        {
            if (prey == null || prey.Health <= 0 || prey.State == (byte)stateMachine.Kill)
            {
                prey = null;
                state = (byte)stateMachine.Wander;
                return false;
            }
            return true;
        }

        private void Heading(Vector2 target)
        {
            angle = (float)Math.Atan2(target.Y - loc.Y, target.X - loc.X);
        }

        /// <summary>
        /// Pixie dust within the bird's radius hits it; the hit that takes its last health counts
        /// as a kill and marks it for removal.
        /// </summary>
        public override bool CheckCollision(Vector2 location)
        {
            if (health <= 0)
                return false;
            // Squared hit radius of an eighth of the sprite's pixel count, as for the other
            // enemies.
            if (Vector2.DistanceSquared(location, loc) < images[0].Width * images[0].Height / 8)
            {
                health--;
                if (health <= 0)
                {
                    enemiesKilled++;
                    component[0].W = 0;
                    state = (byte)stateMachine.Kill;
                }
                return true;
            }
            return false;
        }

        public override void Draw()
        {
            if (component[0].W <= 0)
                return;
            // World to screen: offset by the player, apply the zoom, then centre on the screen.
            location = loc - LevelBorders.playerLocation;
            location *= LevelBorders.screenScale;
            location.X += LevelBorders.halfScreenWidth;
            location.Y += LevelBorders.halfScreenHeight;

            spriteCenter.X = images[0].Width / 2;
            spriteCenter.Y = images[0].Height / 2;
            spriteBatch.Draw(images[0], location, null, Color.White, angle, spriteCenter,
                Scale() * LevelBorders.screenScale, SpriteEffects.None, 1);
        }
    }
}
