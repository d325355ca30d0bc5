/*
 * Keeps the per-version rating prompt counters as JSON in the app's persistent data folder.
 * Loading falls back to a zeroed instance in three cases: the file is missing, its JSON is
 * rejected with an ArgumentException, or parsing yields null. Any other exception from reading
 * propagates. The public fields are what JsonUtility serializes, and saving rewrites the whole
 * file.
 */
using System;
using System.IO;
using UnityEngine;

namespace Rating
{
    [Serializable]
    public class RatingStatisticPersistence
    {
        public int NumRatingRequestForThisVersion;
        public int NumRatingAcceptedForThisVersion;

        private const string PersistentFileName = "/ratingStatistics.dat";

        public static RatingStatisticPersistence loadFromFile()
        {
            if (File.Exists(Application.persistentDataPath + PersistentFileName))
            {
                try
                {
                    RatingStatisticPersistence stats = JsonUtility.FromJson<RatingStatisticPersistence>(File.ReadAllText(Application.persistentDataPath + PersistentFileName));
                    if (stats != null)
                    {
                        return stats;
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            return new RatingStatisticPersistence();
        }

        public void saveToFile()
        {
            File.WriteAllText(Application.persistentDataPath + PersistentFileName, JsonUtility.ToJson(this));
        }
    }
}
