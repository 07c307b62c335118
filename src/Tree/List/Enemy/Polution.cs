#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Tree.List;
using Tree.List.Environment;
#endregion

namespace Tree.List.Enemy
{
    /// <summary>
    /// Polution enemy Does high damage to the trees health, but a little slow at destruction
    /// cloud disperses killing itself nice trick for an enemy, also can go to the waterpool if
    /// there is one
    /// </summary>
    class Polution : EnemyNode
    {
        //class variables
        static byte[] movingImageSequence = new byte[1];
        static byte[] attackingImageSequence = new byte[1];
        /// <summary>
        /// Squared distance, so clouds reach about 447 world units from their centre before
        /// particles are turned back.
        /// </summary>
        const int maxRange = 200000;
        private const float scale = 0.5f;
        private Random random;
        private int speed;
        private int challengeLevel;
        private float elapsedTime;
        /// <summary>
        /// Statics are shared by all clouds; location, viewRectangle and spriteCenter are scratch
        /// values reused per particle while drawing.
        /// </summary>
        static SpriteBatch spriteBatch;
        static Texture2D[] images;
        byte[] imageSequence;
        static uint[][] collisionMap;
        static int occlusionBuffer;
        float animationFrame;
        static Rectangle viewRectangle = new Rectangle();
        static Vector2 location = new Vector2();
        static Vector2 spriteCenter = new Vector2();
        
        /// <summary>
        /// Constructor is loaded with chanllenge and new location
        /// </summary>
        /// <param name="xLoc"></param>
        /// <param name="yLoc"></param>
        /// <param name="challengeLevel"></param>
        public Polution(int xLoc, int yLoc, int challengeLevel)
        {
            this.challengeLevel = challengeLevel;
            state = (byte)stateMachine.Wander;
            enemyType = (byte)enemyTypes.Polution;
            speed = 20;
            random = new Random();
            //load junk
            loc.X = xLoc;
            loc.Y = yLoc;
            health = 25;
            // Each Vector4 is one particle: X and Y are position, Z is heading in radians, W above
            // 0 means alive.
            component = new Vector4[25];
            //draw
            for (int i = 0; i < component.Length; i++)
            {
                // Particles scatter over a 50x50 square from the spawn point; W starts at
                // challengeLevel, so a level of 0 or below spawns the cloud with every particle
                // already dead.
                component[i] = new Vector4(loc.X + random.Next(50), loc.Y + random.Next(50),
                    (float)(random.Next(360) * System.Math.PI / 180), challengeLevel);
            }
            //images
            imageSequence = Polution.movingImageSequence;
        }

        /// <summary>
        /// initialize class colidion map and image arrays loadd with images from file
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="content"></param>
        public static void Initialize(SpriteBatch spriteBatch, ContentManager content)
        {
            Polution.spriteBatch = spriteBatch;

            images = new Texture2D[1];
            images[0] = content.Load<Texture2D>("Content\\Picture\\enemySprites\\Pollution2");
            // Every map uses frame 0's pixel count, which only holds while the array has this one
            // image.
            int pixelCount = images[0].Width * images[0].Height;

            collisionMap = new uint[images.Length][];
            // Create the pixel array used for collision detection
            for (int i = 0; i < images.Length; i++)
            {
                //initialize the collision data
                collisionMap[i] = new uint[pixelCount];
                images[i].GetData<uint>(collisionMap[i], 0, pixelCount);
            }
            // Half the sprite width of slack so particles partly on screen are still drawn.
            occlusionBuffer = images[0].Width / 2;
        }
        
        /// <summary>
        /// runs through each child particle and draws it with the proper sprite
        /// </summary>
        public override void Draw()
        {
            foreach (Vector4 p in component)
            {
                if (p.W > 0)
                {
                    //convert to world coords

                    location.X = p.X;
                    location.Y = p.Y;
                    //convert loc to world relative
                    location -= LevelBorders.playerLocation;
                    //convert loc to screen scale
                    location *= LevelBorders.screenScale;
                    //convert loc from playing center coord to center of screen
                    location.X += LevelBorders.halfScreenWidth;
                    location.Y += LevelBorders.halfScreenHeight;
                    //if not occluded (off screen), draw
                    if (location.X > -occlusionBuffer &&
                        location.X < screenWidth + occlusionBuffer &&
                        location.Y < screenHeight + occlusionBuffer &&
                        location.Y > -occlusionBuffer)
                    {
                        viewRectangle.Width = images[imageSequence[(int)animationFrame]].Width;
                        viewRectangle.Height = images[imageSequence[(int)animationFrame]].Height;

                        //converts to world coord center for proper center rotation
                        spriteCenter.X = viewRectangle.Width / 2;
                        spriteCenter.Y = viewRectangle.Height / 2;

                        spriteBatch.Draw(images[imageSequence[(int)animationFrame]], location, viewRectangle,
                            Color.White, 0, spriteCenter, Scale() * LevelBorders.screenScale, SpriteEffects.None, 1);
                    }
                }
            }
        }
        
