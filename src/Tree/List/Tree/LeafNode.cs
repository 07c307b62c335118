/*
 * Models a leaf whose water drains on every update and whose state moves through Healthy, Fair,
 * Dying and Dead as the water falls. A leaf gets water through setWater, which is ignored once the
 * leaf is dead, and loses it through DamageNode. UpdateLocation moves the leaf with its branch and
 * thickens it slightly. Once a leaf is dead it stops draining and shrinks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Tree.List.Tree
{
    public class LeafNode : Base
    {
        #region Members
        /// <summary>
        /// This counts time within the current state; only the Dying-to-Dead step reads it.
        /// </summary>
        System.TimeSpan timer;
        states leafState;
        int leafNum;
        #endregion

        #region Constructor

        public LeafNode(GameTime gameTime)
        {
            // Starting water is 0.2. The first Update therefore moves a new Healthy leaf to Fair,
            // and the next moves it to Dying unless it has been watered.
            water = .2f;
            id = 2;
            leafState = states.Healthy;
            Random rand = new Random();
            // Picks a picture index from 0 to 3 for this leaf.
            leafNum = rand.Next(4);
        }


        #endregion

        #region Methods

        /// <summary>
        /// update's the node's state every game loop
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (leafState != states.Dead)
            {
                timer += gameTime.ElapsedGameTime;
                // Drain grows with water and thickness. For example, water 0.2 and radius 0.001
                // give usage 0.2 × 0.009 × 1.4 = 0.00252, which leaves water at about 0.19997.
                float usage = water * .009f * (1 + (radius * 400));
                water = MathHelper.Max(0, water * (1 - usage / 20));
                energy = usage;
                if (water > 1)
                {
                    leafState = states.Healthy;
                    timer = timer.Add(timer.Negate());
                }
                else if (water > .5 || leafState == states.Healthy)
                {
                    leafState = states.Fair;
                    timer = timer.Add(timer.Negate());
                }
                else if (water > .2 || leafState == states.Fair)
                {
                    timer = timer.Add(timer.Negate());
                    leafState = states.Dying;
                }
                else if (leafState == states.Dying && timer.TotalSeconds > 8)
                {
                    timer = timer.Add(timer.Negate());
                    leafState = states.Dead;
                }
            }
            else
            {
                // A dead leaf shrinks by 1% on each update.
                radius = (radius * .99f);
            }

        }

        /// <summary>
        /// updates the node's location based on the input parameters
        /// </summary>
        /// <param name="growth">needed growth to support the node's water value</param>
        /// <param name="increase">path vector for the branch growth</param>
        /// <returns> the actual vector added to its location </returns>
        public override Vector2 UpdateLocation(float growth, Vector2 increase, Vector2 parentLocation)
        {
            location += increase;
            radius += .0000004f;
            return increase;
        }
        public states State
        {
            get { return leafState; }
        }
        public void DamageNode(float value)
        {
            // Water can go below zero here; the next Update clamps it back to 0.
            water -= value / 10;
        }
        public override void setWater(float value)
        {
            if (leafState != states.Dead)
                water += value;
        }

        public int Picture { get { return leafNum; } }

        #endregion

    }
}
