/*
 * Serializable save data: the high score table plus volume, mouse sensitivity and comments
 * settings.
 */
using System;

namespace Tree.Managers
{
    [Serializable]
    public struct SaveGame
    {
        public HighScoreEntry[] highScores;
        public int musicVolume;
        public int soundVolume;

        public int mouseSensitivity;
        public int comments;
    }
}
