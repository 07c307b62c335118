using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Particle3DSample
{
    /// <summary>
    /// A particle system that draws a splatter of bug guts.
    /// </summary>
    class BugGuts : ParticleSystem
    {
        /// <summary>
        /// Calls the base constructor to set everything up.
        /// </summary>
        public BugGuts(Game game,
                    ContentManager content,
                    Vector2 screenScale) : 
            base(game, content, screenScale)
        {
        }

        /// <summary>
        /// Sets the particle system to create bug splatter particles
        /// </summary>
        /// <param name="settings">
        /// The settings for the particle system to adjust
        /// </param>
        protected override void InitializeSettings(ParticleSettings settings)
        {

            // Loaded through the content manager, which accepts the mixed slash styles in this
            // path.
            settings.TextureName = @"Content\Picture//enemySprites//"
                + "bugSplatter";
            settings.MaxParticles = 1600;
            // Lasts 0.5 seconds, longer than the 0.3 seconds of the other bursts.
            settings.Duration = TimeSpan.FromSeconds(.5f);
            settings.DurationRandomness = 0;

            settings.MinHorizontalVelocity = .01f;
            settings.MaxHorizontalVelocity = .01f;

            settings.MinVerticalVelocity = .01f;
            settings.MaxVerticalVelocity = .01f;

            settings.Gravity = new Vector3(0f, 0f, 0f);

            // Colours range from green to yellow, with alpha from 200 to 255 so some particles are
            // partly transparent.
            settings.MinColor = new Color(000, 127, 000, 200);
            settings.MaxColor = new Color(255, 255, 000, 255);

            settings.MinStartSize = .01f;
            settings.MaxStartSize = .01f;

            // Grows from 0.01 up to 0.25 or 0.30, giving a spreading splatter.
            settings.MinEndSize = .25f;
            settings.MaxEndSize = .30f;

            //Another change of blend state to make it appear as if all the 
            //particles of different depths and types combine
            settings.SourceBlend = Blend.SourceAlpha;
            // Additive blending: overlapping particles brighten each other instead of covering
            // each other.
            settings.DestinationBlend = Blend.One;
        }
    }
}
