/*
 * Holds two boolean settings, a subscription flag and a fourth-slide flag, both fixed at
 * construction, and renders them as a JSON array of key/value pairs. The nested ConfigStorage
 * interface is the save and load contract that storage classes implement for this container.
 */
using JetBrains.Annotations;

namespace Config
{
    [System.Serializable]
    public class ConfigStorageContainer
    {
        private readonly bool Value;
        private readonly string ConfigKey = "free_user";

        public readonly bool FourthSlideDisabledValue;
        private readonly string FourthSlideDisabledKey = "fourth_slide_disabled";

        public ConfigStorageContainer(bool hasWonSubscriptionValue = false, bool fourthSlideDisabled = false)
        {
            Value = hasWonSubscriptionValue;
            FourthSlideDisabledValue = fourthSlideDisabled;
        }

        private string HasWonSubscriptionKey => ConfigKey;

        public bool HasWonSubscriptionValue => Value;

        [CanBeNull]
        public string GetConfigAsJsonString()
        {
            // Builds the JSON by hand, with each value as a quoted lowercase string. For (true,
            // false) it yields [{"key":"free_user", "value":"true"},
            // {"key":"fourth_slide_disabled", "value":"false"}].
            return "[{\"key\":\"" + HasWonSubscriptionKey + "\", \"value\":\"" + HasWonSubscriptionValue.ToString().ToLower() +
                   "\"}, {\"key\":\"" + FourthSlideDisabledKey + "\", \"value\":\"" +
                   FourthSlideDisabledValue.ToString().ToLower() +
                   "\"}]";
        }

        public interface ConfigStorage
        {
            void SaveConfig(ConfigStorageContainer config);

            ConfigStorageContainer GetConfig();
        }
    }
}
