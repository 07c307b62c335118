/*
 * Draws strings from a single sprite-sheet texture of glyphs laid out in columns of fifteen cells,
 * mapping letters, digits and five symbols to a cell index. Initialize must run first to load the
 * sheet and store the SpriteBatch. The three Draw methods then share the static source and
 * destination rectangles, setting glyph size and row once per call and position and source cell
 * per glyph, so each call overwrites what the previous one set. Draw calls must fall between the
 * caller's SpriteBatch.Begin and End.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Tree.Managers
{
    static class TextWriter
    {
        /// <summary>
        /// Width of the individual file is 112
        /// Width of the inividual javelins matter, not the 
        /// distance between.
        /// Height of the letters is 127
        /// Height of the characters is 99
        /// </summary>

        //We'll use these to determine our sourceRectangle
        const float scaleFactor = .5f;
        static Texture2D alphabet1;
        static SpriteBatch spriteBatch;
        /// <summary>
        /// Shared by every call; its Width and Height are fixed by Initialize while X and Y are
        /// rewritten for every glyph.
        /// </summary>
        static Rectangle sourceRectangle;
        static Rectangle destinationRectangle;

        /// <summary>
        /// Pixel distance between cell rows and columns in the sheet; also exposed as LetterHeight
        /// and LetterWidth.
        /// </summary>
        static byte verticalFileSpacing;
        static byte horizontalFileSpacing;
        static float characterSpacing;


        public static void Initialize(SpriteBatch spriteBatch, 
            ContentManager content)
        {
            TextWriter.spriteBatch = spriteBatch;
            alphabet1 = content.Load<Texture2D>("Content\\Picture\\gameSprites\\alphabet5");

            sourceRectangle = new Rectangle();
            destinationRectangle = new Rectangle();

            sourceRectangle.X = 0;
            sourceRectangle.Width = 109;
            sourceRectangle.Height = 127;
            verticalFileSpacing = 130;
            horizontalFileSpacing = 112;
            characterSpacing = 2.5f;
        }

        public static void DrawText(string text, Vector2 location, Vector2 scale,
            Color color)
        {

            destinationRectangle.Y = (int)location.Y;
            // With scale (1, 1) each glyph is drawn 54 by 63 pixels, half of the 109 by 127 source
            // cell after truncation.
            destinationRectangle.Height = (int)(sourceRectangle.Height * scale.Y * scaleFactor);
            destinationRectangle.Width = (int)(sourceRectangle.Width * scale.X * scaleFactor);

            // A null text draws nothing, though the destination size is still updated.
            if (text != null)
            {
                int counter;

                for (int i = 0; i < text.Length; i++)
                {
                    // Upper and lower case both map to cells 10 to 35, digits to 0 to 9, and the
                    // five characters from '#' to the apostrophe to 36 to 40; anything else
                    // becomes -1 and is not drawn.
                    counter = (int)text[i];

                    if (counter >= (int)'A' && counter <= (int)'Z')
                    {
                        counter -= 55;
                    }
                    else if (counter >= (int)'a' && counter <= (int)'z')
                    {
                        counter -= 87;
                    }
                    else if (counter >= (int)'0' && counter <= (int)'9')
                    {
                        counter -= 48;
                    }
                    else if (counter >= (int)'#' && counter < (int)'(')
                    {
                        counter += 1;
                    }
                    else
                    {
                        counter = -1;
                    }

                    if (counter != -1)
                    {
                        // X uses the index i, so a skipped character such as a space still leaves
                        // a gap; with scale 1 each glyph starts 56.5 pixels after the previous
                        // one.
                        destinationRectangle.X = (int)(location.X + i * (destinationRectangle.Width + characterSpacing));
                        // Cells run down a column of fifteen before moving right: 'P' maps to 25,
                        // giving row 10 (Y 1300) in column 1 (X 112).
                        sourceRectangle.Y = verticalFileSpacing * (counter % 15);
                        sourceRectangle.X = (counter / 15) * horizontalFileSpacing;

                        spriteBatch.Draw(TextWriter.alphabet1, destinationRectangle, sourceRectangle, color);
                    }
                }
            }
        }

        public static void DrawCenteredText(string text, Vector2 location, Vector2 scale,
            Color color)
        {
            destinationRectangle.Y = (int)location.Y;
            destinationRectangle.Height = (int)(sourceRectangle.Height * scale.Y * scaleFactor);
            destinationRectangle.Width = (int)(sourceRectangle.Width * scale.X * scaleFactor);

            if (text != null)
            {
                int counter;
                for (int i = 0; i < text.Length; i++)
                {
                    counter = (int)text[i];

                    if (counter >= (int)'A' && counter <= (int)'Z')
                    {
                        counter -= 55;
                    }
                    else if (counter >= (int)'a' && counter <= (int)'z')
                    {
                        counter -= 87;
                    }
                    else if (counter >= (int)'0' && counter <= (int)'9')
                    {
                        counter -= 48;
                    }
                    else if (counter >= (int)'#' && counter < (int)'(')
                    {
                        counter += 1;
                    }
                    else
                    {
                        counter = -1;
                    }

                    if (counter != -1)
                    {
                        // Shifts the string left by half its width computed from the untruncated
                        // cell: for four characters at scale 1, (109 + 2.5) * 4 / 2 * 0.5 = 111.5
                        // pixels, while the glyphs span 4 * 56.5 = 226.
                        destinationRectangle.X = (int)(location.X + i * (destinationRectangle.Width + characterSpacing) -
                            (sourceRectangle.Width + characterSpacing) * text.Length / 2 * scale.X * scaleFactor);
                        sourceRectangle.Y = verticalFileSpacing * (counter % 15);
                        sourceRectangle.X = (counter / 15) * horizontalFileSpacing;

                        spriteBatch.Draw(TextWriter.alphabet1, destinationRectangle, sourceRectangle, color);
                    }
                }
            }
        }

        public static void DrawTextRightJustified(string text, Vector2 location, Vector2 scale,
            Color color)
        {

            destinationRectangle.Y = (int)location.Y;
            destinationRectangle.Height = (int)(sourceRectangle.Height * scale.Y * scaleFactor);
            destinationRectangle.Width = (int)(sourceRectangle.Width * scale.X * scaleFactor);

            if (text != null)
            {
                int counter;

                for (int i = 0; i < text.Length; i++)
                {
                    // Walks the string from its last character, so index i counts positions back
                    // from location.X.
                    counter = (int)text[text.Length - i - 1];

                    if (counter >= (int)'A' && counter <= (int)'Z')
                    {
                        counter -= 55;
                    }
                    else if (counter >= (int)'a' && counter <= (int)'z')
                    {
                        counter -= 87;
                    }
                    else if (counter >= (int)'0' && counter <= (int)'9')
                    {
                        counter -= 48;
                    }
                    else if (counter >= (int)'#' && counter < (int)'(')
                    {
                        counter += 1;
                    }
                    else
                    {
                        counter = -1;
                    }

                    if (counter != -1)
                    {
                        // Each glyph sits one step left of the one after it: for "AB" at scale 1
                        // and location.X 500, B is placed at 443 and A at 387, so the last glyph
                        // ends just left of location.X.
                        destinationRectangle.X = (int)(location.X - (i + 1) * (destinationRectangle.Width + characterSpacing));
                        sourceRectangle.Y = verticalFileSpacing * (counter % 15);
                        sourceRectangle.X = (counter / 15) * horizontalFileSpacing;

                        spriteBatch.Draw(TextWriter.alphabet1, destinationRectangle, sourceRectangle, color);
                    }
                }
            }
        }

        public static int LetterHeight
        {
            get
            {
                // Returns the sheet's row spacing, not the on-screen height, and is 0 until
                // Initialize runs.
                return verticalFileSpacing;
            }
        }

        public static int LetterWidth
        {
            get
            {
                return horizontalFileSpacing;
            }
        }
    }
}
