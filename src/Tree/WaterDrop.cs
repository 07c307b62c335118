/*
 * A water drop whose position moves one unit toward larger Y on each Update and can be set
 * directly by Drag or Location. Its textures sit in a static array, so one SetImage call changes
 * the images for every drop. SetImage must run before Image is read. currentImage starts at 0 and
 * nothing here changes it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tree
{
    namespace List
    {
        namespace Environment
        {
            class WaterDrop
            {
                static Texture2D[] image;
                Vector2 location;
                int currentImage;

                public WaterDrop(Vector2 location)
                {
                    this.location = location;
                    currentImage = 0;
                }

                public WaterDrop()
                {
                    location.X = 0;
                    location.Y = 0;

                    currentImage = 0;
                }

                public Vector2 Location { 

                    get { return this.location; }
                    set { this.location = value; }
                }

                public void Drag(Vector2 location)
                {
                    this.location = location;
                }

                public void Update()
                {
                    location.Y += 1;
                }

                public void SetImage(Texture2D[] images)
                {
                    image = images;
                }

                /// <summary>
                /// Indexes the shared static array, so it needs SetImage to have supplied at least
                /// one texture.
                /// </summary>
                public Texture2D Image { get { return image[currentImage]; } }
            }
        }
    }
}
