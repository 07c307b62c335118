using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using Tree.List.Environment;

namespace Tree.Managers
{
    /// <summary>
    /// Eventual options menu for the game
    /// </summary>
    class OptionsMenu
    {
        /// <summary>
        /// Constant determining how many items are in the menu
        /// </summary>
        private const int itemsInMenu = 5;

        /// <summary>
        /// Whether or not the menu loops from the bottom to the top
        /// </summary>
        private bool wrapAround = true;

        /// <summary>
        /// The item currently selected in the menu
        /// </summary>
        private byte itemSelected;

        /// <summary>
        /// Total number of items in the menu
        /// </summary>
        private byte numberOfItems;

        /// <summary>
        /// Game's colored sprite drawer
        /// </summary>
        SpriteBatch spriteBatch;

        /// <summary>
        /// Array of menu item images
        /// </summary>
        Texture2D[] menuImages = new Texture2D[itemsInMenu];

        /// <summary>
        /// General scale for menu items
        /// </summary>
        Vector2 menuScale = new Vector2(0.4f, 0.4f);

        /// <summary>
        /// Color for non-hilighted text
        /// </summary>
        Color regularColor = new Color(50, 178, 50);

        /// <summary>
        /// Color for the selected text
        /// </summary>
        Color selectedColor = new Color(140, 255, 50);

        /// <summary>
        /// Starting position for the menu
        /// </summary>
        Vector2 menuLocation = new Vector2(400, 150);

        /// <summary>
        /// Space in between menu items
        /// </summary>
        int menuSpacing = 60;

        /// <summary>
        /// String containing the names of the menu items
        /// </summary>
        String[] menuOptionTitles = new String[itemsInMenu];

        /// <summary>
        /// Float controlling the size of the menu item currently selected
        /// </summary>
        float selectedBounce = 0.0F;
        
        /// <summary>
        /// Image for displaying currently set levels
        /// </summary>
        Texture2D levelBar;

        /// <summary>
        /// Current level of the adjustable options
        /// </summary>
        int[] menuItemLevel = new int[itemsInMenu];

        /// <summary>
        /// Amount to adjust specific levels based on which ones are changed
        /// </summary>
        int[] menuLevelAdjust = new int[itemsInMenu];

        /// <summary>
        /// Game's sound controller
        /// </summary>
        Sound sound;

        /// <summary>
        /// Controls initializing the options menu
        /// </summary>
        /// <param name="spriteBatch">
        /// Game's sprite drawing controller
        /// </param>
        /// <param name="content">
        /// Game's art asset controller
        /// </param>
        /// <param name="sound">
        /// Game's sound handling controller
        /// </param>
        public void Initialize(SpriteBatch spriteBatch, ContentManager content,
                               Sound sound)
        {
            this.spriteBatch = spriteBatch;
            this.sound = sound;
            menuImages[0] = content.Load<Texture2D>(
                "Content\\Picture\\gameSprites\\musicVol");
            // The order of these loads fixes each item's index, which ChangeLevel, GetMenuValue
            // and the title array all rely on.
            menuImages[1] = content.Load<Texture2D>(
                "Content\\Picture\\gameSprites\\soundEff");
            menuImages[2] = content.Load<Texture2D>(
                "Content\\Picture\\gameSprites\\comments");
            menuImages[3] = content.Load<Texture2D>(
                "Content\\Picture\\gameSprites\\credits");
            menuImages[4] = content.Load<Texture2D>(
                "Content\\Picture\\gameSprites\\back");
            levelBar = content.Load<Texture2D>(
                "Content\\Picture\\gameSprites\\percentBar");
            menuOptionTitles[0] = "MUSIC VOLUME";
            menuOptionTitles[1] = "SOUND EFFECTS";
            menuOptionTitles[2] = "COMMENTS";
            menuOptionTitles[3] = "CREDITS";
            menuOptionTitles[4] = "RETURN TO MAIN MENU";
            menuItemLevel[0] = 80;
            menuItemLevel[1] = 80;
            menuItemLevel[2] = 50;
            menuItemLevel[3] = 50;
            menuItemLevel[4] = 50;
            // Step sizes per press: volume moves by 5, comments by 50, so comments toggle between
            // 0, 50 and 100. Item 4 keeps a step of 0.
            menuLevelAdjust[0] = 5;
            menuLevelAdjust[1] = 5;
            menuLevelAdjust[2] = 50;
            menuLevelAdjust[3] = 50;
            // Taken from the image array so scrolling bounds always match the number of items
            // drawn.
            numberOfItems = (byte)menuImages.Length;
        }

