/*
 * Asset listing SampleConfig entries and resolving a sample group to one of its sprites. Each of
 * the three lookups scans the list in order and returns the sprite of the first entry whose group
 * matches, so with duplicate groups the earlier entry wins. A group with no entry throws
 * ArgumentException rather than returning null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SamplerScripts.Sample
{
    [CreateAssetMenu(fileName = "SampleConfigs.asset", menuName = "BRAROTIASampler/Sample Configs")]
    public class SampleConfigs : ScriptableObject
    {
        public List<SampleConfig> SampleConfigsList;

        public Sprite GetSampleGroupDefaultSprite(SampleGroup sampleGroup)
        {
            // Example: for a list with entries for groups X, Y, Y, asking for Y returns the sprite
            // of the second entry; asking for a group absent from the list ends the loop, and the
            // exception names that group.
            for (int i = 0; i < SampleConfigsList.Count; i++)
            {
                SampleConfig sampleConfig = SampleConfigsList[i];
                if (sampleGroup == sampleConfig.SampleGroup)
                {
                    return sampleConfig.DefaultSprite;
                }
            }
            throw new ArgumentException("Group not found: " + sampleGroup);
        }

        public Sprite GetSampleGroupAlternativeDefaultSprite(SampleGroup sampleGroup)
        {
            for (int i = 0; i < SampleConfigsList.Count; i++)
            {
                SampleConfig sampleConfig = SampleConfigsList[i];
                if (sampleGroup == sampleConfig.SampleGroup)
                {
                    return sampleConfig.AlternativeDefaultSprite;
                }
            }
            throw new ArgumentException("Group not found: " + sampleGroup);
        }

        public Sprite GetSampleGroupActiveSprite(SampleGroup sampleGroup)
        {
            for (int i = 0; i < SampleConfigsList.Count; i++)
            {
                SampleConfig sampleConfig = SampleConfigsList[i];
                if (sampleGroup == sampleConfig.SampleGroup)
                {
                    return sampleConfig.ActiveSprite;
                }
            }
            throw new ArgumentException("Group not found: " + sampleGroup);
        }
    }
}
