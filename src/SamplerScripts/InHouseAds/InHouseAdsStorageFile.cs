/*
 * Persists the in-house ad count as a single four-byte integer in a file under the app's
 * persistent data folder.
 */
using System.IO;
using UnityEngine;

namespace SamplerScripts.InHouseAds {
    public class InHouseAdsStorageFile : InHouseAdsStorage {
        private static readonly string InHouseNumberOfAdsShownDataPath = Application.persistentDataPath + "/in-house-number-of-ads-shown";

        public int ReadNumberOfAdsShown() {
            return ReadNumberOfAdsShown(InHouseNumberOfAdsShownDataPath);
        }

        public void WriteNumberOfAdsShown(int numberOfAdsShown) {
            WriteNumberOfAdsShown(InHouseNumberOfAdsShownDataPath, numberOfAdsShown);
        }

        /// <summary>
        /// A missing file, or one whose length is not exactly four bytes, reads as 0, so a
        /// truncated or foreign file resets the count instead of failing.
        /// </summary>
        private static int ReadNumberOfAdsShown(string dataPath) {
            if (!File.Exists(dataPath)) {
                return 0;
            }

            using (var file = File.OpenRead(dataPath))
            using (var reader = new BinaryReader(file)) {
                if (file.Length != sizeof(int)) {
                    return 0;
                }
                return reader.ReadInt32();
            }
        }

        private static void WriteNumberOfAdsShown(string dataPath, int numberOfAdsShown) {
            // File.Create truncates any existing file, so each write replaces the previous count.
            using (var file = File.Create(dataPath))
            using (var writer = new BinaryWriter(file)) {
                writer.Write(numberOfAdsShown);
            }
        }
    }
}