        /// <summary>
        /// Accessor/setter for the menu's sound controller reference
        /// </summary>
        public Sound Sound
        {
            set
            {
                sound = value;
            }
        }

        /// <summary>
        /// Sets the scale for the items on the menu
        /// </summary>
        public Vector2 MenuScale
        {
            get
            {
                return menuScale;
            }
            set
            {
                menuScale = value;
            }
        }

        /// <summary>
        /// Sets the top left corner location for the menu
        /// </summary>
        public Vector2 MenuLocation
        {
            get
            {
                return menuLocation;
            }
            set
            {
                menuLocation = value;
            }
        }

        /// <summary>
        /// Scrolls up the menu one position
        /// </summary>
        public void ScrollUp()
        {
            // itemSelected is a byte, so decrementing from 0 wraps to 255; the greater-than test
            // below catches that underflow.
            itemSelected--;
            // Setting the bounce phase to pi makes the sine start at zero and grow, so a newly
            // selected item starts at normal size.
            selectedBounce = (float)Math.PI;
            if (itemSelected > numberOfItems)
            {
                if (wrapAround) itemSelected = (byte)(numberOfItems - 1);
                else itemSelected = 0;
            }
        }

        /// <summary>
        /// Scrolls down the menu one position
        /// </summary>
        public void ScrollDown()
        {
            itemSelected++;
            selectedBounce = (float)Math.PI;
            // Past the last item, wrap to the top or stick at the bottom depending on wrapAround.
            if (itemSelected > (numberOfItems - 1))
            {
                if (wrapAround) itemSelected = 0;
                else itemSelected = (byte)(numberOfItems - 1);
            }
        }

        /// <summary>
        /// Scrolls the selected option's value up a set amount
        /// </summary>
        public void ScrollRight()
        {
            // Items 3 and 4 have a step of 0, so their levels never change here.
            menuItemLevel[itemSelected] += menuLevelAdjust[itemSelected];
            if (menuItemLevel[itemSelected] > 100)
            {
                menuItemLevel[itemSelected] = 100;
            }
            // Pushes the new level to the game at once, so volume changes are heard while
            // scrolling.
            ChangeLevel();
        }

        /// <summary>
        /// Scrolls the selected option's value down a set amount
        /// </summary>
        public void ScrollLeft()
        {
            menuItemLevel[itemSelected] -= menuLevelAdjust[itemSelected];
            if (menuItemLevel[itemSelected] < 0)
            {
                menuItemLevel[itemSelected] = 0;
            }
            ChangeLevel();
        }

