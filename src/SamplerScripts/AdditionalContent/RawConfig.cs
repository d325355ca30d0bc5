/*
 * Holds a config document parsed from JSON by Unity's JsonUtility, which fills the three private
 * serialized fields by their exact names. The getters return those values as stored, lists
 * included.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace SamplerScripts.AdditionalContent
{
    [Serializable]
    public class RawConfig
    {
        [UsedImplicitly] [SerializeField] private string configVersion;
        [UsedImplicitly] [SerializeField] private List<string> samplePackOrder;
        [UsedImplicitly] [SerializeField] private List<string> newSamplePacks;

        public RawConfig()
        {
        }

        public string GetConfigVersion()
        {
            return configVersion;
        }

        public List<string> GetSamplePackOrder()
        {
            return samplePackOrder;
        }

        public List<string> GetNewSamplePacks()
        {
            return newSamplePacks;
        }

        /// <summary>
        /// JSON keys must match the field names configVersion, samplePackOrder and newSamplePacks;
        /// JsonUtility ignores any other keys.
        /// </summary>
        public static RawConfig MapDataToRawConfig(string rawConfigStr)
        {
            return JsonUtility.FromJson<RawConfig>(rawConfigStr);
        }
    }
}
