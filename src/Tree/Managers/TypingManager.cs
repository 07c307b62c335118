/*
 * Collects a short name made of digits, capital letters and a few symbols. It can be typed by
 * moving a cursor over an on-screen keyboard, by pointing the two thumbsticks at the two halves of
 * it, or from physical keyboard keys. All state is static, so every caller shares the typed text,
 * the cursor index and the confirm flag, and Initialize must load the textures before either draw
 * method runs. Keys are looked up in a 50-entry table laid out as five rows of ten and indexed by
 * column plus ten times row. In cursor mode the last row collapses into three wide SPACE, BACK and
 * ENTER keys. Every typing path truncates the text to maxStringLength, and ValueIsEntered becomes
 * true when ENTER is chosen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using Tree.List;
using Tree.List.Environment;

namespace Tree.Managers
{
    // This manager is used for typing, where you can type in a word using the game pad
    static class TypingManager
    {
        /// <summary>
        /// Null until ClearString or the first typed key; concatenation treats null as empty, but
        /// String can still return null.
        /// </summary>
        private static string typedString;
        private static Texture2D keyboard;
        private static Texture2D keySprite;
        private static Texture2D typingBar;
        private static SpriteBatch spriteBatch;
        /// <summary>
        /// Covers the whole keyboard texture and is used as the source rectangle for every sprite
        /// drawn here, including keySprite and typingBar.
        /// </summary>
        private static Rectangle sourceRectangle;

        // Create a keyboard mapping
        static char[] keyboardMapping = new char[] {'0','1','2','3','4','5','6','7','8','9','A','B','C','D','E','F',
            'G','H','I','J','K','L','M','N','O','P','Q','R','S','T','U','V','W','X','Y','Z','#','$','%','&','_','\\','!','^', ' ', ' ', ' ', ' ', ' ', ' '};

        /// <summary>
        /// Longer text is cut back by the next typing call; changing this value does not shorten
        /// the current text straight away.
        /// </summary>
        static int maxStringLength = 16;
        static Vector2 location = new Vector2(640, 550);
        /// <summary>
        /// Only the split keyboard layout reads scale and location; this default pair is what
        /// setting Scale to (4, 4) would produce.
        /// </summary>
        static Vector2 scale = new Vector2(2.0f, 2.0f);
        static Vector2 halfScale = new Vector2(1, 1);
        /// <summary>
        /// Phase of the cosine pulse on highlighted keys; each draw call advances it by 0.1.
        /// </summary>
        static float selectedPhase = 0.0f;
        static float keyLetteringScale = 0.5f;
        static Rectangle destinationRectangle = new Rectangle();
        /// <summary>
        /// Cursor index into the key table; FeedKey sets it to 255 to move the highlight off the
        /// forty character keys.
        /// </summary>
        static byte selectedKey = 0;
        private static bool wordWrap = false;

        /// <summary>
        /// ENTER sets this from any input path; only TypeKey() clears it before a press, while the
        /// thumbstick path and FeedKey leave it set.
        /// </summary>
        private static bool valueConfirmed = false;

        /// <summary>
        /// Must run before either draw method; keyboard and keySprite load the same texture, and
        /// that texture's size sets sourceRectangle.
        /// </summary>
        public static void Initialize(SpriteBatch spriteBatch, ContentManager content, float aspectRatio)
        {
            TypingManager.spriteBatch = spriteBatch;
            keyboard = content.Load<Texture2D>("Content\\Picture\\gameSprites\\highScoreBackDrop");
            keySprite = content.Load<Texture2D>("Content\\Picture\\gameSprites\\highScoreBackDrop");
            typingBar = content.Load<Texture2D>("Content\\Picture\\gameSprites\\typingBar");

            // Source rect
            sourceRectangle = new Rectangle(0, 0, keyboard.Width, keyboard.Height);
        }

        public static bool ValueIsEntered
        {
            get { return valueConfirmed; }
            set { valueConfirmed = value; }
        }


        public static void TypeKey()
        {
            // Clearing first means the flag reports only whether this press was ENTER.
            valueConfirmed = false;
            GetKey(selectedKey);
            
            if (typedString != null)
            {
                if (typedString.Length > maxStringLength)
                {
                    typedString = typedString.Substring(0, maxStringLength);
                }
            }

        }

        public static void MoveCursorUp()
        {
            // Indexes 0 to 9 form the top row. A value above 200 after subtracting can only come
            // from the 255 left by FeedKey; without wrapping, the subtraction is undone so the
            // cursor stays there.
            if (selectedKey > 9)
            {
                selectedKey -= 10;
                if(selectedKey > 200 && !wordWrap)selectedKey += 10;
            }
            else if (wordWrap)
            {
                selectedKey += 50;
            }
        }

        public static void MoveCursorDown()
        {
            // With wrapping, 43 becomes 53 and then 3, back on the top row; without wrapping it
            // returns to 43.
            selectedKey += 10;
            if (selectedKey > 49)
            {
                if (wordWrap)
                {
                    selectedKey -= 50;
                }
                else
                {
                    selectedKey -= 10;
                }
            }
        }


        
        public static void MoveCursorLeft()
        {
            // Moving left from 0 gives 255, which the > 49 test catches. With wrapping, +10 lands
            // on the row's last column (20 → 19 → 29, and 0 → 255 → 9 as the byte overflows);
            // without wrapping the step is undone.
            selectedKey -= 1;
            if (selectedKey % 10 == 9 || selectedKey > 49)
            {
                if (wordWrap)
                {
                    selectedKey += 10;
                }
                else
                {
                    selectedKey += 1;
                }
            }
        }

        public static void MoveCursorRight()
        {
            selectedKey += 1;
            // Landing on column 0 means the cursor crossed a row's right edge; with wrapping it
            // returns to that row's start (29 → 30 → 20), otherwise it stays at 29.
            if (selectedKey % 10 == 0 || selectedKey < 0)
            {
                if (wordWrap)
                {
                    selectedKey -= 10; 
                }
                else
                {
                    selectedKey -= 1;
                }
            }
        }


        public static void TypeKey(float leftX, float leftY, float rightX, float rightY)
        {

            // A centred left stick maps to index 22 and a centred right stick to 27 (columns 2 and
            // 7, row 2), so these values count as no input and the keys at those indexes are never
            // typed here. Every call with a deflected stick appends a character, so repeated calls
            // repeat it.
            int mapLeft = ReturnMappingLeft(leftX, leftY);
            int mapRight = ReturnMappingRight(rightX, rightY);

            if (mapLeft != 22)
            {
                GetKey(mapLeft);
            }
            if (mapRight != 27)
            {
                GetKey(mapRight);
            }

            if (typedString != null)
            {
                if (typedString.Length > maxStringLength)
                {
                    typedString = typedString.Substring(0, maxStringLength);
                }
            }
            
        }

        public static void FeedKey(Keys[] key)
        {

            string addString = null;
            // Takes the cursor highlight off the on-screen character keys while physical keys are
            // used.
            selectedKey = 255;


            // Keys are handled in array order, so several keys pressed in one call are all
            // applied; unmapped keys add nothing.
            for (int i = 0; i < key.Length; i++)
            {
                switch (key[i])
                {
                    case Keys.A: addString = "A"; break;
                    case Keys.B: addString = "B"; break;
                    case Keys.C: addString = "C"; break;
                    case Keys.D: addString = "D"; break;
                    case Keys.E: addString = "E"; break;
                    case Keys.F: addString = "F"; break;
                    case Keys.G: addString = "G"; break;
                    case Keys.H: addString = "H"; break;
                    case Keys.I: addString = "I"; break;
                    case Keys.J: addString = "J"; break;
                    case Keys.K: addString = "K"; break;
                    case Keys.L: addString = "L"; break;
                    case Keys.M: addString = "M"; break;
                    case Keys.N: addString = "N"; break;
                    case Keys.O: addString = "O"; break;
                    case Keys.P: addString = "P"; break;
                    case Keys.Q: addString = "Q"; break;
                    case Keys.R: addString = "R"; break;
                    case Keys.S: addString = "S"; break;
                    case Keys.T: addString = "T"; break;
                    case Keys.U: addString = "U"; break;
                    case Keys.V: addString = "V"; break;
                    case Keys.W: addString = "W"; break;
                    case Keys.X: addString = "X"; break;
                    case Keys.Y: addString = "Y"; break;
                    case Keys.Z: addString = "Z"; break;
                    // Back, Enter and Space act straight away and leave addString null, so nothing
                    // more is appended for them.
                    case Keys.Back: Backspace(); break;
                    case Keys.Enter: valueConfirmed = true; break;
                    case Keys.Space: typedString += " "; break;
                    default: addString = null; break;
                }

                typedString += addString;
                addString = null;


                // Truncating after each key keeps the text within maxStringLength even when many
                // keys arrive at once.
                if (typedString != null)
                {
                    if (typedString.Length > maxStringLength)
                    {
                        typedString = typedString.Substring(0, maxStringLength);
                    }
                }
            }
        }



        

        // Set the maximium number of characters that can be typed in, before further typed characters
        // are chopped off
        public static int MaxStringLength
        {
            set { maxStringLength = value; }
        }

        // Set the centered position of the keyboard onscreen - e.g. the middle of the keyboard 
        // will be at this position
        public static Vector2 Location
        {
            set { location = value; }
        }

        // Set the size of the keyboard (individual keys are 1/12 of the keyboard width
        public static Vector2 Scale
        {
            set 
            {
                // Stores half the given value in scale and a quarter in halfScale; setting (2, 2)
                // gives scale (1, 1) and halfScale (0.5, 0.5). halfScale also sizes the lettering
                // in both draw methods.
                scale = value / 2;
                halfScale = scale / 2;
            }
        }

        // Return the current string
        public static string String
        {
            get { return typedString;}
        }

        // Clear the string
        public static void ClearString()
        {
            // Leaves an empty string rather than null.
            typedString = "";
        }

        // Remove a character (back space)
        public static void Backspace()
        {
            // Does nothing when the text is null or empty.
            if (typedString != null) if (typedString.Length > 0) typedString = typedString.Substring(0, typedString.Length - 1);
        }

        // Draw the 'compact' keyboard 
        public static void DrawKeyboard()
        {
            // The compact layout is computed in a fixed 1280×720 frame: the text bar is 60% by 10%
            // of it (768×72) and the key panel 80% by 55% (1024×396).
            Vector2 keyboardScale1 = new Vector2(0.6f, 0.1f);
            Vector2 keyboardScale2 = new Vector2(0.8f, 0.55f);
            Vector2 resolution = new Vector2(1280, 720);
            Vector2 resCenter = resolution * 0.5f;

            keyboardScale1 *= resolution;
            keyboardScale2 *= resolution;

            TextWriter.DrawCenteredText("You earned a high score", new Vector2(resCenter.X, resolution.Y * 0.1f), halfScale * keyLetteringScale * 1.4f, Color.Chartreuse);


            // Centres the text bar horizontally and 180 pixels above screen centre: X = 640 − 384
            // = 256, Y = 360 − 36 − 180 = 144.
            destinationRectangle.X = (int)(resCenter.X - keyboardScale1.X * 0.5f);
            destinationRectangle.Y = (int)(resCenter.Y - keyboardScale1.Y * 0.5f - resolution.Y * 0.25f);
            destinationRectangle.Width = (int)(keyboardScale1.X);
            destinationRectangle.Height = (int)(keyboardScale1.Y);

            spriteBatch.Draw(keyboard, destinationRectangle, sourceRectangle, Color.White);

            TextWriter.DrawCenteredText(typedString, new Vector2(destinationRectangle.X + destinationRectangle.Width *0.5f, destinationRectangle.Y + 15.0f * LevelBorders.resolutionScale.Y), halfScale * keyLetteringScale * 1.5f, Color.Chartreuse);


            // The key panel is centred and pushed 108 pixels below centre: X = 640 − 512 = 128, Y
            // = 360 − 198 + 108 = 270.
            destinationRectangle.X = (int)(resCenter.X - keyboardScale2.X * 0.5f);
            destinationRectangle.Y = (int)(resCenter.Y -keyboardScale2.Y * 0.5f + resolution.Y * 0.15f);
            destinationRectangle.Width = (int)(keyboardScale2.X);
            destinationRectangle.Height = (int)(keyboardScale2.Y);

            spriteBatch.Draw(keyboard, destinationRectangle, sourceRectangle, Color.White);


            destinationRectangle.Height = (int)((keyboard.Height * halfScale.Y)/2.0f);
            // Key width is a twelfth of the panel width by integer division, so 1024 / 12 = 85 at
            // halfScale 1; keyHeight takes a quarter of the height set on the line before.
            int keyWidth = (int)((destinationRectangle.Width / 12) * halfScale.X);
            int keyHeight = (int)((destinationRectangle.Height / 4) * halfScale.Y);
            destinationRectangle.Width = (int)(keyWidth * LevelBorders.resolutionScale.X);
            destinationRectangle.Height = (int)(keyHeight * LevelBorders.resolutionScale.Y);
            // The first key sits 7% of 1280 inside the panel: (int)(128 + 89.6) = 217.
            int startXPos = (int)(destinationRectangle.X + resolution.X * 0.07f);
            destinationRectangle.Y = (int)(destinationRectangle.Y + resolution.Y * 0.1f);

            selectedPhase += 0.1f;
            float scalingFactorBounce = 1.0f;

            Vector2 textPosition = new Vector2();

            // Four rows of ten cover indexes 0 to 39: digits, letters and four symbols. Keys are
            // drawn with their origin at the sprite centre, so each rectangle's X and Y mark the
            // key's centre, and keys are spaced 1.1 key widths apart.
            for (int y = 0; y < 4; y++)
            {
                destinationRectangle.X = startXPos;
                textPosition.Y = destinationRectangle.Y;
                for (int x = 0; x < 10; destinationRectangle.X = destinationRectangle.X + (int)(keyWidth*1.1f), x++)
                {
                    Color keyColor;
                    Color textColor;

                    if (x + y * 10 == selectedKey)
                    {
                        // The highlighted key pulses between 0.9 and 1.1 times its size as the
                        // cosine swings.
                        scalingFactorBounce = 1.0f + (float)Math.Cos(selectedPhase)/10.0f;
                        keyColor = Color.Chartreuse;
                        textColor = Color.White;
                    }
                    else 
                    {
                        scalingFactorBounce = 1.0f;
                        keyColor = Color.White;
                        textColor = Color.Green;
                    }

                    destinationRectangle.Width = (int)(keyWidth * scalingFactorBounce);
                    destinationRectangle.Height = (int)(keyHeight * scalingFactorBounce);

                    spriteBatch.Draw(keySprite, destinationRectangle, sourceRectangle, keyColor, 0.0f, new Vector2(sourceRectangle.Width / 2, sourceRectangle.Height / 2), SpriteEffects.None, 0.0f);

                    textPosition.X = destinationRectangle.X;
                    textPosition.Y = destinationRectangle.Y;


                    switch (keyboardMapping[x + y * 10])
                    {
                        case '\\':
                            textPosition.X = textPosition.X + 100.0f;
                            TextWriter.DrawCenteredText("BACK", textPosition, halfScale * keyLetteringScale * 0.8f, textColor);
                            continue;
                        case '!':
                            TextWriter.DrawCenteredText("ENTER", textPosition, halfScale * keyLetteringScale * 0.8f, textColor);
                            continue;
                        case '_':
                            TextWriter.DrawCenteredText("SPACE", textPosition, halfScale * keyLetteringScale * 0.8f, textColor);
                            continue;
                    }

                    textPosition.Y = textPosition.Y - 5.0f*LevelBorders.resolutionScale.Y;
                    TextWriter.DrawCenteredText(keyboardMapping[x + y * 10].ToString(), textPosition, halfScale * keyLetteringScale, textColor);
                }
                destinationRectangle.Y = destinationRectangle.Y + (int)(keyHeight*1.1f);
            }



            // Bottom row of keys
            int y2 = 4;
            byte selectedKey2 = 0;

            // Collapses the cursor the same way GetKey does, so the highlighted wide key matches
            // the action: 40 to 43 light SPACE, 44 and 45 light BACK, and 46 and above light
            // ENTER; selectedKey2 is compared with x + 40.
            if (selectedKey > 39)
            {
                if (selectedKey < 44)
                {
                    selectedKey2 = 40;
                }
                else if (selectedKey < 46)
                {
                    selectedKey2 = 41;
                }
                else
                {
                    selectedKey2 = 42;
                }
            }


            // The three wide keys start at five sevenths of half the screen width and are twice as
            // wide as the character keys.
            destinationRectangle.X = (int)(LevelBorders.halfScreenWidth / 7 * 5);
            textPosition.Y = destinationRectangle.Y;

            keyWidth = keyWidth * 2;


            for (int x = 0; x < 3; destinationRectangle.X = destinationRectangle.X + (int)(keyWidth * 1.1f), x++)
            {

                Color keyColor;
                Color textColor;

                if (x + y2 * 10 == selectedKey2)
                {
                    scalingFactorBounce = 1.0f + (float)Math.Cos(selectedPhase) / 10.0f;
                    keyColor = Color.Chartreuse;
                    textColor = Color.White;
                }
                else
                {
                    scalingFactorBounce = 1.0f;
                    keyColor = Color.White;
                    textColor = Color.Green;
                }

                destinationRectangle.Width = (int)(keyWidth * scalingFactorBounce);
                destinationRectangle.Height = (int)(keyHeight * scalingFactorBounce);
                spriteBatch.Draw(keySprite, destinationRectangle, sourceRectangle, keyColor, 0.0f, new Vector2(sourceRectangle.Width / 2, sourceRectangle.Height / 2), SpriteEffects.None, 0.0f);

                // Labels are moved 8 resolution-scaled units left of the key centre, and word
                // labels 5 units further.
                textPosition.X = destinationRectangle.X - 8.0f * LevelBorders.resolutionScale.Y;
                textPosition.Y = destinationRectangle.Y;


                switch (keyboardMapping[x + y2 * 10])
                {

                    case '\\': textPosition.X = textPosition.X - 5.0f; TextWriter.DrawCenteredText("BACK", textPosition, halfScale * keyLetteringScale * 0.8f, textColor); continue;
                    case '!':  textPosition.X = textPosition.X - 5.0f; TextWriter.DrawCenteredText("ENTER", textPosition, halfScale * keyLetteringScale * 0.8f, textColor); continue;
                    case '_':  textPosition.X = textPosition.X - 5.0f; TextWriter.DrawCenteredText("SPACE", textPosition, halfScale * keyLetteringScale * 0.8f, textColor); continue;
                }

                TextWriter.DrawText(keyboardMapping[x + y2 * 10].ToString(), textPosition, halfScale * keyLetteringScale, textColor);

            }


            destinationRectangle.Y = destinationRectangle.Y + (int)(keyHeight * 1.1f);

        }


        // Draw the following keyboard at position leftX, leftY, rightX, rightY - use for splitting the keyboard in twain
        public static void DrawKeyboard(float leftX, float leftY, float rightX, float rightY)
        {
            
            // Draw the typing string
            destinationRectangle.X = (int)(location.X - keyboard.Width * halfScale.X);
            // Split layout: the text bar sits 120 pixels above the keyboard, and both are centred
            // on location because the offset uses halfScale while the size uses scale.
            destinationRectangle.Y = (int)(location.Y - keyboard.Height * halfScale.Y -120);
            destinationRectangle.Width = (int)(keyboard.Width * scale.X);
            destinationRectangle.Height = (int)(keyboard.Height * scale.Y);

            spriteBatch.Draw(typingBar, destinationRectangle, sourceRectangle, Color.White);

            TextWriter.DrawText(typedString, new Vector2(destinationRectangle.X + 75, destinationRectangle.Y + 65), halfScale * keyLetteringScale, Color.Chartreuse);
            
            // Keyboard
            destinationRectangle.X = (int)(location.X - keyboard.Width * halfScale.X); 
            destinationRectangle.Y = (int)(location.Y - keyboard.Height * halfScale.Y);
            destinationRectangle.Width = (int)(keyboard.Width * scale.X);
            // The board is half the scaled texture height tall, because halfScale is used here.
            destinationRectangle.Height = (int)(keyboard.Height * halfScale.Y);

            spriteBatch.Draw(keyboard, destinationRectangle, sourceRectangle, Color.White);


            // Keys are a twelfth of the board wide and a sixth of it high, again multiplied by
            // halfScale.
            int keyWidth = (int)((destinationRectangle.Width / 12) * halfScale.X);
            int keyHeight = (int)((destinationRectangle.Height / 6) * halfScale.Y);
            destinationRectangle.Width = keyWidth;
            destinationRectangle.Height = keyHeight;
            int startXPos = (int)(location.X - keyboard.Width * halfScale.X) + keyWidth + 7;
            // Rows start half a key width plus 7 below the board top; as in the compact layout,
            // key rectangles are positioned by their centre.
            destinationRectangle.Y = (int)(location.Y - keyboard.Height * halfScale.Y) + keyWidth/2 + 7;

            selectedPhase += 0.1f;
            float scalingFactorBounce = 1.0f;

            // Uses the same stick mappings as TypeKey, so the highlighted keys are the ones the
            // sticks would type; centred sticks still highlight 22 and 27.
            int xMapping = ReturnMappingLeft(leftX, leftY);
            int xMapping2 = ReturnMappingRight(rightX, rightY);

            Vector2 textPosition = new Vector2();
            
            // Five rows cover all 50 table entries, and the bottom-row symbols and blanks are
            // drawn as plain characters.
            for (int y = 0; y < 5; y++)
            {
                destinationRectangle.X = startXPos;
                textPosition.Y = destinationRectangle.Y;
                for (int x = 0; x < 10; x++)
                {

                    Color keyColor;
                    Color textColor;

                    if (x + y * 10 == xMapping || x + y*10 == xMapping2)
                    {
                        scalingFactorBounce = 1.0f + (float)Math.Cos(selectedPhase)/10.0f;
                        keyColor = Color.Chartreuse;
                        textColor = Color.White;
                    }
                    else 
                    {
                        scalingFactorBounce = 1.0f;
                        keyColor = Color.White;
                        textColor = Color.Chartreuse;
                    }

                    destinationRectangle.Width = (int)(keyWidth * scalingFactorBounce);
                    destinationRectangle.Height = (int)(keyHeight * scalingFactorBounce);

                    spriteBatch.Draw(keySprite, destinationRectangle, sourceRectangle, keyColor, 0.0f, new Vector2(sourceRectangle.Width / 2, sourceRectangle.Height / 2), SpriteEffects.None, 0.0f);

                    // Moves the label a quarter key left and up from the key centre.
                    textPosition.X = destinationRectangle.X - (int)(destinationRectangle.Width / 4);
                    textPosition.Y = destinationRectangle.Y - (int)(destinationRectangle.Height / 4);

                    TextWriter.DrawText(keyboardMapping[x + y * 10].ToString(), textPosition, halfScale * keyLetteringScale, textColor);

                    destinationRectangle.X = destinationRectangle.X + (int)(keyWidth * 1.1f);
                }
                destinationRectangle.Y = destinationRectangle.Y + (int)(keyHeight * 1.1f);
            }
        }

        private static void GetKey(int keySelected)
        {
            char character;

            // Indexes 40 to 43, 44 to 45, and 46 and above fold onto the three action entries, so
            // each wide key covers several indexes. '_' appends a space, '\\' deletes the last
            // character and '!' sets the confirm flag; any other character is appended as it is.
            if (keySelected > 39)
            {
                if (keySelected < 44)
                {
                    character = keyboardMapping[40];
                }
                else if (keySelected < 46)
                {
                    character = keyboardMapping[41];
                }
                else 
                {
                    character = keyboardMapping[42];
                }

            }
            else
            {
                character = keyboardMapping[keySelected];
            }

            switch (character)
            {
                case '\\': Backspace();
                    break;
                case '!': valueConfirmed = true;
                    break;
                case '_': typedString += " ";
                    break;
                default: typedString += character;
                    break;
            }
        }

       

        private static void GetLeft(int leftX, int leftY)
        {
            typedString += keyboardMapping[leftX + (leftY * 10)];
        }

        private static void GetRight(int rightX, int rightY)
        {
            typedString += keyboardMapping[rightX + 5 + (rightY * 10)];
        }

        private static int Round(float number)
        {
            // Rounds halves up for non-negative input, so 2.5 → 3 and 2.49 → 2; negative input is
            // truncated toward zero instead, and the clamping in the callers absorbs that.
            float tempHelp = number - (int)number;
            if (tempHelp >= 0.5f)
            {
                number = (int)number + 1;
            }
            else
            {
                number = (int)number;
            }
            return (int)number;
        }

        private static int ReturnMappingLeft(float leftX, float leftY)
        {
            // Maps stick X from −1..1 to columns 0..4 and inverts Y, because the stick reports up
            // as positive, so pushing up selects row 0. For example (0.6, 0.9) gives column
            // Round(3.2) = 3 and row Round(0.2) = 0, which is index 3; values outside ±1 are
            // clamped to the board.
            leftX = Round((1 + leftX) * 2.0f);
            leftY = Round((1 - leftY) * 2.0f);

            if (leftX < 0)
            {
                leftX = 0;
            }
            else if (leftX > 4)
            {
                leftX = 4;
            }

            if (leftY < 0)
            {
                leftY = 0;
            }
            else if (leftY > 4)
            {
                leftY = 4;
            }

                return Round(leftX) + 10 * Round(leftY); 
        }

        private static int ReturnMappingRight(float rightX, float rightY)
        {
            // Same as the left mapping shifted five columns, giving columns 5 to 9; (−1, −1) gives
            // column 5 and row 4, which is index 45.
            rightX = Round((1 + rightX) * 2.0f + 5);
            rightY = Round((1 - rightY) * 2.0f);

            if (rightX < 5)
            {
                rightX = 5;
            }
            else if (rightX > 9)
            {
                rightX = 9;
            }

            if (rightY < 0)
            {
                rightY = 0;
            }
            else if (rightY > 4)
            {
                rightY = 4;
            }

            return Round(rightX) + Round(rightY) * 10;
        }

    }
}
