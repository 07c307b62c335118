/*
 * Manages the backdrop: a randomly drifting weather state, the sky colour that follows it, two
 * animated water pools, parallax tree layers and a horizon dirt row. Initialize must run before
 * Reset, because Reset reads texture widths and fills arrays that Initialize allocates. Reset must
 * run before Draw, which reads the tile orders and row widths that Reset builds. Update passes the
 * weather to rain and occasionally steps it to a neighbouring state. Draw places every row
 * relative to LevelBorders.playerLocation and its screen scales.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Tree
{
    namespace Managers
    {
        class Environment
        {
            /// <summary>
            /// Tiles per tree strip; each layer gets this many randomly chosen tree images.
            /// </summary>
            const int numberOfTreesInStrip = 12;
            /// <summary>
            /// Number of parallax tree layers, each with its own tile order and row width.
            /// </summary>
            const int numberOfBackgroundLayers = 9;

            /// <summary>
            /// Weather is kept as a byte so it can be stepped by adding small offsets. Stormy only
            /// steps up and Hot only steps down, so the value stays within the enum's 0 to 5 range.
            /// </summary>
            byte state = (byte)WeatherState.fair;
            Random random = new Random();

            public Tree.List.Environment.Rain rain = new List.Environment.Rain();
            public Tree.List.Environment.Ground ground = new List.Environment.Ground();

            /// <summary>
            /// The constructor places the two pools symmetrically at x = -2500 and 2500, both at y
            /// = 100.
            /// </summary>
            public Tree.List.Environment.WaterPool[] waterPool = new List.Environment.WaterPool[2];
            public Texture2D[] waterPoolSprite = new Texture2D[2];

            public Texture2D leafReflectionSprite;

            Texture2D[] treeImage;
            Texture2D[] dirtImage;
            ContentManager content;
            SpriteBatch spriteBatch;
            int screenWidth, screenHeight;

            Color skyColor;

            /// <summary>
            /// Working values for the tile being placed in Draw; W still holds the previous tile's
            /// width, so each tile starts where the last one ended.
            /// </summary>
            float screenRectangleX, screenRectangleY, screenRectangleW, screenRectangleH;
            Rectangle imagePortion = new Rectangle();
            Vector2 poolLocation;
            /// <summary>
            /// Shared pool animation phase, advanced by 0.015 for each pool drawn.
            /// </summary>
            float poolPhase;

            /// <summary>
            /// Row widths are unscaled pixel sums; Draw subtracts half of each to centre the row on
            /// the player.
            /// </summary>
            int dirtRowLength;
            int[] dirtOrder;
            int[][] treeOrder;
            int[] treeRowLength;

            /// <summary>
            /// Screen Y of the bottom edge of the row being drawn; tiles extend upward from it.
            /// </summary>
            float treeLine;

            Texture2D imageToDraw;

            public Environment()
            {
                waterPool[0] = new List.Environment.WaterPool(new Vector2(-2500f, 100f));
                waterPool[1] = new List.Environment.WaterPool(new Vector2(2500f, 100f));
            }

            public void Initialize(SpriteBatch spriteBatch, ContentManager content, float aspectRatio)
            {

                this.content = content;
                this.spriteBatch = spriteBatch;

                waterPool[0].SetImage(content.Load<Texture2D>("Content\\Picture\\environmentSprites\\water3"));

                leafReflectionSprite = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\leafReflection");

                // Five tree tiles, matching the random.Next(5) picks in Reset.
                treeImage = new Texture2D[5];
                treeImage[0] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\treeDirt0");
                treeImage[1] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\treeDirt1");
                treeImage[2] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\treeDirt2");
                treeImage[3] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\treeDirt3");
                treeImage[4] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\treeDirt5");

                // Slots 0 and 1 are the two waterhole halves. Reset picks random tiles only from 2
                // to 7 and uses slot 8 only between the waterhole halves.
                dirtImage = new Texture2D[9];
                dirtImage[0] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\waterhole0");
                dirtImage[1] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\waterhole1");
                dirtImage[2] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\dirt0");
                dirtImage[3] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\dirt1");
                dirtImage[4] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\dirt2");
                dirtImage[5] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\dirt3");
                dirtImage[6] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\dirt4");
                dirtImage[7] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\dirt6");
                dirtImage[8] = content.Load<Texture2D>("Content\\Picture\\environmentSprites\\dirt7");

                // Only the outer arrays are allocated here; Reset creates each inner order array.
                treeOrder = new int[numberOfBackgroundLayers][];
                treeRowLength = new int[numberOfBackgroundLayers];
            }

            /// <summary>
            /// Returns the weather to fair, rebuilds every tree strip and the dirt row at random,
            /// and recomputes their widths.
            /// </summary>
            public void Reset()
            {
                state = (byte)WeatherState.fair;

                rain.Reset();

                // Widths accumulate with +=, so they must be zeroed before each rebuild.
                for (int i = 0; i < numberOfBackgroundLayers; i++)
                {
                    treeRowLength[i] = 0;
                }

                for (int i = 0; i < numberOfBackgroundLayers; i++)
                {
                    treeOrder[i] = new int[numberOfTreesInStrip];

                    for (int t = 0; t < treeOrder[i].Length; t++)
                    {
                        treeOrder[i][t] = random.Next(5);
                        treeRowLength[i] += treeImage[treeOrder[i][t]].Width;
                    }
                }

                // Thirteen dirt tiles, with the waterhole centred at indices 5 to 7.
                dirtOrder = new int[13];
                dirtRowLength = 0;

                for (int i = 0; i < dirtOrder.Length; i++)
                {
                    // Next(6) + 2 gives 2 to 7, so random picks never land on the waterhole halves
                    // or slot 8.
                    dirtOrder[i] = random.Next(dirtImage.Length - 3) + 2;
                    dirtRowLength += dirtImage[dirtOrder[i]].Width;

                }
                // Positions 5, 6 and 7 are overwritten below, so their widths are swapped for those
                // of the two waterhole pieces and slot 8.
                dirtRowLength -= dirtImage[dirtOrder[5]].Width + dirtImage[dirtOrder[6]].Width;
                dirtRowLength -= dirtImage[dirtOrder[7]].Width;
                // For example, if slots 5 to 7 held widths 100, 120 and 90 and tiles 0, 8 and 1
                // are 200, 150 and 200 wide, the total grows by 240.
                dirtRowLength += dirtImage[0].Width + dirtImage[8].Width + dirtImage[1].Width;

                // Index 6 is the centre of the 13 tiles, so the waterhole spans 5 to 7 with slot 8
                // between its halves.
                int middle = 6;

                dirtOrder[middle - 1] = 0;
                dirtOrder[middle] = 8;
                dirtOrder[middle + 1] = 1;

            }

            //returns true if a given location is within a pool
            public bool CheckInPool(Vector2 location)
            {
                // The squared test radius is pool 0's image width squared plus height squared, so
                // the radius equals that image's diagonal and is used for both pools; for example
                // a 100 by 60 image gives 13600, about 116.6 units.
                float tx, ty, size = waterPool[0].Image.Width * waterPool[0].Image.Width + waterPool[0].Image.Height * waterPool[0].Image.Height;
                for (int i = 0; i < waterPool.Length; i++)
                {
                    tx = location.X - waterPool[i].Location.X;
                    ty = location.Y - waterPool[i].Location.Y;
                    // Comparing squared distances avoids a square root; the first pool in range
                    // returns true.
                    if ((tx * tx + ty * ty) < size)
                        return true;
                }
                return false;
            }

            public void Update(GameTime gameTime)
            {
                // Rain sees the state before this call's possible weather step, so a change
                // reaches rain on the next Update.
                rain.Update(state);
                switch (state)
                {
                    case (byte)WeatherState.stormy:
                        Stormy();
                        break;
                    case (byte)WeatherState.rainy:
                        Rainy();
                        break;
                    case (byte)WeatherState.cloudy:
                        Cloudy();
                        break;
                    case (byte)WeatherState.fair:
                        Fair();
                        break;
                    case (byte)WeatherState.sunny:
                        Sunny();
                        break;
                    case (byte)WeatherState.hot:
                        Hot();
                        break;
                }
            }

            /// <summary>
            /// On a 1 in 1000 roll, stormy adds 0 or 1, so it can only stay or become rainy.
            /// </summary>
            private void Stormy()
            {
                if (random.Next(1000) == 0)
                    state += (byte)random.Next(2);
            }

            /// <summary>
            /// Middle states add -1, 0 or 1 on a 1 in 1000 roll. In the default unchecked context,
            /// -1 cast to byte is 255, and adding it wraps the byte back down by one.
            /// </summary>
            private void Rainy()
            {
                if (random.Next(1000) == 0)
                    state += (byte)(random.Next(3) - 1);
            }

            private void Cloudy()
            {
                if (random.Next(1000) == 0)
                    state += (byte)(random.Next(3) - 1);
            }

            private void Fair()
            {
                if (random.Next(1000) == 0)
                    state += (byte)(random.Next(3) - 1);
            }

            private void Sunny()
            {
                if (random.Next(1000) == 0)
                    state += (byte)(random.Next(3) - 1);
            }

            /// <summary>
            /// Hot adds -1 or 0, so it can only stay or drop to sunny.
            /// </summary>
            private void Hot()
            {
                if (random.Next(1000) == 0)
                    state += (byte)(random.Next(2) - 1);
            }

            /// <summary>
            /// The raw byte; compare it against (byte)WeatherState values.
            /// </summary>
            public byte Weather { get { return state; } }

            /// <summary>
            /// The result is recomputed on every read. During a storm, each read has a 1 in 500
            /// chance of a light flash with a thunder sound.
            /// </summary>
            public Color SkyColor
            {
                get
                {
                    switch (state)
                    {
                        case (byte)WeatherState.cloudy:
                            skyColor = Color.Cyan;
                            break;
                        case (byte)WeatherState.fair:
                            skyColor = Color.Cyan;
                            break;
                        case (byte)WeatherState.hot:
                            skyColor = Color.Cyan;
                            break;
                        case (byte)WeatherState.rainy:
                            skyColor = Color.Gray;
                            break;
                        case (byte)WeatherState.stormy:

                            if (random.Next(500) == 0)
                            {
                                skyColor = Color.LightCyan;
                                ArborVitae.sound.Play("thunder");
                            }
                            else
                                skyColor = Color.DarkGray;

                            break;
                        case (byte)WeatherState.sunny:
                            skyColor = Color.Cyan;
                            break;
                    }
                    return skyColor;
                }
            }

            /// <summary>
            /// Draws the far tree layers first, then the pools, then the horizon dirt. Each tiled
            /// row is centred on the player and culled to the screen.
            /// </summary>
            public void Draw()
            {
                // The screen size is recomputed from LevelBorders on every call.
                screenWidth = List.Environment.LevelBorders.halfScreenWidth * 2;
                screenHeight = List.Environment.LevelBorders.halfScreenHeight * 2;
                // Only the height is set here; each tile overwrites all four fields before it is
                // drawn.
                Rectangle destination = new Rectangle(0, 0, 0, screenHeight);
                Vector2 scale;

                //Draw parallax background layers
                for (int i = numberOfBackgroundLayers - 1; i > 0; i--)
                {
                    // Nearer layers, with smaller i, get larger scales: i = 8 gives 20/10 = 2 and
                    // i = 1 gives 20/3, about 6.67.
                    scale.X = 20 / ((float)i + 2);
                    scale.Y = 20 / ((float)i + 2);

                    screenRectangleW = 0;

                    // The row scrolls at a tenth of the player's X, magnified by the layer scale,
                    // so nearer layers move faster. For example, player X 0, row width 1200, scale
                    // 2, screenScale 1 and half width 640 give -600 * 2 + 640 = -560.
                    screenRectangleX = (-List.Environment.LevelBorders.playerLocation.X / 10 - treeRowLength[i] / 2) * List.Environment.LevelBorders.screenScale.X * scale.X + List.Environment.LevelBorders.halfScreenWidth;

                    // Baseline at (250 - playerY / 10), scaled by the layer, screen and resolution
                    // scales and offset to the screen centre.
                    treeLine = (250f - List.Environment.LevelBorders.playerLocation.Y / 10) * List.Environment.LevelBorders.screenScale.Y * scale.Y * List.Environment.LevelBorders.resolutionScale.Y + List.Environment.LevelBorders.halfScreenHeight;

                    for (int t = 0; t < treeOrder[i].Length; t++)
                    {
                        imageToDraw = treeImage[treeOrder[i][t]];

                        screenRectangleH = imageToDraw.Height * List.Environment.LevelBorders.screenScale.Y * scale.Y * List.Environment.LevelBorders.resolutionScale.Y;

                        // Step past the previous tile before sizing this one; zeroing W per row
                        // makes the first tile start at the row origin.
                        screenRectangleX += screenRectangleW;
                        screenRectangleY = treeLine - screenRectangleH;
                        screenRectangleW = imageToDraw.Width * List.Environment.LevelBorders.screenScale.X * scale.X;

                        destination.X = (int)screenRectangleX;
                        destination.Y = (int)screenRectangleY;
                        // The extra pixel overlaps neighbouring tiles so that truncation to int
                        // leaves no gaps.
                        destination.Width = (int)screenRectangleW + 1;
                        destination.Height = (int)screenRectangleH;

                        // Only tiles that overlap the screen horizontally are drawn.
                        if (destination.X <= List.Environment.LevelBorders.halfScreenWidth * 2 && destination.X + destination.Width >=0)
                            spriteBatch.Draw(imageToDraw, destination, Color.White);
                    }
                }

                // Each pool is drawn twice. The copies are mirrored by plus and minus
                // cos(poolPhase) * 100 and sink by |sin| times 50 and 80. Each copy gets a leaf
                // reflection whose alpha swings between 70 and 130.
                for (int i = 0; i < waterPool.Length; i++)
                {
                    // The world offset from the player, times screenScale, becomes a screen
                    // offset; the centre offset and bobbing are added next.
                    poolLocation = (waterPool[i].Location - List.Environment.LevelBorders.playerLocation) * List.Environment.LevelBorders.screenScale;
                    poolLocation.X += (int)(List.Environment.LevelBorders.halfScreenWidth + (float)Math.Cos(poolPhase) * 100f * List.Environment.LevelBorders.screenScale.X);
                    poolLocation.Y += (int)(List.Environment.LevelBorders.halfScreenHeight + Math.Abs((float)Math.Sin(poolPhase)) * 50f * List.Environment.LevelBorders.screenScale.Y);

                    // destination is reused as a source rectangle covering the whole pool image.
                    destination.X = 0;
                    destination.Y = 0;
                    destination.Width = waterPool[i].Image.Width;
                    destination.Height = waterPool[i].Image.Height;

                    // The origin at the image centre makes poolLocation the pool's centre on
                    // screen; the scale combines screenScale with the pool's own Scale.
                    spriteBatch.Draw(waterPool[i].Image, poolLocation, destination,
                        Color.White, 0, new Vector2(waterPool[i].Image.Width / 2, waterPool[i].Image.Height / 2),
                        List.Environment.LevelBorders.screenScale * waterPool[i].Scale,
                        SpriteEffects.None, 1);

                    spriteBatch.Draw(leafReflectionSprite, poolLocation, destination,
                        new Color(255, 255, 255, (int)Math.Abs(Math.Cos(poolPhase * 2) * 30f + 100f)), 0, new Vector2(waterPool[i].Image.Width / 2, waterPool[i].Image.Height / 2),
                        List.Environment.LevelBorders.screenScale * waterPool[i].Scale,
                        SpriteEffects.None, 1);

                    poolLocation = (waterPool[i].Location - List.Environment.LevelBorders.playerLocation) * List.Environment.LevelBorders.screenScale;
                    poolLocation.X += (int)(List.Environment.LevelBorders.halfScreenWidth - (float)Math.Cos(poolPhase) * 100f * List.Environment.LevelBorders.screenScale.X);
                    poolLocation.Y += (int)(List.Environment.LevelBorders.halfScreenHeight + (float)Math.Abs(Math.Sin(poolPhase) * 80f) * List.Environment.LevelBorders.screenScale.Y);

                    spriteBatch.Draw(waterPool[i].Image, poolLocation, destination,
                        Color.White, 0, new Vector2(waterPool[i].Image.Width / 2, waterPool[i].Image.Height / 2),
                        List.Environment.LevelBorders.screenScale * waterPool[i].Scale,
                        SpriteEffects.None, 1);

                    spriteBatch.Draw(leafReflectionSprite, poolLocation, destination,
                        new Color(255, 255, 255, (int)Math.Abs(Math.Cos(poolPhase * 2) * 30f + 100f)), 0, new Vector2(waterPool[i].Image.Width / 2, waterPool[i].Image.Height / 2),
                        List.Environment.LevelBorders.screenScale * waterPool[i].Scale,
                        SpriteEffects.None, 1);

                    // Advanced inside the loop, so with two pools the phase gains 0.03 per Draw
                    // and the second pool runs 0.015 ahead of the first.
                    poolPhase += .015f;
                }

                //horizon dirt
                scale.X = 10;
                scale.Y = 10;

                screenRectangleW = 0;

                // The dirt row uses a fixed scale of 10 and a 540 baseline without
                // resolutionScale. Otherwise it is centred, tiled and culled like the tree layers.
                screenRectangleX = (-List.Environment.LevelBorders.playerLocation.X / 10 - dirtRowLength / 2) * List.Environment.LevelBorders.screenScale.X * scale.X + List.Environment.LevelBorders.halfScreenWidth;

                treeLine = (540f - List.Environment.LevelBorders.playerLocation.Y / 10) * List.Environment.LevelBorders.screenScale.Y * scale.Y + List.Environment.LevelBorders.halfScreenHeight;

                for (int i = 0; i < dirtOrder.Length; i++)
                {
                    imageToDraw = dirtImage[dirtOrder[i]];

                    screenRectangleH = imageToDraw.Height * List.Environment.LevelBorders.screenScale.Y * scale.Y;

                    screenRectangleX += screenRectangleW;
                    screenRectangleY = treeLine - screenRectangleH;
                    screenRectangleW = imageToDraw.Width * List.Environment.LevelBorders.screenScale.X * scale.X;

                    destination.X = (int)screenRectangleX;
                    destination.Y = (int)screenRectangleY;
                    destination.Width = (int)screenRectangleW + 1;
                    destination.Height = (int)screenRectangleH;

                    if (destination.X <= List.Environment.LevelBorders.halfScreenWidth * 2 && destination.X + destination.Width >= 0)
                        spriteBatch.Draw(imageToDraw, destination, Color.White);
                }
            }
        }
    }
}
