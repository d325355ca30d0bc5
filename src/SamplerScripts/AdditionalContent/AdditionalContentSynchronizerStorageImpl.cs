/*
 * Persists three sync values, each as the whole content of its own file under Unity's persistent
 * data path: the current config version, the time of the last successful sync, and the app version
 * of that sync. Every write recreates its file and replaces the previous value, and every read
 * takes the entire file text. A missing file reads as an empty string for the two version values
 * and as the Unix epoch in UTC for the time. Callers therefore get a usable default before
 * anything has been stored.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SamplerScripts.AdditionalContent
{
    public class AdditionalContentSynchronizerStorageImpl : AdditionalContentSynchronizerStorage
    {
        /// <summary>
        /// The paths are built once, when the class is first used, from Unity's persistent data
        /// path.
        /// </summary>
        private static readonly string CurrentconfigVersionDataPath =
            Application.persistentDataPath + "/current_config_version";

        private static readonly string LastSucessfulSyncTimeDataPath =
            Application.persistentDataPath + "/last_successful_sync_time";

        private static readonly string LastSucessfulSyncAppVersionDataPath =
            Application.persistentDataPath + "/last_successful_app_version";

        public AdditionalContentSynchronizerStorageImpl()
        {
        }

        public void WriteCurrentConfigVersion(string version)
        {
            WriteConfigVersion(version);
        }

        public string ReadCurrentConfigVersion()
        {
            return GetConfigVersion();
        }

        public void WriteLastSuccessfulSyncUtcTime(DateTime lastSuccessfulSyncTime)
        {
            using (var fileStream = File.Create(LastSucessfulSyncTimeDataPath))
            using (var writer = new StreamWriter(fileStream))
            {
                // ToBinary stores the DateTime Kind along with the ticks, and the invariant
                // culture keeps the integer text free of locale separators, so the read method can
                // round-trip it with FromBinary.
                writer.Write(lastSuccessfulSyncTime.ToBinary().ToString(CultureInfo.InvariantCulture));
            }
        }

        public DateTime ReadLastSuccessfulSyncUtcTime()
        {
            // The epoch fallback is returned both when nothing has been written and when the
            // stored text is not a valid integer, for example an empty or hand-edited file.
            var baseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            if (!File.Exists(LastSucessfulSyncTimeDataPath))
            {
                return baseDateTime;
            }

            using (var fileStream = File.OpenRead(LastSucessfulSyncTimeDataPath))
            using (var reader = new StreamReader(fileStream))
            {
                long binaryTime;
                if (!long.TryParse(reader.ReadToEnd(), NumberStyles.Integer, CultureInfo.InvariantCulture,
                    out binaryTime))
                {
                    return baseDateTime;
                }

                return DateTime.FromBinary(binaryTime);
            }
        }

        public void WriteLastSuccessfulSyncAppVersion(string appVersion)
        {
            using (var fileStream = File.Create(LastSucessfulSyncAppVersionDataPath))
            using (var writer = new StreamWriter(fileStream))
            {
                writer.Write(appVersion);
            }
        }

        public string ReadLastSuccessfulSyncAppVersion()
        {
            // An empty string stands for "no successful sync recorded yet", the same convention
            // the config version read uses.
            if (!File.Exists(LastSucessfulSyncAppVersionDataPath))
            {
                return string.Empty;
            }

            using (var fileStream = File.OpenRead(LastSucessfulSyncAppVersionDataPath))
            using (var reader = new StreamReader(fileStream))
            {
                return reader.ReadToEnd();
            }
        }

        private static string GetConfigVersion()
        {
            if (!File.Exists(CurrentconfigVersionDataPath))
            {
                return string.Empty;
            }

            using (var fileStream = File.OpenRead(CurrentconfigVersionDataPath))
            using (var reader = new StreamReader(fileStream))
            {
                return reader.ReadToEnd();
            }
        }

        private static void WriteConfigVersion(string version)
        {
            using (var fileStream = File.Create(CurrentconfigVersionDataPath))
            using (var writer = new StreamWriter(fileStream))
            {
                writer.Write(version);
            }
        }
    }
}
