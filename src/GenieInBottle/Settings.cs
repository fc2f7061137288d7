/*
 * The player's saved progress, kept in PlayerPrefs so that it survives a restart: the stars
 * collected in each level, their total, and each level's lock.
 */
using UnityEngine;

namespace GenieInBottle
{
    public static class Settings
    {
        private const string TotalStarsKey = "TotalStars";
        private const string StarsKeyPrefix = "Stars.";
        private const string LockKeyPrefix = "Locked.";

        public static int TotalStars
        {
            get { return PlayerPrefs.GetInt(TotalStarsKey, 0); }
        }

        public static int GetStarsCollectedInLevel(string levelId)
        {
            return PlayerPrefs.GetInt(StarsKeyPrefix + levelId, 0);
        }

        /// <summary>
        /// Stores the level's stars and moves the total by the difference.
        /// </summary>
        public static void SetStarsCollectedInLevel(string levelId, int stars)
        {
            int total = TotalStars - GetStarsCollectedInLevel(levelId) + stars;
            PlayerPrefs.SetInt(StarsKeyPrefix + levelId, stars);
            PlayerPrefs.SetInt(TotalStarsKey, total);
            PlayerPrefs.Save();
        }

        public static bool IsLevelLocked(string levelId, bool defaultLocked)
        {
            return PlayerPrefs.GetInt(LockKeyPrefix + levelId, defaultLocked ? 1 : 0) != 0;
        }

        public static void SetLevelLock(string levelId, bool locked)
        {
            PlayerPrefs.SetInt(LockKeyPrefix + levelId, locked ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
