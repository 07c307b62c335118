#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Settings that a particle system fills in InitializeSettings. Velocities are in tree units
    /// per second; sizes are shares of half the viewport's height.
    /// </summary>
    public class ParticleSettings
    {
        public string TextureName;
        public int MaxParticles = 100;
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Share of Duration by which a particle's life may be shortened at random.
        /// </summary>
        public float DurationRandomness;
        public float MinHorizontalVelocity, MaxHorizontalVelocity;
        public float MinVerticalVelocity, MaxVerticalVelocity;
        public Vector3 Gravity;
        public Color MinColor = Color.White, MaxColor = Color.White;
        public float MinStartSize = .1f, MaxStartSize = .1f;
        public float MinEndSize = .1f, MaxEndSize = .1f;
        public Blend SourceBlend = Blend.SourceAlpha;
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
    }
}
