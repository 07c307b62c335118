/*
 * Keeps game-wide static state: the world's bounding box, which only grows as areas are added,
 * screen and scale values shared with drawing code, and a rolling buffer of input characters whose
 * last eight can switch infinite bullets on or off.
 */
using Microsoft.Xna.Framework;

namespace Tree.List.Environment
{
    static class LevelBorders
    {
        public static int worldMinX = -5000;
        public static int worldMinY = -20000;
        public static int worldMaxX = 5000;
        public static int worldMaxY = 1000;
        /// <summary>
        /// These stay zero until Reset or SetWorldChanges computes them from the bounds.
        /// </summary>
        public static int worldWidth;
        public static int worldHeight;

        static bool infiniteBullets = false;

        static string triggerSequence = "NULL";

        public static float screenRatio = 1.7777778f;

        public static Vector2 resolutionScale = new Vector2(1f, 1f);

        public static Vector2 playerLocation;

        public static Vector2 screenScale;

        public static int halfScreenHeight;

        public static int halfScreenWidth;

        public static float drawScale = 1f;

        public static bool cheated = false;

        public static void Reset()
        {
            worldMinX = -5000;
            worldMaxX = 5000;
            // Reset uses -5000 here, not the field's starting -20000, so after Reset the world is
            // 10000 wide and 6000 high.
            worldMinY = -5000;
            worldMaxY = 1000;
            worldHeight = worldMaxY - worldMinY;
            worldWidth = worldMaxX - worldMinX;
        }

        /// <summary>
        /// Only widens the bounds: a height above worldMinY or sides inside the current range leave
        /// them as they are, and worldMaxY is never changed; for example, after Reset a height of
        /// -7000 gives worldMinY -7000 and worldHeight 8000.
        /// </summary>
        public static void SetWorldChanges(float height, float left, float right)
        {
            if (height < worldMinY)
            {
                worldMinY = (int)height;
            }
            if (left < worldMinX)
            {
                worldMinX = (int)left;
            }
            if (right > worldMaxX)
            {
                worldMaxX = (int)right;
            }

            worldHeight = worldMaxY - worldMinY;
            worldWidth = worldMaxX - worldMinX;
        }


        /***CHEAT LINE***************************/
        public static bool InfiniteBullets
        {
            get
            {
                return infiniteBullets;
            }
        }

        public static void ClearTriggerSequence()
        {
            infiniteBullets = false;
            triggerSequence = "NULL";
            cheated = false;
        }

        public static void AddToTriggerSequence(char number)
        {
            // triggerSequence starts as "NULL", so those four letters lead the buffer until they are
            // trimmed away.
            triggerSequence = triggerSequence + number;

            // Caps the buffer at 32 characters by dropping the oldest one.
            if (triggerSequence.Length > 32)
            {
                triggerSequence = triggerSequence.Substring(1, 32);
            }

            if (triggerSequence.Length >= 8)
            {
                if (triggerSequence.Substring(triggerSequence.Length - 8, 8) == "12121112")
                {
                    infiniteBullets = true;
                    cheated = true;
                }
                else if (triggerSequence.Substring(triggerSequence.Length - 8, 8) == "21212221")
                {
                    // The second sequence turns infinite bullets off but leaves cheated true; only
                    // ClearTriggerSequence resets it.
                    infiniteBullets = false;
                }
            }
        }

        public static string ReadTriggerSequence(int length)
        {
            // Returns the newest length characters, or the literal NULL when the buffer is
            // shorter.
            if (triggerSequence.Length >= length)
            {
                return triggerSequence.Substring(triggerSequence.Length - length, length);
            }
            else
            {
                return "NULL";
            }
        }
        /***CHEAT LINE***************************/
    }
}
