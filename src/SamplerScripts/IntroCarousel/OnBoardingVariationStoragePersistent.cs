/*
 * Keeps the chosen variation in memory and mirrors it to a JSON file in the app's persistent data
 * folder. The constructor loads any earlier file once; GetVariation only returns the cached copy,
 * and SaveVariation replaces the cache and rewrites the file.
 */
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace SamplerScripts.IntroCarousel
{
    public class OnBoardingVariationStoragePersistent : OnBoardingVariationStorage
    {
        private VariationStorageContainer _variationStorageContainer;
        private static readonly string VariationStorageDataPath = Application.persistentDataPath + "/variation-storage";

        public OnBoardingVariationStoragePersistent()
        {
            if (!File.Exists(VariationStorageDataPath))
            {
                _variationStorageContainer = null;
                return;
            }

            // Only JSON errors fall back to null; file read errors pass to the caller.
            try
            {
                string json = File.ReadAllText(VariationStorageDataPath);
                _variationStorageContainer = JsonConvert.DeserializeObject<VariationStorageContainer>(json);
            }
            catch (JsonException)
            {
                _variationStorageContainer = null;
            }
        }

        public void SaveVariation(VariationStorageContainer variation)
        {
            _variationStorageContainer = variation;
            // Saving null writes the JSON literal null, which loads back as null.
            File.WriteAllText(VariationStorageDataPath, JsonConvert.SerializeObject(variation));
        }

        public VariationStorageContainer GetVariation()
        {
            return _variationStorageContainer;
        }
    }
}
