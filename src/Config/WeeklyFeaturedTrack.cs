using UnityEngine.Serialization;

namespace Config
{
    /// <summary>
    /// Field names must match the JSON keys because JsonUtility maps them by name;
    /// FormerlySerializedAs only affects Unity asset data, not JSON parsing.
    /// </summary>
    public class WeeklyFeaturedTrack
    {
        public string id;
        public string key;
        [FormerlySerializedAs("display_name")] public string displayName;
        public int duration;
        public bool muted;
        public bool preview;
        [FormerlySerializedAs("preferred_skin")] public string preferredSkin;

        /// <summary>
        /// JsonUtility does not call this constructor when it deserialises; it fills the fields
        /// directly.
        /// </summary>
        public WeeklyFeaturedTrack(string id, string key, string displayName, int duration, bool muted, bool preview, string preferredSkin)
        {
            this.id = id;
            this.key = key;
            this.displayName = displayName;
            this.duration = duration;
            this.muted = muted;
            this.preview = preview;
            this.preferredSkin = preferredSkin;
        }
    }
}
