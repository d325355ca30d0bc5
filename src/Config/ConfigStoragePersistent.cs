/*
 * Persists the config container as two text lines, the subscription flag and then the fourth-slide
 * flag, in a file under the app's persistent data path. The constructor loads the file once into a
 * cached instance that GetConfig returns. SaveConfig replaces that cache and rewrites the file.
 */
using System.IO;
using UnityEngine;

namespace Config
{
    public class ConfigStoragePersistent : ConfigStorageContainer.ConfigStorage
    {
        private static readonly string ConfigStorageDataPath = Application.persistentDataPath + "/config-storage";

        private ConfigStorageContainer _config;

        public ConfigStoragePersistent()
        {
            if (!File.Exists(ConfigStorageDataPath))
            {
                _config = new ConfigStorageContainer(false, false);
                return;
            }

            using (FileStream stream = File.OpenRead(ConfigStorageDataPath))
            using (StreamReader reader = new StreamReader(stream))
            {
                bool hasWonSubscription;
                bool fourthSlideDisabled;
                // Both lines must parse as booleans, case-insensitively. A missing second line or
                // any other text makes both values fall back to false.
                if (bool.TryParse(reader.ReadLine(), out hasWonSubscription) &&
                    bool.TryParse(reader.ReadLine(), out fourthSlideDisabled))
                {
                    _config = new ConfigStorageContainer(hasWonSubscription, fourthSlideDisabled);
                }
                else
                {
                    _config = new ConfigStorageContainer(false, false);
                }
            }
        }

        public void SaveConfig(ConfigStorageContainer config)
        {
            _config = config;

            // File.Create truncates any earlier content. With a null config the file is left empty
            // and GetConfig then returns null; the next load finds no parsable lines and defaults
            // to false, false.
            using (FileStream stream = File.Create(ConfigStorageDataPath))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                if (config != null)
                {
                    // A bool is written as "True" or "False", which the constructor's TryParse
                    // reads back.
                    writer.WriteLine(config.HasWonSubscriptionValue);
                    writer.WriteLine(config.FourthSlideDisabledValue);
                }
            }
        }

        public ConfigStorageContainer GetConfig()
        {
            return _config;
        }
    }
}
