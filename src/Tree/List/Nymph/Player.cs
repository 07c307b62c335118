/*
 * A player node that, on each Update, points its target at its own position and sets a firing
 * value while a shot countdown runs. While carrying water, it waters every leaf within a range
 * that depends on the leaf's radius. CheckBounds pushes momentum back toward the level borders,
 * and the Rotate overloads set the facing angle from a turn amount or from stick axes.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using Tree.List.Environment;
using System;

namespace Tree.List.Nymph {
    class Player : NymphNode {
        
        public Player(float x, float y) {
            loc.X = x;
            loc.Y = y;
            momentum = new Vector3(0, 0, 0);
            normSpeed = 1.0f;
            speed = normSpeed;
            carryingWater = true;
        }

        public override float Scale() {
            return 1.0f;
        }

        public override void Update(GameTime gameTime) {
            updateTime = gameTime.ElapsedGameTime.Milliseconds;

            // Player update things here are different
            target.X = loc.X;
            target.Y = loc.Y;
            // While shootCounter counts down, one per Update, target.Z carries the fire angle
            // whichever way dragonMode is set.
            if (shootCounter > 0) {
                shootCounter--;
                if (dragonMode)
                    target.Z = fireAngle;
                else
                    target.Z = fireAngle;
            } else {
                target.Z = -10;
            }

            bool foundWater = false;
            if (carryingWater) {
                for (int i = 0; i < leafList.Count; i++) {
                    // range = 1000r / (1 + r²), clamped to 1..10 and then scaled by 75, so it lies
                    // in 75..750. Example: r = 2 gives 2000 / 5 = 400, clamped to 10, giving 750.
                    // A tiny r such as 0.001 gives about 1, giving 75.
                    float range = 1000 * leafList[i].getRadius() / (1 + leafList[i].getRadius() * leafList[i].getRadius());
                    if (range > 10)
                        range = 10;
                    else if (range < 1)
                        range = 1;
                    range *= 75;
                    // Before comparing with the player's position, the leaf's Y is negated and the
                    // point is scaled by treeScaleFactor.
                    if (Vector2.Distance(loc, new Vector2(leafList[i].getLocation().X, -leafList[i].getLocation().Y) * treeScaleFactor) < range) {
                            leafList[i].setWater(1);
                            foundWater = true;
                    }
                }
                // DropWater runs once per Update, however many leaves were in range.
                if (foundWater) {
                    DropWater();
                }
            }
        }

        protected override void CheckBounds() {
            // Each call made outside a border adds 1.5 toward the inside, so the push builds up
            // for as long as the player stays out.
            if (loc.X < LevelBorders.worldMinX)
                momentum.X += 1.5f;
            if (loc.X > LevelBorders.worldMaxX)
                momentum.X -= 1.5f;
            if (loc.Y < LevelBorders.worldMinY)
                momentum.Y += 1.5f;
            if (loc.Y > LevelBorders.worldMaxY)
                momentum.Y -= 1.5f;
        }

        public override void Rotate(float directionForce) {
                angle += directionForce * 7;
        }
        /// <summary>
        /// Gives the angle of the vector (x, -y). Atan covers the right half, and adding pi covers
        /// x &lt; 0. Replacing a zero y keeps -y/x away from 0/0 when x is also 0. Example: x = -1
        /// and y = 0 uses y = 1e-12, so Atan gives about 0 and the angle is pi.
        /// </summary>
        public override void Rotate(float xValue, float yValue) {
            if (yValue == 0)
                yValue = 0.000000000001f;
            angle = (float)Math.Atan(-yValue / xValue);
            if (xValue < 0)
                angle += (float)Math.PI;
        }
        /// <summary>
        /// Stored for Update, which copies it into target.Z while shootCounter is above zero.
        /// </summary>
        public override void SetFireAngle(float angle) {
            fireAngle = angle;
        }
    }
}