        /// <summary>
        /// Changes a specific level based on the currently set level
        /// and which item is selected
        /// </summary>
        private void ChangeLevel()
        {
            switch(itemSelected)
            {
                case 0:
                    sound.MusicVolume = menuItemLevel[itemSelected] / 100.0F;
                    break;
                case 1:
                    sound.SoundEffectVolume = 
                        menuItemLevel[itemSelected] / 100.0F;
                    break;
                case 2:
                    TextBubbleManager.Amount = menuItemLevel[itemSelected];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the currently selected menu option
        /// </summary>
        public int MenuResult
        {
            get
            {
                return itemSelected;
            }
        }

        /// <summary>
        /// Selects a menu option
        /// </summary>
        public void SelectItem()
        {
            switch(itemSelected)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the menu to a specified option
        /// </summary>
        /// <param name="defaultSelection">
        /// Which menu option to start on
        /// </param>
        public void SetMenuOption(int defaultSelection)
        {
            // A negative or large value cast to byte can land anywhere from 0 to 255; anything
            // past the last item falls back to the first.
            itemSelected = (byte)defaultSelection;
            if (itemSelected > (numberOfItems - 1))
            {
                itemSelected = 0;
            }
        }

        /// <summary>
        /// Returns the setting for the specified index
        /// </summary>
        /// <param name="index">
        /// The menu item to return the setting of
        /// </param>
        /// <returns></returns>
        public int GetMenuValue(int index)
        {
            // Only the first four items hold settings; other indexes read as 0.
            if (index >= 0 && index < 4)
            {
                return menuItemLevel[index];
            }
            return 0;
        }

        /// <summary>
        /// Sets a specified menu option to a specified selection
        /// </summary>
        /// <param name="index">
        /// The menu item to change the setting of
        /// </param>
        /// <param name="value">
        /// The value to change it to
        /// </param>
        public void SetMenuValue(int index, int value)
        {
            // Values outside 0 to 100 are ignored, not clamped. The level is stored without
            // calling ChangeLevel, so sound and comment amounts are not updated here.
            if (index >= 0 && index < 4 && value >= 0 && value <= 100)
            {
                menuItemLevel[index] = value;
            }
        }

        /// <summary>
        /// Draws the options menu
        /// </summary>
        public void DrawMenu()
        {
            Rectangle drawRect = new Rectangle();
            int row = 0;
            Vector2 menuScaleAdjust;
            Color drawColor;
            // Advances the bounce phase once per draw, so the pulse speed depends on frame rate.
            selectedBounce += 0.03f;
            for (int loop = 0; loop < menuImages.Length; loop++)
            {
                if (loop == itemSelected)
                {
                    drawColor = selectedColor;
                    // The selected item's scale swings 0.04 above and below its base scale, e.g.
                    // 0.36 to 0.44 at a base of 0.4.
                    menuScaleAdjust.X = (float)(Math.Sin(selectedBounce) *
                        0.040f + menuScale.X);
                    menuScaleAdjust.Y = (float)(Math.Sin(selectedBounce) *
                        0.040f + menuScale.Y);
                }
                else
                {
                    drawColor = regularColor;
                    menuScaleAdjust = menuScale;
                }
                // Positions are given at the base resolution and multiplied by resolutionScale to
                // fit the current screen.
                drawRect.X = (int)((menuLocation.X - 300) *
                    LevelBorders.resolutionScale.X);
                // Subtracting half the image height centres each item vertically on its row.
                drawRect.Y = (int)((menuLocation.Y + row * menuSpacing - 
                    menuImages[loop].Height * menuScaleAdjust.Y / 2.0F)
                    * LevelBorders.resolutionScale.Y);
                drawRect.Width = (int)((menuImages[loop].Width *
                    menuScaleAdjust.X) * LevelBorders.resolutionScale.X);
                drawRect.Height = (int)((menuImages[loop].Height *
                    menuScaleAdjust.Y) * LevelBorders.resolutionScale.Y);
                spriteBatch.Draw(menuImages[loop], drawRect, drawColor);
                // Only the three adjustable items (music, effects, comments) get a level bar.
                if (loop < 3)
                {
                    drawRect.X = (int)(625 * LevelBorders.resolutionScale.X);
                    drawRect.Y = (int)((menuLocation.Y + row * menuSpacing -
                            menuImages[loop].Height * menuScale.Y / 2.0F)
                            * LevelBorders.resolutionScale.Y);
                    drawRect.Width = (int)((levelBar.Width * menuScale.X) *
                        LevelBorders.resolutionScale.X);
                    drawRect.Height = (int)((levelBar.Height * menuScale.Y)
                        * LevelBorders.resolutionScale.Y);
                    // One bar segment per 10 percent, e.g. a level of 80 draws 8 segments, each
                    // moved half a bar width to the right.
                    for (int loop2 = 0; loop2 < menuItemLevel[loop] / 10; loop2++)
                    {
                        drawRect.X += (int)((levelBar.Width / 2) * 
                            LevelBorders.resolutionScale.X);
                        // Red grows with the square of the level: 0 at 0 percent, 128 at 100
                        // percent.
                        int Red = (int)(menuItemLevel[loop] * 
                            menuItemLevel[loop] * 0.0128F);
                        // Green falls in step from 128 at 0 percent to 0 at 100 percent, so the
                        // bar changes colour as the level rises.
                        spriteBatch.Draw(levelBar, drawRect, new Color(
                            (byte)(128- menuItemLevel[loop] * 1.28F), 
                            (byte)Red, (byte)0));
                    }
                }
                row++;
            }
        }
    }
}
