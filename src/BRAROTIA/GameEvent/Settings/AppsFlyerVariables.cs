/*
 * Per-build AppsFlyer keys and app id, editable in the inspector as part of the event settings
 * asset.
 */
using System;

namespace BRAROTIA.GameEvent.Settings
{
    [Serializable]
    public class AppsFlyerVariables
    {
        public string AppsFlyerDevKeyForAndroid;
        public string AppsFlyerDevKeyForIos;
        public string AppleAppId;
    }
}
