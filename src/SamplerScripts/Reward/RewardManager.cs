/*
 * Reward request contract for a sample pack; the callback receives the pack and a bool.
 */
using System;
using SamplerScripts.Sample;

namespace SamplerScripts.Reward
{
    public interface RewardManager
    {
        void RequestReward(SamplePack samplePack, Action<SamplePack, bool> result);
    }
}
