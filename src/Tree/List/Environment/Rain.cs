/*
 * Advances a falling-rain offset and picks a rain image from the weather byte that is passed to
 * each Update. SetImage must supply the images before Update runs, and the storm level reads index
 * 1, so storms need at least two images.
 */
using Microsoft.Xna.Framework.Graphics;


namespace Tree.List.Environment {
    internal class Rain {
        Texture2D[] rainImages;
        public byte rainLevel;
        float fallPosition;

        public Rain() {
        }

        public void Reset() {
            rainLevel = 0;
            fallPosition = 0;
        }


        /// <summary>
        /// Rain and storm both lower the offset by 40 per call. Other weather only resets the level
        /// and leaves the offset unchanged. Example: after Reset, a rainy update gives -40, which
        /// wraps to the first image's height minus 1, so 511 for a 512-pixel image.
        /// </summary>
        public void Update(byte weather) {
            switch (weather) {
                case (byte)WeatherState.stormy:
                    fallPosition-=40; rainLevel = 1;
                    break;
                case (byte)WeatherState.rainy:
                    fallPosition-=40; rainLevel = 0;
                    break;
                default:
                    rainLevel = 0;
                    break;
            }
            if (fallPosition < 0)
                fallPosition = rainImages[0].Height - 1;
        }

        public void SetImage(Texture2D[] images) {
            rainImages = images;
        }

        public Texture2D Image { get { return rainImages[rainLevel]; } }

        public float FallPosition { get { return fallPosition; } }


    }
}
