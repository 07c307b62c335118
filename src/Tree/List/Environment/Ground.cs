/*
 * Holds a ground texture and a fixed draw location of X 0, Y 800; the texture is null until
 * SetImage is called, and Location has no setter.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tree.List.Environment
{
    class Ground
    {
        Vector2 location;
        Texture2D image;

        public Ground()
        {
            location.X = 0;
            location.Y = 800;
        }

        public Texture2D Image
        {
            get
            {
                return image;
            }
        }

        public void SetImage(Texture2D image)
        {
            this.image = image;
        }

        public Vector2 Location
        {
            get
            {
                return location;
            }
        }
    }
}
