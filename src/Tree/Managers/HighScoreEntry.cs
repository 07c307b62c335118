/*
 * Serializable record pairing a high score with a player name.
 */
using System;

namespace Tree.Managers
{
    [Serializable]
    public struct HighScoreEntry
    {
        public double score;
        public string name;
    }
}
