using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Tree.List.Environment;

namespace Tree.List.Nymph
{
    /// <summary>
    /// One energy bolt. It moves along its angle plus inherited momentum, emits a trail particle
    /// every update, and flags itself for removal after 201 updates or when far out of range.
    /// </summary>
    class PixieDust
    {
        const float speedConstant = 0.05f;

        int rangeCounter = 0; //Used to check if the dust should dissipate
        Vector2 loc; //The location of the dust
        Vector2 speed; //The speed the dust is traveling at
        float angle; //The angle of the dust. Used with speed to calculate the new location you see, the dust moves.

        float rotateAngle; //Rotate angle is used when it should eventually stop.

        public bool removeFlag; //If this turns to true, it is notifying the game to remove it.

        private static Random random = new Random();

        static Texture2D[] image;

        private int currentImage = 0;
        private float deltaTime;

        public bool aquiredTarget;

        static SpriteBatch spriteBatch; //Our static access to SpriteBatch

        float spinSpeed;

        static int occlusionBuffer;

        public bool playerFiredBullet;

        static float aspectRatio;

        /// <summary>
        /// Sets static values so they do not need to be reset when creating new 
        /// instances of this object.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="content"></param>
        public static void Initialize(SpriteBatch spriteBatch,
            ContentManager content,
            float aspectRatio)
        {
            // Must run before any Draw or CurrentImage. occlusionBuffer is the texture width, so
            // bolts partly off-screen still draw.
            image = new Texture2D[1];
            image[0] = content.Load<Texture2D>("Content\\Picture\\nymphSprites\\bioEnergyBolt4");
            PixieDust.spriteBatch = spriteBatch;
            occlusionBuffer = image[0].Width;
            PixieDust.aspectRatio = aspectRatio;
        }

        public PixieDust()
        {

        }

        public PixieDust(float xLoc, float yLoc, float angle, float momentumX, float momentumY, bool playerFiredBullet)
        {
            loc.Y = yLoc;
            loc.X = xLoc;
            this.angle = angle;
            speed.X = momentumX;
            speed.Y = momentumY;
            this.playerFiredBullet = playerFiredBullet;
        }

        //Checks if the dust should dissipate.
        public void Update(GameTime gameTime)
        {
            // rangeCounter counts updates, not time, so a bolt lives 201 updates whatever the
            // frame rate.
            if (rangeCounter <= 200)
            {
                // Milliseconds is the whole-millisecond component of the elapsed TimeSpan, an
                // integer from 0 to 999.
                deltaTime = gameTime.ElapsedGameTime.Milliseconds;

                // Keeps deltaTime strictly positive; a zero-millisecond frame then moves the bolt
                // by a negligible amount.
                if (deltaTime < 0.0000001f)
                {
                    deltaTime = 0.0000001f;
                }


                // Base speed is 50 along the angle plus momentum, scaled by milliseconds times
                // 0.05. At angle 0 with no momentum, a 16 ms frame gives 50 * 16 * 0.05 = 40 units
                // in X.
                loc.X += (float)(Math.Cos(angle) * 50 + speed.X) * deltaTime * speedConstant;
                loc.Y += (float)(Math.Sin(angle) * 50 + speed.Y) * deltaTime * speedConstant;
                rangeCounter++;

                // With no spin, the sprite faces its travel direction.
                if (spinSpeed != 0)
                {
                    rotateAngle += spinSpeed;
                }
                else
                {
                    rotateAngle = angle;
                }

                // Particle positions are world coordinates divided by 15000 times the resolution
                // scale, with Y negated to flip the axis.
                ArborVitae.bioEnergyParticles.AddParticle(
                    new Vector3(loc.X / (15000f * LevelBorders.resolutionScale.X), -loc.Y / (15000f * LevelBorders.resolutionScale.Y), 0), Vector3.Zero);

                // Bolts beyond ±30000 scaled units on either axis are flagged for removal even
                // before their update count runs out.
                if (loc.X < -30000f * LevelBorders.resolutionScale.X || loc.X > 30000f * LevelBorders.resolutionScale.X ||
                    loc.Y < -30000f * LevelBorders.resolutionScale.Y || loc.Y > 30000 * LevelBorders.resolutionScale.Y)
                {
                    removeFlag = true;
                }
            }
            else
            {
                removeFlag = true;
            }
        }

        public Texture2D CurrentImage
        {
            get
            {
                return image[currentImage];

            }
        }

        public static void SetImages(Texture2D[] images)
        {
            image = images;
        }

        public float ScreenScale()
        {
            return 1f;
        }

        public float Angle()
        {
            return angle;
        }

        public float Scale()
        {
            return .5f;
        }

        public Vector2 Location()
        {
            return loc;
        }

        /// <summary>
        /// Shared scratch values. Every Draw overwrites them, so they carry nothing between calls.
        /// </summary>
        static Vector2 location = new Vector2();
        static Rectangle viewRectangle = new Rectangle();
        static Vector2 spriteCenter = new Vector2();

        public void Draw()
        {
            // World to screen: offset from the player, apply the scale, then shift so the player
            // sits at the screen centre.
            location = loc - LevelBorders.playerLocation;
            location *= LevelBorders.screenScale;

            location.X += LevelBorders.halfScreenWidth;
            location.Y += LevelBorders.halfScreenHeight;

            // Culling: draws only when the bolt is within one texture width of the screen on every
            // side.
            if (location.X > -occlusionBuffer && location.X < LevelBorders.halfScreenWidth * 2 + occlusionBuffer && location.Y < LevelBorders.halfScreenHeight * 2 + occlusionBuffer && location.Y > -occlusionBuffer)
            {
                //This is how we create a viewing window, so we can only see a certain portion of a texture.
                viewRectangle.Width = image[0].Width;
                // viewRectangle X and Y stay 0, so the whole texture is the source.
                viewRectangle.Height = image[0].Height;

                //This is the exact middle of the sprite.
                spriteCenter.X = image[0].Width / 2;
                spriteCenter.Y = image[0].Height / 2;
                // The origin is the sprite centre, so rotation turns the sprite about its middle.
                spriteBatch.Draw(image[0], location, viewRectangle, Color.White, rotateAngle, spriteCenter, LevelBorders.screenScale * Scale(), SpriteEffects.None, 1);
            }
        }


    }
}
