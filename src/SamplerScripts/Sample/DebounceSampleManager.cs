/*
 * Wraps another SampleManager, forwarding every query and command to it and re-raising its events,
 * while damping two kinds of bursts within a frame. PlaySample drops a play whose group already
 * had a stop-others sample played this frame; the group list is emptied in LateUpdate. Sample
 * state changes are gathered per frame and reported once at the end of the frame, keeping only the
 * last state for each sample. The other events pass straight through. SetSampleManager must be
 * called with a non-null manager before any other member is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SamplerScripts.Sample
{
    public class DebounceSampleManager : MonoBehaviour, SampleManager
    {
        private SampleManager _sampleManager;

        /// <summary>
        /// Keys follow Sample.Equals and GetHashCode, so separate but equal Sample objects share
        /// one entry.
        /// </summary>
        private readonly Dictionary<Sample, SampleState> _frameLastSampleState;
        private readonly List<SampleGroup> _groupToIgnore;

        public DebounceSampleManager()
        {
            _frameLastSampleState = new Dictionary<Sample, SampleState>();
            _groupToIgnore = new List<SampleGroup>();
        }

        public event OnCurrentSamplePackIdChanged CurrentSamplePackIdChangedEvent;
        public event OnSamplePlayingStateChanged SamplePlayingStateChangedEvent;
        public event OnSampleStateChanged SampleStateChangedEvent;
        public event OnNewSamplePackStateChanged OnNewSamplePackStateChangedEvent;
        public event Action SampleLockStatesChangedEvent;

        public void SetSampleManager(SampleManager sampleManager)
        {
            // Setting the same manager again returns early, so handlers are never subscribed
            // twice.
            if (_sampleManager == sampleManager)
            {
                return;
            }

            // Remove existing listener
            if (_sampleManager != null)
            {
                _sampleManager.CurrentSamplePackIdChangedEvent -= OnCurrentSamplePackIdChanged;
                _sampleManager.SampleStateChangedEvent -= OnSampleStateChanged;
                _sampleManager.SampleLockStatesChangedEvent -= SampleLockStatesChanged;
                _sampleManager.SamplePlayingStateChangedEvent -= OnSamplePlayingStateChanged;
                _sampleManager.OnNewSamplePackStateChangedEvent -= OnNewSamplePackStateChanged;
            }

            // Add new listener
            _sampleManager = sampleManager;
            _sampleManager.CurrentSamplePackIdChangedEvent += OnCurrentSamplePackIdChanged;
            _sampleManager.SampleStateChangedEvent += OnSampleStateChanged;
            _sampleManager.SampleLockStatesChangedEvent += SampleLockStatesChanged;
            _sampleManager.SamplePlayingStateChangedEvent += OnSamplePlayingStateChanged;
            _sampleManager.OnNewSamplePackStateChangedEvent += OnNewSamplePackStateChanged;
        }

        /// <summary>
        /// LateUpdate runs after all Update calls, so the block on a group lasts until the end of
        /// the frame's update phase.
        /// </summary>
        private void LateUpdate()
        {
            _groupToIgnore.Clear();
        }

        public void PlaySample(Sample sample)
        {
            // Example: A and B are both in group G, and only A is flagged to stop others. If both
            // are played in one frame, A plays and adds G, then B is dropped; next frame B plays
            // again. Unflagged samples never add their group, so several of them can play in one
            // frame until a flagged one does.
            if (_groupToIgnore.Contains(sample.Group))
            {
                return;
            }

            if (sample.ShouldStopOtherSampleWithinSameGroup)
            {
                _groupToIgnore.Add(sample.Group);
            }

            _sampleManager.PlaySample(sample);
        }

        public void StopAllSamples()
        {
            _sampleManager.StopAllSamples();
        }

        public string GetCurrentSamplePackId()
        {
            return _sampleManager.GetCurrentSamplePackId();
        }

        public bool SetCurrentSamplePackId(string samplePackId)
        {
            return _sampleManager.SetCurrentSamplePackId(samplePackId);
        }

        public SamplePack GetSamplePack(string samplePackId)
        {
            return _sampleManager.GetSamplePack(samplePackId);
        }

        public List<SamplePack> GetAllSamplePacks()
        {
            return _sampleManager.GetAllSamplePacks();
        }

        public Sprite GetDefaultSprite(Sample sample)
        {
            return _sampleManager.GetDefaultSprite(sample);
        }

        public Sprite GetAlternativeDefaultSprite(Sample sample)
        {
            return _sampleManager.GetAlternativeDefaultSprite(sample);
        }

        public Sprite GetActiveSprite(Sample sample)
        {
            return _sampleManager.GetActiveSprite(sample);
        }

        public SampleState GetSampleState(Sample sample)
        {
            return _sampleManager.GetSampleState(sample);
        }

        public void SetSampleState(Sample sample, SampleState sampleState)
        {
            _sampleManager.SetSampleState(sample, sampleState);
        }

        public void UnlockTemporarily(SamplePack samplePack)
        {
            _sampleManager.UnlockTemporarily(samplePack);
        }

        public bool IsSamplePackUnlocked(SamplePack samplePack)
        {
            return _sampleManager.IsSamplePackUnlocked(samplePack);
        }

        public bool IsSamplePackNew(SamplePack samplePack)
        {
            return _sampleManager.IsSamplePackNew(samplePack);
        }

        public void DisableUnusedPads(List<Sample> activeSamples)
        {
            _sampleManager.DisableUnusedPads(activeSamples);
        }

        public void EnableAllPads()
        {
            _sampleManager.EnableAllPads();
        }

        private void OnCurrentSamplePackIdChanged(String samplePackId)
        {
            if (CurrentSamplePackIdChangedEvent != null)
            {
                CurrentSamplePackIdChangedEvent(samplePackId);
            }
        }

        private void OnSamplePlayingStateChanged(Sample sample, bool play)
        {
            if (SamplePlayingStateChangedEvent != null)
            {
                SamplePlayingStateChangedEvent(sample, play);
            }
        }

        private void OnNewSamplePackStateChanged(String samplePackId)
        {
            if (OnNewSamplePackStateChangedEvent != null)
            {
                OnNewSamplePackStateChangedEvent(samplePackId);
            }
        }

        private void OnSampleStateChanged(Sample sample, SampleState sampleState)
        {
            // Only the first change of a sample in a frame starts a coroutine; later ones just
            // overwrite the stored state. Example: A to Playing, A to Stopped, then B to Playing
            // gives two coroutines and the map {A: Stopped, B: Playing}.
            bool alreadyContained = _frameLastSampleState.ContainsKey(sample);
            _frameLastSampleState[sample] = sampleState;
            if (!alreadyContained)
            {
                StartCoroutine(OnSampleStateChangedCoroutine());
            }
        }

        private IEnumerator OnSampleStateChangedCoroutine()
        {
            // At end of frame the first coroutine emits every entry and clears the map; the second
            // finds it empty and emits nothing. Emission follows dictionary enumeration order,
            // which does not promise the order of the changes. The map is cleared even when nobody
            // is subscribed, so pending states are then dropped.
            yield return new WaitForEndOfFrame();
            if (SampleStateChangedEvent != null)
            {
                foreach (KeyValuePair<Sample, SampleState> keyValuePair in _frameLastSampleState)
                {
                    SampleStateChangedEvent(keyValuePair.Key, keyValuePair.Value);
                }
            }
            _frameLastSampleState.Clear();
        }

        private void SampleLockStatesChanged()
        {
            if (SampleLockStatesChangedEvent != null)
            {
                SampleLockStatesChangedEvent();
            }
        }
    }
}
