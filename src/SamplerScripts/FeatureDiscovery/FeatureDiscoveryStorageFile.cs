/*
 * Stores discovered features in a text file under the app's persistent data path, one enum name
 * per line. The file is read back in full on load and rewritten in full on each save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SamplerScripts.FeatureDiscovery
{
    public class FeatureDiscoveryStorageFile : FeatureDiscoveryStorage
    {
        private static readonly string FeatureDiscoveredDataPath = Application.persistentDataPath + "/features-discovered";

        public List<Feature> ReadFeaturesDiscovered()
        {
            return ReadFeaturesDiscovered(FeatureDiscoveredDataPath);
        }

        public void WriteFeaturesDiscovered(List<Feature> featuresDiscovered)
        {
            WriteFeaturesDiscovered(FeatureDiscoveredDataPath, featuresDiscovered);
        }

        private static List<Feature> ReadFeaturesDiscovered(string dataPath)
        {
            // A missing file means nothing has been discovered yet, so the result is an empty
            // list.
            if (!File.Exists(dataPath))
            {
                return new List<Feature>();
            }

            using (FileStream stream = File.OpenRead(dataPath))
            using (StreamReader reader = new StreamReader(stream))
            {
                List<Feature> features = new List<Feature>();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    Feature feature;
                    // Lines that are not a Feature name are skipped, and parsing is
                    // case-sensitive. Enum.TryParse also accepts numeric text, so IsDefined is
                    // needed to drop numbers that match no member.
                    if (Enum.TryParse(line, out feature) && Enum.IsDefined(typeof(Feature), feature))
                    {
                        features.Add(feature);
                    }
                }

                return features;
            }
        }

        private static void WriteFeaturesDiscovered(string dataPath, List<Feature> features)
        {
            // File.Create empties any existing file first, so a null list leaves an empty file
            // that later reads as no features discovered.
            using (FileStream stream = File.Create(dataPath))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                if (features == null)
                {
                    return;
                }

                foreach (Feature feature in features)
                {
                    writer.WriteLine(feature.ToString());
                }
            }
        }
    }
}
