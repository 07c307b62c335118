#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
#endregion

namespace Particle3DSample
{
    /// <summary>
    /// Feeds a particle system with evenly spaced particles along the path
    /// of a moving position.
    /// </summary>
    public class ParticleEmitter
    {
        #region Fields


        // The system these particles belong to.
        private ParticleSystem particleSystem;

        // How long to wait between two new particles (in seconds).
        private float timeBetweenParticles;

        // Keep track of previous positions, so we can interpolate between them
        // in order to generate evenly spaced new particles between updates.
        private Vector3 previousPosition;

        // If we had some leftover time from the last update that was not enough to
        // generate any new particles, we store it in this variable so we can add it
        // on to the elapsed time estimate next update time.
        private float timeLeftOver;

        #endregion


        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        /// <param name="particlesPerSecond">Max particles per second to grow instantiate.</param>
        public ParticleEmitter(ParticleSystem particleSystem, float particlesPerSecond, Vector3 initialPosition)
        {
            this.particleSystem = particleSystem;

            // A rate of 50 per second gives 0.02 s. A rate of zero gives an infinite interval, so
            // the loop below never emits.
            this.timeBetweenParticles = 1.0f / particlesPerSecond;

            this.previousPosition = initialPosition;
        }


        /// <summary>
        /// Updates the emitter and instanciates any new particles that need adding.
        /// This should be called from your main Game class's Update method.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 newPosition)
        {

            // A null gameTime throws.
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");



            // Work out how much time has passed since the previous update.
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;



            // A zero-length frame skips emission, which also avoids dividing by zero for velocity.
            if (elapsedTime > 0)
            {
                // Work out how fast we are moving (the difference between the current gun
                // position and where the gun was during the previous update).
                Vector3 velocity = (newPosition - previousPosition) / elapsedTime;


                // If we had any time left over that we didn't use during the
                // previous update, add that to the current elapsed time.
                float timeToSpend = timeLeftOver + elapsedTime;


                // Counter for looping over the time interval.
                float currentTime = -timeLeftOver;


                // Create the right number of new particles to fill up the
                // time that has passed since the last update.
                while (timeToSpend > timeBetweenParticles)
                {
                    // currentTime starts at -timeLeftOver, so the first particle lands where the
                    // leftover time runs out. With interval 0.02, leftover 0.005 and elapsed
                    // 0.016, one particle is made at 0.015 (mu 0.9375) and 0.001 carries over.
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;

                    // Work out the optimal position for this particle. This will produce
                    // evenly spaced particles regardless of the object speed, particle
                    // creation frequency, or game update rate.
                    float mu = currentTime / elapsedTime;


                    // mu stays at or above 0 and below 1, so every particle lies on the segment
                    // travelled this frame.
                    Vector3 position = Vector3.Lerp(previousPosition, newPosition, mu);

                    // Create the new particle.
                    particleSystem.AddParticle(position, velocity);
                }

                // Store any time we didn't use, so it can be part of the next update.
                timeLeftOver = timeToSpend;
            }

            // Updated even when no time passed, so the next segment starts from the latest
            // position.
            previousPosition = newPosition;
        }

    }
}