        /// <summary>
        /// returns the scale of the image
        /// </summary>
        /// <returns></returns>
        public override float Scale()
        {
            return 0.75f;
        }

        /// <summary>
        /// updates the node and calls status methods
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime)
        {
            //get times
            elapsedTime = gameTime.ElapsedGameTime.Milliseconds;
            //set animation
            animationFrame += elapsedTime / 20;
            //reset noobishly if out of frame range
            if (animationFrame >= imageSequence.Length)
            {
                animationFrame = 0;
            }
            //calls different functions based on node status
            switch (state)
            {
                case (byte)stateMachine.Wander: Wander(); break;
                case (byte)stateMachine.MoveTo: MoveTo(); break;
                case (byte)stateMachine.Attack: Attack(); break;
                case (byte)stateMachine.Flee: Flee(); break;
                default: break;
            }
        }

        /// <summary>
        /// simple state change method for changing status and image
        /// </summary>
        /// <param name="newState"></param>
        private void ChangeState(byte newState)
        {
            state = newState;
            switch (state)
            {
                case (byte)stateMachine.Attack: imageSequence = Polution.attackingImageSequence; break;
                case (byte)stateMachine.MoveTo: imageSequence = Polution.movingImageSequence; break;
                case (byte)stateMachine.Wander: imageSequence = Polution.movingImageSequence; break;
                default: break;
            }
            //reset image counter
            if (animationFrame >= imageSequence.Length)
            {
                animationFrame = 0;
            }
        }

        /// <summary>
        /// the status is attack, this is what it does:)
        /// is kind derectional as the particles move around for no reason creating
        /// a dynamic screne, right...but the damage method is the one that i had in mind
        /// by killing leaves that get selected nearby
        /// </summary>
        private void Attack()
        {
            // Called twice, so particles move at double speed while attacking.
            MoveSprites();
            MoveSprites();
            //small chance to stop attacking
            if(random.Next(250) == 0)
            {
                ChangeState((byte)stateMachine.Wander);
            }
            //looses pulling them down taking damage
            if (targetNode < leafList.Count && leafList.Count>0)
            {
                leafList[targetNode].DamageNode(10 * challengeLevel);
            }
            // The cloud's world position is divided by 15000 times the resolution scale and Y
            // flipped to place the particle effect.
            ArborVitae.pollutionFizzleParticles.AddParticle(new Vector3(loc.X/(15000 * LevelBorders.resolutionScale.X), -loc.Y/(15000 * LevelBorders.resolutionScale.Y),0), Vector3.Zero);
        }

        /// <summary>
        /// currently not used since only one enemy type runs away
        /// </summary>
        private void Flee()
        {

        }
        /// <summary>
        /// moves toward the targeted leaf and attacks when close enough
        /// </summary>
        private void MoveTo()
        {
            MoveSprites();
            // Leaves may have died since targeting, so the index is pulled back inside the shrunk
            // list; with no leaves it becomes -1 and the guard below skips, until leaves return.
            if (targetNode >= leafList.Count || targetNode < 0)
            {
                targetNode = leafList.Count - 1;
            }
            if (leafList.Count > 0)
            {
                Vector2 target = leafList[targetNode].getLocation();
                target *= treeScaleFactor;
                // Leaf Y is flipped, so tree space runs Y opposite to this cloud's world space.
                target.Y *= -1;
                //for the point on y line
                if (target.X - loc.X == 0)
                {
                    // Avoids a zero divisor in Atan by nudging the target beside loc.X.
                    target.X = loc.X + (float)(1 * Math.Pow(10, -10));
                }
                // Atan only gives -pi/2..pi/2, so the left half plane is reached by adding pi
                // below.
                angle = (float)Math.Atan((target.Y - loc.Y) / (target.X - loc.X));
                //get half of the unit circle
                if (target.X - loc.X < 0)
                {
                    angle += 3.14159f;
                }
                //control loss of accuracy
                loc.X += (float)(Math.Cos(angle) * speed);
                loc.Y += (float)(Math.Sin(angle) * speed);
                //if close enough attack
                if (10000 > ((loc.X - target.X) * (loc.X - target.X) + (loc.Y - target.Y) * (loc.Y - target.Y)))
                {
                    ChangeState((byte)stateMachine.Attack);
                }
                //small chance to stop attacking
                if (random.Next(500) == 0)
                {
                    ChangeState((byte)stateMachine.Wander);
                }
            }
        }
        /// <summary>
        /// Drifts at one fifth of speed and about 1 frame in 100 picks a new heading; a fifth of
        /// those lock onto a random leaf, so about 1 in 500 frames.
        /// </summary>
        private void Wander()
        {
            MoveSprites();
            //target
            if (random.Next(100) == 0)
            {
                angle = (float)(random.Next(360) * 3.14159 / 180);
                //change from random wandering to target tree on a chance
                if (random.Next(5) == 0)
                {
                    if (leafList.Count > 0)
                    {
                        targetNode = random.Next(leafList.Count);
                        Vector2 target = leafList[targetNode].getLocation();
                        target *= treeScaleFactor;
                        target.Y *= -1;
                        //for the point on y line
                        if (target.X - loc.X == 0)
                        {
                            target.X = loc.X + (float)(1 * Math.Pow(10, -10));
                        }
                        angle = (float)Math.Atan((target.Y - loc.Y) / (target.X - loc.X));
                        //get half of the unit circle
                        if (target.X - loc.X < 0)
                        {
                            angle += 3.14159f;
                        }
                        //already moving
                        ChangeState((byte)stateMachine.MoveTo);
                    }
                }
            }
            //control loss of accuracy
            loc.X += (float)(Math.Cos(angle) * speed / 5);
            loc.Y += (float)(Math.Sin(angle) * speed / 5);
        }


