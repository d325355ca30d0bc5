/*
 * Scene component holding the serialized SampleConfigs asset for lookup through GetSampleConfigs;
 * Awake runs Precondition.CheckNotNull on that field.
 */
using SamplerScripts.Common;
using UnityEngine;

namespace SamplerScripts.Sample
{
    public class SampleConfigsRepository : MonoBehaviour
    {
        [SerializeField]
        private SampleConfigs _sampleConfigs;

        private void Awake()
        {
            Precondition.CheckNotNull(_sampleConfigs);
        }

        public SampleConfigs GetSampleConfigs()
        {
            return _sampleConfigs;
        }
    }
}
