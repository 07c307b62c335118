using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// A particle system that draws a fizzle of pollution.
    /// </summary>
    class PollutionFizzle : ParticleSystem
    {
        /// <summary>
        /// Calls the base constructor to set everything up.
        /// </summary>
        public PollutionFizzle(Game game,
                    ContentManager content,
                    Vector2 screenScale) : 
            base(game, content, screenScale)
        {
        }

        /// <summary>
        /// Sets the particle system to create pollution fizzle particles
        /// </summary>
        /// <param name="settings">
        /// The settings for the particle system to adjust
        /// </param>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            // Loaded through the content manager, which accepts the mixed slash styles in this
            // path.
            settings.TextureName = @"Content\Picture//enemySprites//"
                + "pollutionFizz";
            settings.MaxParticles = 2400;

            // Every particle lives exactly 0.3 seconds, since duration randomness is zero.
            settings.Duration = TimeSpan.FromSeconds(.3f);
            settings.DurationRandomness = 0;

            settings.MinHorizontalVelocity = .05f;
            settings.MaxHorizontalVelocity = .05f;

            // Vertical speeds are zero or negative and gravity is negative, so the fizzle only
            // moves one way vertically.
            settings.MinVerticalVelocity = -.1f;
            settings.MaxVerticalVelocity = 0f;

            settings.Gravity = new Vector3(0f, -.01f, 0f);

            settings.MinColor = new Color(200, 200, 200, 255);
            settings.MaxColor = new Color(255, 255, 255, 255);

            settings.MinStartSize = .03f;
            settings.MaxStartSize = .03f;

            settings.MinEndSize = .1f;
            // End size varies from 0.1 to 0.3, so particles finish at different sizes.
            settings.MaxEndSize = .3f;

            //Another change of blend state to make it appear as if all the 
            //particles of different depths and types combine
            settings.SourceBlend = Blend.SourceAlpha;
            // Additive blending: overlapping particles brighten each other instead of covering
            // each other.
            settings.DestinationBlend = Blend.One;
        }
    }
}