        /// <summary>
        /// moves all particles around
        /// </summary>
        private void MoveSprites()
        {
            for (int i = 0; i < component.Length; i++)
            {
                //if alive
                if (component[i].W > 0)
                {
                    // Shadows the class constant with the same value; it is compared with squared
                    // distance.
                    int maxRange = 200000;
                    //reset the direction if it's further away than max distance
                    if ((component[i].X - loc.X) * (component[i].X - loc.X) + (component[i].Y - loc.Y) * (component[i].Y - loc.Y) > maxRange)
                    {
                        //calculate the direction to point particles back at center
                        if (loc.X - component[i].X == 0)//for the point on y line
                        {
                            // A tiny divisor stands in for a vertical line, giving roughly plus or
                            // minus pi/2.
                            component[i].Z = (float)Math.Atan((loc.Y - component[i].Y) / (float)(1 * Math.Pow(10, -12)));
                        }
                        else
                        {
                            component[i].Z = (float)Math.Atan((loc.Y - component[i].Y) / (loc.X - component[i].X));
                        }
                        //get half of the unit circle
                        if (loc.X - component[i].X < 0)
                        {
                            component[i].Z += 3.14159f;
                        }
                    }
                    //if in range then move around randomly cause really its just moving with the tree core
                    else if (random.Next(10) == 0)
                    {
                        // In range, particles follow the cloud heading with up to 0.3 radians of
                        // jitter, so the cloud holds together.
                        component[i].Z = angle + (float)(random.Next(7) - 3)/10;
                    }
                    //control loss of accuracy
                    component[i].X += (float)(Math.Cos(component[i].Z) * speed);
                    component[i].Y += (float)(Math.Sin(component[i].Z) * speed);
                }
                //respawn dead ones
                else if (random.Next(800) == 0)
                {
                    //0 reposition
                    component[i] = new Vector4(loc.X + random.Next(50), loc.Y + random.Next(50),
                    (float)(random.Next(360) * System.Math.PI / 180), 1);
                }
                
            }
        }
        /// <summary>
        /// checks collision e biotch
        /// total is used to find the total dead particles, then the cloud is removed
        /// </summary>
        /// <param name="location"></param>
        /// <returns></returns>
        public override bool CheckCollision(Vector2 location)
        {
            //used to check if poluion enemy is dead or not
            int total = 0;
            bool collided = false;
            //distance needed to test collision
            int distance;
            
            //if collision is in range
            if ((location.X - loc.X) * (location.X - loc.X) + (location.Y - loc.Y) * (location.Y - loc.Y) < maxRange + 500)
            {
                // The hit radius comes from the sprite's pixel count: squared radius =
                // pixelCount/8, e.g. 64x64 gives 512, about 22.6 units.
                int pixelCount = images[0].Width * images[0].Height;
                //find circle in pixels square of hypotenuse 
                //multiply by efficient path coefficient
                //this finds colliding pixels
                for (int index = 0; index < component.Length; index++)
                {
                    if (component[index].W > 0)
                    {
                        distance = (int)(component[index].X - location.X);
                        int distance2 = (int)(component[index].Y - location.Y);
                        //if the particle is close to the locartion 
                        //only particles that are visible can be hit
                        if (distance * distance + distance2 * distance2 < 0.25f * pixelCount * 0.5f)
                        {
                            collided = true;
                            KillPollutionIndex(index);
                        }           
                    }
                    else
                    {
                        // Counted only inside the gate, so a cloud is flagged Kill only when a
                        // shot near it finds every particle dead.
                        total++;
                    }
                }
            }
            if (total == component.Length)
            {
                // Kill makes Enemy.Update remove this cloud and lower pollutionCount.
                state = (byte)stateMachine.Kill;
            }
            return collided;
        }
        /// <summary>
        /// single particle death method contains other stuff to handle it
        /// </summary>
        /// <param name="i"></param>
        private void KillPollutionIndex(int i)
        {
            health--;
            // Each particle killed adds one to the shared kill total, so one cloud can score up to
            // 25.
            enemiesKilled++;
            component[i].W = 0;
            ArborVitae.sound.Play("whisp");
        }
    }
}
