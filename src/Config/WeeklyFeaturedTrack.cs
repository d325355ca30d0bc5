namespace Config
{
    /// <summary>
    /// Field names must match the JSON keys because JsonUtility maps them by name.
    /// </summary>
    public class WeeklyFeaturedTrack
    {
        public string id;
        public string key;
        public string display_name;
        public int duration;
        public bool muted;
        public bool preview;
        public string preferred_skin;

        /// <summary>
        /// JsonUtility does not call this constructor when it deserialises; it fills the fields
        /// directly.
        /// </summary>
        public WeeklyFeaturedTrack(string id, string key, string displayName, int duration, bool muted, bool preview, string preferredSkin)
        {
            this.id = id;
            this.key = key;
            this.display_name = displayName;
            this.duration = duration;
            this.muted = muted;
            this.preview = preview;
            this.preferred_skin = preferredSkin;
        }
    }
}
