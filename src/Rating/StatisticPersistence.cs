/*
 * Stores the launch, game and sample-pack counters, plus the version string of the last launch, as
 * JSON in the persistent data folder. A missing file, JSON rejected with an ArgumentException, or
 * a null parse result all give a new instance with zero counters and a null version; other
 * exceptions from reading escape. SaveToFile replaces the file with the current field values.
 */
using System;
using System.IO;
using UnityEngine;

namespace Rating
{
    [Serializable]
    public class StatisticPersistence
    {
        public int AppLaunches;
        public int TotalNumberOfGames;
        public int NbSamplePackLoaded;
        public string LastLaunchAppVersion;

        private const string PersistentFileName = "/baseStatistics.dat";
        public static StatisticPersistence LoadFromFile()
        {
            if (File.Exists(Application.persistentDataPath + PersistentFileName))
            {
                try
                {
                    StatisticPersistence stats = JsonUtility.FromJson<StatisticPersistence>(File.ReadAllText(Application.persistentDataPath + PersistentFileName));
                    if (stats != null)
                    {
                        return stats;
                    }
                }
                catch (ArgumentException)
                {
                }
            }

            return new StatisticPersistence();
        }

        public void SaveToFile()
        {
            File.WriteAllText(Application.persistentDataPath + PersistentFileName, JsonUtility.ToJson(this));
        }
    }
}
