/*
 * Contract for the sample pad engine: playing and stopping samples, choosing the current sample
 * pack, looking up packs and per-sample sprites and states, and managing pack lock and newness.
 * Five events let listeners follow current pack changes, sample playing and state changes,
 * new-pack status and lock state changes, so views can react without polling the manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SamplerScripts.Sample
{
    /// <summary>
    /// Delegates for the manager's events; the sample-pack ones pass only a pack id string, not the
    /// pack itself.
    /// </summary>
    public delegate void OnCurrentSamplePackIdChanged(string newSamplePackId);

    public delegate void OnSampleStateChanged(Sample sample, SampleState sampleState);

    public delegate void OnSamplePlayingStateChanged(Sample sample, bool playing);

    public delegate void OnNewSamplePackStateChanged(string samplePackId);

    public interface SampleManager
    {
        event OnCurrentSamplePackIdChanged CurrentSamplePackIdChangedEvent;

        event OnSamplePlayingStateChanged SamplePlayingStateChangedEvent;

        event OnSampleStateChanged SampleStateChangedEvent;

        event OnNewSamplePackStateChanged OnNewSamplePackStateChangedEvent;

        event Action SampleLockStatesChangedEvent;

        void PlaySample(Sample sample);

        void StopAllSamples();

        string GetCurrentSamplePackId();

        bool SetCurrentSamplePackId(string samplePackId);

        SamplePack GetSamplePack(string samplePackId);

        List<SamplePack> GetAllSamplePacks();

        Sprite GetDefaultSprite(Sample sample);
        
        Sprite GetAlternativeDefaultSprite(Sample sample);

        Sprite GetActiveSprite(Sample sample);

        SampleState GetSampleState(Sample sample);

        void SetSampleState(Sample sample, SampleState sampleState);

        void UnlockTemporarily(SamplePack samplePack);

        bool IsSamplePackUnlocked(SamplePack samplePack);

        bool IsSamplePackNew(SamplePack samplePack);

        /// <summary>
        /// Takes the samples in use; EnableAllPads below takes no arguments and re-enables every
        /// pad.
        /// </summary>
        void DisableUnusedPads(List<Sample> activeSamples);
        
        void EnableAllPads();
    }
}
