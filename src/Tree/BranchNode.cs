/*
 * A tree branch node derived from Base with id 1. Each update sets its energy to a negative cost.
 * Each growth step pushes its location along its angle and thickens its radius up to a cap.
 * UpdateLocation returns the offset it accumulated, including this node's own push.
 */
using System;
using System.Collections.Generic;
using Tree.List.Enemy;
using Tree.Managers;
using Tree.List.Environment;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tree
{
    namespace List
    {
        namespace Tree
        {
            class BranchNode : Base
            {

                public BranchNode()
                    : base()
                {
                    id = 1;
                }

                public override void Update(GameTime gameTime)
                {
                    // Energy is the negated product of getRadius() and getDistance() scaled by
                    // 300; for example 0.01 and 10 give -30.
                    energy = -(getRadius() * getDistance() * 300f);
                }

                public override Vector2 UpdateLocation(float growth, Vector2 increase, Vector2 parentLocation)
                {
                    // Only angles below pi add to the offset, and larger angles leave increase as
                    // passed in. Because cos(pi - a) = -cos(a) and sin(pi - a) = sin(a), both
                    // branches add cos(angle) and sin(angle) times growth.
                    if (angle < Math.PI)
                    {
                        if (angle < Math.PI / 2)
                        {
                            increase.X +=(float)Math.Cos(angle) * growth;
                            increase.Y += (float)Math.Sin(angle) * growth;
                        }
                        else
                        {
                            increase.X -= (float)Math.Cos(Math.PI - angle) * growth;
                            increase.Y += (float)Math.Sin(Math.PI - angle) * growth;
                        }
                    }

                    location += increase;


                    // The radius grows by the distance to the parent raised to 1.04, times
                    // 0.00002, and stops once it reaches 0.0185; the last step can go past that
                    // cap.
                    if(radius < 0.0185)
                        radius += (float)Math.Pow(Vector2.Distance(location, parentLocation), 1.04) * .00002f;

                    return increase;
                }

                public override void setWater(float value) { }
                
            }
        }
    }
}
