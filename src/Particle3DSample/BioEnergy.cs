using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// A particle system that draws bursts of bio energy.
    /// </summary>
    class BioEnergy : ParticleSystem
    {
        /// <summary>
        /// Calls the base constructor to set everything up.
        /// </summary>
        public BioEnergy(Game game,
                    ContentManager content,
                    Vector2 screenScale) : 
            base(game, content, screenScale)
        {
        }

        /// <summary>
        /// Sets the particle system to create bio energy particles
        /// </summary>
        /// <param name="settings">
        /// The settings for the particle system to adjust
        /// </param>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            // Loaded through the content manager, which accepts the mixed slash styles in this
            // path.
            settings.TextureName = @"Content\Picture//nymphSprites//"
                +"electroBioEnergy";
            settings.MaxParticles = 2400;

            // Every particle lives exactly 0.3 seconds, since duration randomness is zero.
            settings.Duration = TimeSpan.FromSeconds(.3f);
            settings.DurationRandomness = 0;

            // Equal minimum and maximum give every particle the same slow drift.
            settings.MinHorizontalVelocity = .01f;
            settings.MaxHorizontalVelocity = .01f;

            settings.MinVerticalVelocity = .01f;
            settings.MaxVerticalVelocity = .01f;

            // No gravity, so particles stay where they spawn apart from their drift.
            settings.Gravity = new Vector3(0f, 00f, 0f);

            settings.MinColor = new Color(200, 200, 200, 255);
            settings.MaxColor = new Color(255, 255, 255, 255);

            settings.MinStartSize = .03f;
            settings.MaxStartSize = .03f;

            settings.MinEndSize = .07f;
            settings.MaxEndSize = .07f;

            //Another change of blend state to make it appear as if all the 
            //particles of different depths and types combine
            settings.SourceBlend = Blend.SourceAlpha;
            // Additive blending: overlapping particles brighten each other instead of covering
            // each other.
            settings.DestinationBlend = Blend.One;
        }
    }
}
