/*
 * Sets up a short splash effect by filling in the base particle system's settings hook. Each
 * particle lives exactly half a second, drifts at a tiny fixed speed with no gravity, and grows
 * from small to larger size. Particles are drawn with additive blending.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace Particle3DSample
{
    class WaterSplash : ParticleSystem
    {
        #region Methods

        public WaterSplash(Game game, ContentManager content, Vector2 screenScale)
            : base(game, content, screenScale)
        { }


        /// <summary>
        /// Sets the particle water splash settings.
        /// </summary>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Content\\Picture//environmentSprites//waterSplash";

            // This is the cap on how many splash particles can be alive at one time.
            settings.MaxParticles = 600;

            settings.Duration = TimeSpan.FromSeconds(.5);

            // With zero randomness, every particle lasts exactly the 0.5 seconds set above.
            settings.DurationRandomness = 0;

            // Min and max are equal, so horizontal speed does not vary between particles.
            settings.MinHorizontalVelocity = .01f;
            settings.MaxHorizontalVelocity = .01f;

            settings.MinVerticalVelocity = .01f;
            settings.MaxVerticalVelocity = .01f;

            // Zero gravity keeps each particle near where it was added, apart from the tiny drift.
            settings.Gravity = new Vector3(0, 0, 0);

            settings.MinColor = new Color(127, 127, 127,200);
            settings.MaxColor = new Color(255, 255, 255, 255);

            // Particles start at 0.01–0.1 and grow to 0.15–0.4, so each splash swells as it fades.
            settings.MinStartSize = .01f;
            settings.MaxStartSize = .1f;

            settings.MinEndSize = .15f;
            settings.MaxEndSize = .4f;

            // Use particle blend mode.
            settings.SourceBlend = Blend.SourceAlpha;
            // SourceAlpha over One adds each particle's colour to what is behind it, so
            // overlapping particles brighten.
            settings.DestinationBlend = Blend.One;
        }

        #endregion
    }
}
