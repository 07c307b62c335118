/*
 * A swarm enemy made of several bugs, each held as one Vector4 in component: X and Y are the
 * position, Z is the heading in radians, and W above zero means the bug is alive. The static
 * Initialize must run once before any instance is built or drawn, because the constructor picks a
 * colour with enemyLevel modulo bugColor.Count, and an empty palette makes that integer modulo
 * throw. Update advances the animation and then runs the behaviour for the current state. Wander
 * can pick a leaf and switch to MoveTo, and MoveTo switches to Attack, which damages that leaf on
 * every update. CheckCollision and KillABug remove bugs, and Draw renders each live bug through
 * static scratch fields that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Tree.List.Tree;
using Tree.List.Environment;

namespace Tree.List.Enemy
{
    class SapSuckers : EnemyNode
    {
        /// <summary>
        /// Used both as the sprite draw scale and, cubed, in the collision radius.
        /// </summary>
        private const float scale = 0.5f;

        Random random;

        /// <summary>
        /// Shared by every instance as Draw's source rectangle; it always starts at 0,0 and Draw
        /// resizes it to the body texture each time.
        /// </summary>
        static Rectangle viewRectangle = new Rectangle();
        /// <summary>
        /// This is a squared distance, so bugs are leashed within about 632 units of loc.
        /// </summary>
        private int maxRange = 400000;
        SoundBank soundBank;

        int speed;

        float wingAnimationCounter;
        float bodyAnimationCounter;
        int numberOfBugs = 10;

		int enemyLevel;

        /// <summary>
        /// Instances start on the flying sequences; ChangeState swaps them for the attacking ones.
        /// </summary>
        byte[] bodyImageSequence = flyingBodyImageSequence;
        byte[] wingImageSequence = flyingWingImageSequence;


        static Texture2D[] wingImage;
        static Texture2D[] bodyImage;
        static Texture2D[] shineImage;

        Color shellColor;
        /// <summary>
        /// Keys 0 to 17, filled by Initialize; the constructor picks a colour by enemyLevel modulo
        /// the entry count.
        /// </summary>
        private static Dictionary<int, Color> bugColor = new Dictionary<int, Color>();

        /// <summary>
        /// These scratch values are static and Draw overwrites them for every bug, so they hold
        /// nothing between calls.
        /// </summary>
        static Vector2 location = new Vector2();
        static Vector2 spriteCenter = new Vector2();
        static Vector2 wingCenter = new Vector2();
        static Rectangle wingRectangle = new Microsoft.Xna.Framework.Rectangle();

        /// <summary>
        /// Each entry indexes a texture array: body values must stay below bodyImage's length of 1,
        /// and wing values below wingImage's length of 4.
        /// </summary>
        private static byte[] flyingBodyImageSequence = new byte[] { 0 };
        private static byte[] attackingBodyImageSequence = new byte[] { 0 };
        private static byte[] flyingWingImageSequence = new byte[] { 0, 1, 2, 3, 3, 2, 1 };
        private static byte[] attackingWingImageSequence = new byte[] { 0, 0, 0, 0, 0, 0, 0, 1, 2 };

        /// <summary>
        /// Elapsed milliseconds times 0.05, so a 20 ms frame gives 1.0 and a 16 ms frame gives 0.8.
        /// </summary>
        float timeFactor;

        static SpriteBatch spriteBatch;
        /// <summary>
        /// Pixel margin past each screen edge within which bugs are still drawn.
        /// </summary>
        static int occlusionBuffer;

        /// <summary>
        /// A level of -1 builds a fixed three-bug grey swarm; any other level gets 7 + 2 × level
        /// bugs, capped at 50. For example, level 3 gives 13 bugs and colour key 3, and level 22
        /// would give 51, which is clamped to 50.
        /// </summary>
        public SapSuckers(int xLoc, int yLoc, int enemyLevel, SoundBank soundBank)
        {
			this.enemyLevel = enemyLevel;
            if (enemyLevel != -1)
            {
                // With 18 palette entries, level 20 maps to key 2. A negative level other than -1
                // gives a negative key, which misses, so the bug stays grey.
                if (!bugColor.TryGetValue(enemyLevel % bugColor.Count, out shellColor))
                {
                    shellColor = new Color(200, 200, 200);
                }

                this.soundBank = soundBank;

                this.state = STATE_WANDER;
                this.enemyType = (byte)enemyTypes.SapSucker;
                this.speed = 10;
                this.random = new Random();
                this.loc.X = xLoc;
                this.loc.Y = yLoc;
                this.numberOfBugs = 7 + enemyLevel * 2;
                if (this.numberOfBugs > 50) this.numberOfBugs = 50;
                // health always equals the count of live bugs; KillBugIndex lowers it by one per
                // kill.
                this.health = this.numberOfBugs;
                this.enemyLevel = enemyLevel;

                this.component = new Vector4[this.numberOfBugs];

                for (int i = 0; i < component.Length; i++)
                {
                    // Each bug starts 0 to 49 units right of and below loc, with a random
                    // whole-degree heading converted to radians and W = 2 to mark it alive.
                    component[i] = new Vector4(this.loc.X + random.Next(50), this.loc.Y + random.Next(50),
                        (float)((random.Next(360) * Math.PI) / 180), 2);
                }
            }
            else
            {
                shellColor = new Color(200, 200, 200);

                this.soundBank = soundBank;

                this.state = STATE_WANDER;
                this.enemyType = (byte)enemyTypes.SapSucker;
                this.speed = 10;
                this.random = new Random();
                this.loc.X = xLoc;
                this.loc.Y = yLoc;
                this.numberOfBugs = 3;
                this.health = this.numberOfBugs;

                this.component = new Vector4[this.numberOfBugs];

                for (int i = 0; i < component.Length; i++)
                {
                    component[i] = new Vector4(this.loc.X + random.Next(50), this.loc.Y + random.Next(50),
                        (float)((random.Next(360) * Math.PI) / 180), 2);
                }
            }
        }

        /// <summary>
        /// Only ATTACK, MOVETO and WANDER change the animation sequences; other states just set the
        /// state. Counters are reset when they exceed the new sequence, e.g. a wing counter of 8
        /// from the nine-entry attack sequence becomes 0 under the seven-entry flying one.
        /// </summary>
        private void ChangeState(byte newState)
        {
            this.state = newState;

            switch (newState)
            {
                case STATE_ATTACK:
                    bodyImageSequence = attackingBodyImageSequence;
                    wingImageSequence = attackingWingImageSequence;
                    break;
                case STATE_MOVETO:
                    bodyImageSequence = flyingBodyImageSequence;
                    wingImageSequence = flyingWingImageSequence;
                    break;
                case STATE_WANDER:
                    bodyImageSequence = flyingBodyImageSequence;
                    wingImageSequence = flyingWingImageSequence;
                    break;
            }
            if (this.wingAnimationCounter >= wingImageSequence.Length)
            {
                this.wingAnimationCounter = 0;
            }
            if (this.bodyAnimationCounter >= bodyImageSequence.Length)
            {
                this.bodyAnimationCounter = 0;
            }
        }

        /// <summary>
        /// Loads the textures all instances share and fills the colour palette. Calling this twice
        /// would make Dictionary.Add throw on the duplicate keys.
        /// </summary>
        public static void Initialize(SpriteBatch spriteBatch, Microsoft.Xna.Framework.Content.ContentManager content)
        {

            SapSuckers.spriteBatch = spriteBatch;

            bodyImage = new Texture2D[1];
            shineImage = new Texture2D[1];
            wingImage = new Texture2D[4];

            viewRectangle.X = 0;
            viewRectangle.Y = 0;
            
            bodyImage[0] = content.Load<Texture2D>(@"Content\Picture/enemySprites/Beetles/BeetleBody0");
            shineImage[0] = content.Load<Texture2D>(@"Content\Picture/enemySprites/Beetles/beetleShine0");
            
            wingImage[0] = content.Load<Texture2D>(@"Content\Picture/enemySprites/Beetles/wings1");
            wingImage[1] = content.Load<Texture2D>(@"Content\Picture/enemySprites/Beetles/wings2");
            wingImage[2] = content.Load<Texture2D>(@"Content\Picture/enemySprites/Beetles/wings3");
            wingImage[3] = content.Load<Texture2D>(@"Content\Picture/enemySprites/Beetles/wings4");

            bugColor.Add(0, new Color(146, 29, 160));
            bugColor.Add(1, new Color(66, 66, 66));
            bugColor.Add(3, new Color(172, 41, 41));
            bugColor.Add(2, new Color(55, 106, 37));
            bugColor.Add(4, new Color(164, 149, 68));
            bugColor.Add(5, new Color(61, 65, 140));
            bugColor.Add(6, new Color(227, 74, 74));
            bugColor.Add(7, new Color(96, 171, 70));
            bugColor.Add(8, new Color(219, 202, 106));
            bugColor.Add(9, new Color(92, 98, 210));
            bugColor.Add(10, new Color(248, 15, 70));
            bugColor.Add(11, new Color(102, 219, 138));
            bugColor.Add(12, new Color(249, 234, 0));
            bugColor.Add(13, new Color(92, 153, 210));
            bugColor.Add(14, new Color(225, 11, 11));
            bugColor.Add(15, new Color(13, 195, 69));
            bugColor.Add(16, new Color(255, 182, 42));
            bugColor.Add(17, new Color(20, 96, 167));

            // Using the body width as the margin keeps bugs that are partly off-screen visible.
            occlusionBuffer = bodyImage[0].Width;
        }

        public override float Scale()
        {
            return scale;
        }

        public override void Update(GameTime gameTime)
        {
            // Milliseconds is only the 0 to 999 part of the elapsed time, converted to float.
            float timePass = gameTime.ElapsedGameTime.Milliseconds;

            timeFactor = timePass * 50 / 1000;

            // Frames shorter than 20 ms advance the animation by a fraction, e.g. 10 ms adds 0.5;
            // longer frames add exactly one step.
            if (timePass < 20)
            {
                this.wingAnimationCounter += timePass / 20;
                this.bodyAnimationCounter += timePass / 20;
            }
            else
            {
                this.wingAnimationCounter++;
                this.bodyAnimationCounter++;
            }
            if (this.bodyAnimationCounter >= this.bodyImageSequence.Length)
            {
                this.bodyAnimationCounter = 0;
            }
            if (this.wingAnimationCounter >= wingImageSequence.Length)
            {
                this.wingAnimationCounter = 0;
            }
            // FALL, HOLD and DEAD do nothing, so the swarm freezes in place.
            switch (this.state)
            {
                case STATE_WANDER:
                    this.Wander();
                    break;
                case STATE_ATTACK:
                    this.Attack();
                    break;
                case STATE_FLEE:
                    this. Flee();
                    break;
                case STATE_MOVETO:
                    this.MoveTo();
                    break;
                case STATE_FALL:
                case STATE_HOLD:
                case STATE_DEAD:
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs only while bugs remain. Each update has a 1 in 15000 chance to go back to
        /// wandering, damages the targeted leaf if its index is still valid, and keeps the bugs
        /// circling the stationary centre.
        /// </summary>
        private void Attack()
        {
            if (this.health > 0)
            {
                if (random.Next(15000) == 0)
                {
                    this.ChangeState(STATE_WANDER);
                }

                if (this.targetNode < leafList.Count && targetNode >= 0)
                {
                    if (enemyLevel < 10)
                    {
                        // This uses integer arithmetic. At level 3 with 13 bugs, full health gives
                        // 39/13 = 3, times 5 = 15 damage; at health 5 it gives 39/5 = 7, so 35.
                        // Damage rises as bugs die.
                        leafList[targetNode].DamageNode((this.numberOfBugs * this.enemyLevel / this.health) * 5);
                    }
                    else
                    {
                        // This uses float arithmetic. At level 12 with 31 bugs at full health, 31
                        // × 0.1 × 144 / 31 × 5 = 72 damage per update.
                        leafList[targetNode].DamageNode(this.numberOfBugs * 0.1f * this.enemyLevel * this.enemyLevel / this.health * 5f);
                    }
                }
                this.MoveSprites();
            }
        }

        /// <summary>
        /// Each live bug moves 5 × timeFactor along its heading. Outside the leash it turns
        /// straight back toward loc; inside, its heading jitters by between -0.2 and 0.2 radians.
        /// </summary>
        private void MoveSprites()
        {
            for (int i = 0; i < component.Length; i++)
            {
                if (component[i].W > 0)
                {
                    component[i].X += (float)(Math.Cos(component[i].Z) * 5 * timeFactor);
                    component[i].Y += (float)(Math.Sin(component[i].Z) * 5 * timeFactor);

                    if (((component[i].X - this.loc.X) * (component[i].X - this.loc.X) + (component[i].Y - this.loc.Y) * (component[i].Y - this.loc.Y)) > this.maxRange)
                    {
                        // A zero X difference would divide by zero; the tiny divisor drives the
                        // atan result toward ±π/2 instead.
                        if ((this.loc.X - component[i].X) == 0)
                        {
                            component[i].Z = (float)Math.Atan((this.loc.Y - component[i].Y) / 0.000000000001f);

                        }
                        else
                        {
                            // Atan only returns -π/2 to π/2, so π is added below when loc lies to
                            // the left. For example, a bug at (700, 0) with loc at (0, 0) gets
                            // atan(0) = 0, plus π, so it heads left.
                            component[i].Z = (float)Math.Atan(((this.loc.Y - component[i].Y) / (this.loc.X - component[i].X)));
                        }

                        if (this.loc.X - component[i].X < 0)
                        {
                            component[i].Z = component[i].Z + 3.14159f;
                        }

                    }
                    else
                    {
                        component[i].Z = component[i].Z + (random.Next(7) - 3) / 15f;
                    }
                }
            }
        }

        private void Flee()
        {
        }

        /// <summary>
        /// The centre moves at full speed along angle. Bugs outside the leash turn back, and the
        /// others have a 1 in 50 chance to realign to angle ±0.3 rad. Unlike MoveSprites, bugs here
        /// move at speed rather than at 5.
        /// </summary>
        private void MoveTo()
        {
            loc.X += (float)(Math.Cos(angle) * speed * timeFactor);
            loc.Y += (float)(Math.Sin(angle) * speed * timeFactor);

            for (int i = 0; i < component.Length; i++)
            {
                if (component[i].W > 0)
                {
                    if (((component[i].X - this.loc.X) * (component[i].X - this.loc.X) + (component[i].Y - this.loc.Y) * (component[i].Y - this.loc.Y)) > this.maxRange)
                    {
                        if ((this.loc.X - component[i].X) == 0)
                        {
                            component[i].Z = (float)Math.Atan((this.loc.Y - component[i].Y) / 0.000000000001f);

                        }
                        else
                        {
                            component[i].Z = (float)Math.Atan(((this.loc.Y - component[i].Y) / (this.loc.X - component[i].X)));
                        }

                        if (this.loc.X - component[i].X < 0)
                        {
                            component[i].Z = component[i].Z + 3.14159f;
                        }

                    }
                    else if (random.Next(50) == 0)
                    {
                        component[i].Z = angle + (random.Next(7) - 3) / 10f;
                    }
                    component[i].X += (float)(Math.Cos(component[i].Z) * speed * timeFactor);
                    component[i].Y += (float)(Math.Sin(component[i].Z) * speed * timeFactor);
                }
            }

            // The leaf list can shrink, so the index is clamped; if the list is empty it becomes
            // -1, and the Count check below skips the lookup.
            if (targetNode >= leafList.Count)
            {
                targetNode = leafList.Count - 1;
            }
            if (leafList.Count > 0)
            {
                Vector2 tempLoc = leafList[targetNode].getLocation();
                // Converts the leaf position into this enemy's coordinates by scaling and flipping
                // Y, as Wander does.
                tempLoc *= treeScaleFactor;
                tempLoc.Y *= -1;

                // Within 100 units (10000 squared), the swarm starts attacking.
                if (10000 > (this.loc.X - tempLoc.X) * (this.loc.X - tempLoc.X) +
                           (this.loc.Y - tempLoc.Y) * (this.loc.Y - tempLoc.Y))
                {
                    ChangeState(STATE_ATTACK);
                }
                // This 1 in 100 roll runs after the proximity check, so it can undo a switch to
                // ATTACK made in the same update.
                if (random.Next(100) == 0)
                    ChangeState(STATE_WANDER);
            }
        }

        /// <summary>
        /// Bugs swarm around the centre. Each update has a 1 in 10 chance of a new random heading,
        /// and a third of those instead aim at a random leaf and switch to MoveTo. The centre
        /// drifts at speed / 5, which is 2 × timeFactor.
        /// </summary>
        private void Wander()
        {
            this.MoveSprites();

            if (random.Next(10) == 0)
            {
                this.angle = (float)(random.Next(360) * 3.14159 / 180);

                if (random.Next(3) == 0 && leafList.Count > 0)
                {
                    this.targetNode = random.Next(leafList.Count);

                    Vector2 tempLoc = leafList[targetNode].getLocation();
                    tempLoc *= treeScaleFactor;
                    tempLoc.Y *= -1;

                    if ((tempLoc.X - this.loc.X) == 0)
                    {
                        // Nudges X so the division below cannot be by zero.
                        tempLoc.X = this.loc.X + 0.0000000001f;
                    }


                    this.angle = (float)Math.Atan(((tempLoc.Y - this.loc.Y) / (tempLoc.X - this.loc.X)));

                    if (tempLoc.X - this.loc.X < 0)
                    {
                        this.angle += 3.14159f;
                    }

                    ChangeState(STATE_MOVETO);
                }
            }
            this.loc.X += (float)(Math.Cos(this.angle) * this.speed / 5 * timeFactor);
            this.loc.Y += (float)(Math.Sin(this.angle) * this.speed / 5 * timeFactor);
        }

        /// <summary>
        /// A coarse squared-distance test against maxRange + 500 comes first. Every live bug within
        /// the hit radius is then killed, so one probe can kill several. deadBugs counts only bugs
        /// dead before this call and stays 0 when the probe is out of range, so STATE_DEAD is set
        /// on a later call that reaches the loop.
        /// </summary>
        public override bool CheckCollision(Vector2 location)
        {
            bool hit = false;
            int deadBugs = 0;

            if (((location.X - this.loc.X) * (location.X - this.loc.X) + (location.Y - this.loc.Y) * (location.Y - this.loc.Y)) < this.maxRange + 500)
            {

                int fullSize = bodyImage[0].Width * bodyImage[0].Height;

                for (int i = 0; i < component.Length; i++)
                {
                    if (component[i].W > 0)
                    {
                        int a = (int)(component[i].X - location.X);
                        int b = (int)(component[i].Y - location.Y);

                        // The squared radius is scale³ times the body area: a 64×64 body gives
                        // 0.125 × 4096 = 512, a radius of about 22.6. a and b are truncated to
                        // integers first.
                        if ((a * a) + (b * b) < (scale * scale * fullSize * scale))
                        {
                            hit = true;
                            this.KillBugIndex(i);
                        }
                    }
                    else
                    {
                        deadBugs++;
                    }
                }
            }


            if (deadBugs == component.Length)
            {
                this.state = STATE_DEAD;
            }
            return hit;
        }

        /// <summary>
        /// Clamps the index as MoveTo does and returns null when there are no leaves.
        /// </summary>
        public LeafNode AttackingNode
        {
            get
            {
                if (targetNode >= leafList.Count)
                {
                    targetNode = leafList.Count - 1;
                }
                if (leafList.Count > 0)
                {
                    return leafList[this.targetNode];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Kills the first live bug in index order; setting i to numberOfBugs ends the loop. If no
        /// bug is alive, nothing happens.
        /// </summary>
        public void KillABug()
        {
            for (int i = 0; i < this.numberOfBugs; i++)
            {
                if (component[i].W > 0)
                {
                    this.KillBugIndex(i);
                    i = this.numberOfBugs;
                }
            }
        }

        /// <summary>
        /// The caller must pass a live bug, since health and enemiesKilled are lowered and raised
        /// again regardless. The particle position divides by 15000 times the resolution scale and
        /// flips Y.
        /// </summary>
        private void KillBugIndex(int i)
        {
            this.health = this.health - 1;
            enemiesKilled++;

            component[i].W = 0;

            ArborVitae.particle_Trail.AddParticle(new Vector3(component[i].X / (15000f * LevelBorders.resolutionScale.X),
                                                                  -component[i].Y / (15000f * LevelBorders.resolutionScale.Y), 0),
                                                    Vector3.Zero);
            ArborVitae.sound.Play("splatter");
        }

        /// <summary>
        /// Converts each live bug from world to screen coordinates: subtract the player location,
        /// scale, then offset to the screen centre. Bugs outside the screen plus the margin are
        /// culled. The body (tinted with shellColor), the shine and the wings are drawn with the
        /// same rotation fly.Z.
        /// </summary>
        public override void Draw()
        {
            foreach(Vector4 fly in component)
            {
                if (fly.W > 0)
                {
                    location.X = fly.X;
                    location.Y = fly.Y;

                    location -= LevelBorders.playerLocation;
                    location *= LevelBorders.screenScale;

                    location.X += LevelBorders.halfScreenWidth;
                    location.Y += LevelBorders.halfScreenHeight;

                    if (location.X > -occlusionBuffer && location.X < screenWidth + occlusionBuffer &&
                        location.Y < screenHeight + occlusionBuffer && location.Y > -occlusionBuffer)
                    {
                        viewRectangle.Width = bodyImage[0].Width;
                        viewRectangle.Height = bodyImage[0].Height;
                        spriteCenter.X = viewRectangle.Width / 2;
                        spriteCenter.Y = viewRectangle.Height / 2;

                        wingRectangle.Width = wingImage[this.wingImageSequence[(int)wingAnimationCounter]].Width;
                        wingRectangle.Height = wingImage[this.wingImageSequence[(int)wingAnimationCounter]].Height;
                        // The 160-pixel origin shift moves the wings off the body centre along the
                        // bug's rotated X axis.
                        wingCenter.X = wingRectangle.Width / 2 + 160;
                        wingCenter.Y = wingRectangle.Height / 2;

                        // All three layers use depth 1, so their order comes from the draw order
                        // under the sprite batch's sort mode.
                        spriteBatch.Draw(bodyImage[bodyImageSequence[(int)bodyAnimationCounter]], location, viewRectangle, shellColor, fly.Z, spriteCenter, scale * LevelBorders.screenScale, SpriteEffects.None, 1);
                        spriteBatch.Draw(shineImage[bodyImageSequence[(int)bodyAnimationCounter]], location, viewRectangle, Color.White, fly.Z, spriteCenter, scale * LevelBorders.screenScale, SpriteEffects.None, 1);
                        spriteBatch.Draw(wingImage[this.wingImageSequence[(int)wingAnimationCounter]], location, wingRectangle, Color.White, fly.Z, wingCenter, scale * LevelBorders.screenScale, SpriteEffects.None, 1);
                    }
                }
            }
        }
    }
}
