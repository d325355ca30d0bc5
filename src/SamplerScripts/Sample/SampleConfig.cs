/*
 * Asset that binds one SampleGroup to its three sprites: default, alternative default and active;
 * SampleConfigs looks these up.
 */
using UnityEngine;

namespace SamplerScripts.Sample
{
    [CreateAssetMenu(fileName = "SampleConfig.asset", menuName = "BRAROTIASampler/Sample Config")]
    public class SampleConfig : ScriptableObject
    {
        public SampleGroup SampleGroup;
        public Sprite DefaultSprite;
        public Sprite AlternativeDefaultSprite;
        public Sprite ActiveSprite;
    }
}
