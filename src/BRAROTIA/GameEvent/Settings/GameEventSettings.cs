/*
 * Settings asset, created from the asset menu, that holds AppsFlyer configurations per build and
 * the endpoint URLs read by the event sender.
 */
using JetBrains.Annotations;
using BRAROTIA.Core.Settings;
using BRAROTIA.Core.Utils;
using UnityEngine;

namespace BRAROTIA.GameEvent.Settings
{
    [CreateAssetMenu(menuName = "BRAROTIA/GameEvent/GameEventSettings",
        fileName = "GameEventSettings.asset")]
    public class GameEventSettings : ExpandableScriptableObject
    {
        public CoreSettings InternalCoreSettings;
        
        public AppsFlyerVariables AppsFlyerConfigForPrototypeVersion;
        public AppsFlyerVariables AppsFlyerConfigForBrarotiaVersion;
        
        [UsedImplicitly]
        public string EndPointUrlForDevelopment;
        
        [UsedImplicitly]
        public string EndPointUrlForProduction;

        /// <summary>
        /// Prototype builds get the prototype config; every other build target gets the other one.
        /// </summary>
        public AppsFlyerVariables AppsFlyerConfig => InternalCoreSettings.CurrentBuildTarget == BuildTarget.Prototype ?
            AppsFlyerConfigForPrototypeVersion : AppsFlyerConfigForBrarotiaVersion;

        public string EndPoint => EndPointUrlForProduction;
    }
}
