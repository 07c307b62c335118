/*
 * Defines the per-vertex layout of a 3D particle in 32 bytes; VertexElements maps each member by
 * byte offset, passing Velocity under the Normal usage and Time under TextureCoordinate.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Particle3DSample
{

    #region ParticleVertex

    struct ParticleVertex
    {
        /// <summary>
        /// 32 is the sum of the member sizes: two 12-byte Vector3, a 4-byte Color and a 4-byte
        /// float, matching the offsets 0, 12, 24 and 28 below.
        /// </summary>
        public const int SizeInBytes = 32;
        public Vector3 Position;
        public Vector3 Velocity;
        public Color Random;
        public float Time;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(
                0,
                VertexElementFormat.Vector3,
                VertexElementUsage.Position,
                0
            ),

            new VertexElement(
                12,
                VertexElementFormat.Vector3,
                VertexElementUsage.Normal,
                0
            ),

            new VertexElement(
                24,
                VertexElementFormat.Color,
                VertexElementUsage.Color,
                0
            ),

            new VertexElement(
                28,
                VertexElementFormat.Single,
                VertexElementUsage.TextureCoordinate,
                0
            ),
        };


    }


    #endregion
}
