#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Keeps the living particles of one effect and draws them as sprites over the scene. The
    /// owner calls Initialize, Update and Draw itself, and hands it the tree's camera with
    /// SetCamera each frame.
    /// </summary>
    public abstract class ParticleSystem : DrawableGameComponent
    {
        #region Fields

        ParticleSettings settings = new ParticleSettings();
        ContentManager content;
        Texture2D texture;
        SpriteBatch spriteBatch;
        BlendState blendState;
        Matrix view, projection;
        Random random = new Random();

        /// <summary>
        /// Living particles are packed at the front of the array, count of them.
        /// </summary>
        ParticleVertex[] particles;
        int count;
        float currentTime;

        /// <summary>
        /// Callers divide world X by 15000 times the X resolution scale, while the tree's units
        /// use the Y scale; this ratio (1 at 4:3) brings X back into tree units.
        /// </summary>
        float xScale;

        /// <summary>
        /// Multiplies every particle's size.
        /// </summary>
        public float ScaleFactor = 1;

        #endregion

        protected ParticleSystem(Game game, ContentManager content, Vector2 screenSize)
            : base(game)
        {
            this.content = content;
            xScale = (screenSize.X / 800) / (screenSize.Y / 600);
        }

        /// <summary>
        /// Each effect fills in its own settings here.
        /// </summary>
        protected abstract void InitializeSettings(ParticleSettings settings);

        public override void Initialize()
        {
            InitializeSettings(settings);
            particles = new ParticleVertex[settings.MaxParticles];
            base.Initialize();
        }

        protected override void LoadContent()
        {
            texture = content.Load<Texture2D>(settings.TextureName);
            spriteBatch = new SpriteBatch(GraphicsDevice);
            blendState = new BlendState();
            blendState.ColorSourceBlend = blendState.AlphaSourceBlend = settings.SourceBlend;
            blendState.ColorDestinationBlend = blendState.AlphaDestinationBlend = settings.DestinationBlend;
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>
        /// Adds one particle, unless MaxParticles are already alive. Its velocity gets a random
        /// share of the horizontal and vertical ranges on top of the one given.
        /// </summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (count >= particles.Length)
                return;

            float horizontal = MathHelper.Lerp(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity, (float)random.NextDouble());
            double direction = random.NextDouble() * MathHelper.TwoPi;
            velocity.X += horizontal * (float)Math.Cos(direction);
            velocity.Z += horizontal * (float)Math.Sin(direction);
            velocity.Y += MathHelper.Lerp(settings.MinVerticalVelocity, settings.MaxVerticalVelocity, (float)random.NextDouble());

            particles[count].Position = position;
            particles[count].Velocity = velocity;
            particles[count].Random = new Color((byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256), (byte)random.Next(256));
            particles[count].Time = currentTime;
            count++;
        }

        /// <summary>
        /// Lifetime of a particle in seconds: Duration, shortened by up to DurationRandomness of it.
        /// </summary>
        float Lifetime(ParticleVertex particle)
        {
            return (float)settings.Duration.TotalSeconds * (1 - settings.DurationRandomness * particle.Random.A / 255f);
        }

        public override void Update(GameTime gameTime)
        {
            currentTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            // An expired particle is replaced by the last living one.
            for (int i = 0; i < count; i++)
            {
                if (currentTime - particles[i].Time >= Lifetime(particles[i]))
                {
                    particles[i] = particles[count - 1];
                    count--;
                    i--;
                }
            }
        }

        /// <summary>
        /// Draws after the SpriteBatch of the scene has ended, in the blend the settings give.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            if (count == 0)
                return;

            Viewport viewport = GraphicsDevice.Viewport;
            Matrix camera = Matrix.CreateScale(xScale, 1, 1) * view * projection;
            Vector2 origin = new Vector2(texture.Width / 2, texture.Height / 2);

            spriteBatch.Begin(SpriteSortMode.Deferred, blendState, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
            for (int i = 0; i < count; i++)
            {
                float age = currentTime - particles[i].Time;
                float life = age / Lifetime(particles[i]);

                Vector3 position = particles[i].Position + particles[i].Velocity * age + settings.Gravity * age * age / 2;
                Vector4 clip = Vector4.Transform(new Vector4(position, 1), camera);
                Vector2 screen = new Vector2((clip.X / clip.W + 1) / 2 * viewport.Width, (1 - clip.Y / clip.W) / 2 * viewport.Height);

                Color random = particles[i].Random;
                float startSize = MathHelper.Lerp(settings.MinStartSize, settings.MaxStartSize, random.G / 255f);
                float endSize = MathHelper.Lerp(settings.MinEndSize, settings.MaxEndSize, random.B / 255f);
                float size = MathHelper.Lerp(startSize, endSize, life) * ScaleFactor * viewport.Height / 2;

                Color color = Color.Lerp(settings.MinColor, settings.MaxColor, random.R / 255f);
                color.A = (byte)(color.A * (1 - life));

                spriteBatch.Draw(texture, screen, null, color, 0, origin, size / texture.Width, SpriteEffects.None, 0);
            }
            spriteBatch.End();
        }
    }
}
