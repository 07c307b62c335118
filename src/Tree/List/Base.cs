using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tree.List
{
    /// <summary>
    /// Common state for tree nodes; angle is stored in radians though setRotation takes degrees.
    /// </summary>
    public abstract class Base
    {
        #region Methods

        public void setDistance(float d)
        {
            distance = d;
        }
        public float getDistance()
        {
            return distance;
        }
        public Vector2 getLocation()
        {
            return location;
        }
        public void setLocation(float X, float Y)
        {
            location.X = X;
            location.Y = Y;
        }
        public void setLocation(Vector2 value)
        {
            location = value;
        }
        public float getRadius()
        {
            return radius;
        }
        public void setRadius(float r)
        {
            radius = r;
        }
        /// <summary>
        /// Input is in degrees, e.g. 90 becomes about 1.571 radians.
        /// </summary>
        public void setRotation(float input) { angle = MathHelper.ToRadians(input); }
        public float getRotation() { return angle; }
        /// <summary>
        /// update's the node's state every game loop
        /// </summary>
        public abstract void Update(GameTime gameTime);

        /// <summary>
        /// updates the node's location based on the input parameters
        /// </summary>
        /// <param name="growth">needed growth to support the node's water value</param>
        /// <param name="increase">path vector for the branch growth</param>
        /// <returns> the actual vector added to its location </returns>
        public abstract Vector2 UpdateLocation(float growth, Vector2 increase, Vector2 parentLocation);

        /// <summary>
        /// Adds to the count rather than replacing it; pass a negative value to decrease.
        /// </summary>
        public void setNodeCount(int i)
        {
            nodeCount += i;
        }
        public int getNodeCount()
        {
            return nodeCount;
        }
        public float getEnergy()
        {
            return energy;
        }
        public int getID()
        {
            return id;
        }
        public abstract void setWater(float value);

        #endregion

        #region Fields


        /// <summary>
        /// Kind tag for the node; leaves use 2.
        /// </summary>
        protected byte id;
        protected Vector2 location = Vector2.Zero;
        protected int nodeCount = 0;                 //number of children attached to this node
        protected float angle = MathHelper.ToRadians(90); //direction of growth for branches
        /// <summary>
        /// Starts small but nonzero.
        /// </summary>
        protected float radius = .001f;
        protected float energy;
        protected float water;
        protected float distance;
        #endregion
    }
}
