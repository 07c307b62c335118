#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Tree.List;
#endregion

namespace Tree.List.Environment
{
    /// <summary>
    /// Waterpool class, stores its own location and image
    /// Should also store fun related to functionality of water power
    /// </summary>
    class WaterPool
    {
        //class variables
        static Texture2D[] image;
        /// <summary>
        /// Only the pool's location is per instance; its images are static and shared by every
        /// pool.
        /// </summary>
        private Vector2 location;
        int currentImage;
        //class collision map
        protected uint[][] collisionData;

        /// <summary>
        /// Constructor takes in location
        /// </summary>
        /// <param name="location"></param>
        public WaterPool(Vector2 location)
        {
            this.location = location;
            currentImage = 0;
        }

        /// <summary>
        /// the scale is set to 3x just like the flies for now
        /// </summary>
        public float Scale
        {
            get { return 3f; }
        }

        /// <summary>
        /// returns the location of the pool.
        /// </summary>
        public Vector2 Location
        {
            get { return location; }
        }

        /// <summary>
        /// Collision check for Enemies and player
        /// covers image size scale, sets all true for encompassing
        /// </summary>
        /// <param name="collisionLocation"></param>
        /// <returns></returns>
        public bool CheckCollision(Vector2 collisionLocation)
        {
            bool collided = false;
            Vector2 imageCenter;

            // Unused by the hit test below; the box is built from left/top instead.
            imageCenter.X = image[currentImage].Width / 2 * Scale;
            imageCenter.Y = image[currentImage].Height / 2 * Scale;

            int collisionIndex;

            // The pool is centred on location, so the box spans half the scaled size each way;
            // e.g. a 40 px wide image at scale 3 covers X-60 to X+60.
            int left = (int)((location.X - (image[currentImage].Width*.5) * Scale));
            int top = (int)((location.Y - (image[currentImage].Height * .5) * Scale));
            int right = (int)(left + image[currentImage].Width * Scale);
            int bottom = (int)(top + image[currentImage].Height * Scale);
            if ((collisionLocation.X >= left && collisionLocation.X < right) &&
                (collisionLocation.Y >= top && collisionLocation.Y < bottom))
            {
                //Determine the offset into the array of
                //alpha data for this Sprite’s graphics
                int x = (int)((collisionLocation.X - left) / Scale);
                int y = (int)((collisionLocation.Y - top) / Scale);
                // Row-major index matching the GetData layout, where each row is Width pixels
                // long.
                collisionIndex = x + y * image[currentImage].Width;

                //Get the alpha value at this offset
                if (collisionData[currentImage][collisionIndex] > 0)
                {
                    collided = true;
                }
            }

            return collided;
        }

        public void SetImage(Texture2D[] images)
        {
            image = images;

            int pixelCount = image[0].Width * image[0].Height;

            collisionData = new uint[image.Length][];
            // Create the pixel array used for collision detection
            for (int i = 0; i < 1; i++)
            {
                //initialize the collision data
                pixelCount = image[i].Width * image[i].Height;
                collisionData[i] = new uint[pixelCount];
                image[0].GetData<uint>(collisionData[i], 0, pixelCount);
            }
        }
        public void SetImage(Texture2D images)
        {
            //initialize size
            image = new Texture2D[2];
            //chunkifying the image
            image[0] = images;
            
            int pixelCount = image[0].Width * image[0].Height;

            collisionData = new uint[1][];
            // Create the pixel array used for collision detection
            for (int i = 0; i < 1; i++)
            {
                //initialize the collision data
                pixelCount = image[i].Width * image[i].Height;
                collisionData[i] = new uint[pixelCount];
                image[currentImage].GetData<uint>(collisionData[i], 0, pixelCount);
            }
        }
        public void SetBorderImage(Texture2D images)
        {
            // Needs SetImage to have run first to create the array, and a two-slot array so slot 1
            // exists.
            image[1] = images;
        }

        public Texture2D Image
        {
            get { return image[0]; }
        }
        public Texture2D BorderImage
        {
            get { return image[1]; }
        }

    }
}
