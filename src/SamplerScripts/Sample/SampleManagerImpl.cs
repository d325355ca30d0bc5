/*
 * Tracks which sample pack is current, which of its samples are playing and each loaded sample's
 * activation state, and decides whether paid packs are unlocked. Switching packs through
 * SetCurrentSamplePackId stops playback, reloads the sample list and states, marks the pack as
 * played in storage and hands the samples to the audio manager. Playing state follows the audio
 * manager's started and stopped events rather than PlaySample itself. In-app lock events can force
 * a fallback to the first pack in the list. Listeners learn of changes through the public events,
 * each raised only when it has subscribers.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using SamplerScripts.Audio;
using SamplerScripts.Common;
using SamplerScripts.Store;
using UnityEngine;

namespace SamplerScripts.Sample
{
  public class SampleManagerImpl : SampleManager
  {
    [CanBeNull] public event OnCurrentSamplePackIdChanged CurrentSamplePackIdChangedEvent;
    [CanBeNull] public event OnSamplePlayingStateChanged SamplePlayingStateChangedEvent;
    [CanBeNull] public event OnSampleStateChanged SampleStateChangedEvent;
    [CanBeNull] public event OnNewSamplePackStateChanged OnNewSamplePackStateChangedEvent;
    [CanBeNull] public event Action SampleLockStatesChangedEvent;

    private readonly InAppManager _inappManager;
    private readonly AudioManager _audioManager;
    private readonly List<SamplePack> _samplePacks;
    /// <summary>
    /// Ids the caller flags as new; a pack counts as new only while its id is here and absent from
    /// _samplePacksIdsPlayed.
    /// </summary>
    private readonly List<string> _newSamplePacksIds;
    private readonly List<Sample> _loadedSamples;
    /// <summary>
    /// Samples the audio manager reported as started and not yet stopped; used so playing-state
    /// events are raised once per transition.
    /// </summary>
    private readonly List<Sample> _playingSamples;
    /// <summary>
    /// Per-sample state for the current pack only; it is rebuilt with every sample Activated on
    /// each pack switch, so lookups for samples of other packs fail.
    /// </summary>
    private readonly Dictionary<Sample, SampleState> _loadedSamplesStates;
    [NotNull] private readonly SampleConfigs _sampleConfigs;
    private readonly SamplePack _defaultSamplePack;
    private readonly LastUsedSamplePackStorage _lastUsedSamplePackStorage;
    private readonly SamplePacksIdsPlayedStorage _samplePacksPlayedStorage;
    /// <summary>
    /// Pack ids unlocked without a subscription; an id is dropped when its pack stops being
    /// current.
    /// </summary>
    private readonly List<string> _temporarilyUnlockedSamplePacks;
    private readonly HashSet<string> _samplePacksIdsPlayed;

    /// <summary>
    /// Starts as the invalid sentinel, so methods that look up the current pack throw until
    /// SetCurrentSamplePackId has succeeded once.
    /// </summary>
    private string _currentSamplePackId = SamplePack.InvalidId;

    public SampleManagerImpl(InAppManager inappManager, AudioManager audioManager, List<SamplePack> samplePacks, List<string> newSamplePackIds, SampleConfigs sampleConfigs, LastUsedSamplePackStorage lastUsedSamplePackStorage, SamplePacksIdsPlayedStorage samplePacksPlayedStorage)
    {
      Precondition.CheckNotNull(inappManager);
      Precondition.CheckNotNull(audioManager);
      Precondition.CheckNotNull(samplePacks);
      Precondition.CheckNotNull(newSamplePackIds);
      Precondition.CheckNotNull(sampleConfigs);
      Precondition.CheckNotNull(samplePacksPlayedStorage);

      _inappManager = inappManager;
      _audioManager = audioManager;
      _samplePacks = samplePacks;
      _newSamplePacksIds = newSamplePackIds;
      // The first pack is the fallback when a subscription lock hits the current pack; an empty
      // pack list throws here.
      _defaultSamplePack = _samplePacks[0];
      _samplePacksPlayedStorage = samplePacksPlayedStorage;
      _sampleConfigs = sampleConfigs;
      
      _temporarilyUnlockedSamplePacks = new List<string>();
      _playingSamples = new List<Sample>();
      _loadedSamples = new List<Sample>();
      _loadedSamplesStates = new Dictionary<Sample, SampleState>();
      _lastUsedSamplePackStorage = lastUsedSamplePackStorage;

      // Loaded once; later additions are kept in memory and written back whole.
      _samplePacksIdsPlayed = _samplePacksPlayedStorage.ReadSamplePacksIdsPlayed();

      _audioManager.SampleStoppedEvent += AudioManagerOnSampleStoppedEvent;
      _audioManager.SampleStartedEvent += AudioManagerOnSampleStartedEvent;

      _inappManager.OnInAppsLockedDelegate += InAppManagerOnSubscribtionLocked;
      _inappManager.OnInAppsUnlockedDelegate += InAppManagerOnSubscribtionUnlocked;
    }

    public void PlaySample(Sample sample)
    {
      // No playing state is recorded here; _playingSamples changes only when the audio manager
      // raises SampleStartedEvent.
      _audioManager.PlaySample(sample);
    }

    public void StopAllSamples()
    {
      // Copy because for some weird reasons when you did AudioManager.StopSample, it does synchronic call to the AudioManagerOnSampleStoppedEvent.
      var safelyIteratePlayingSamples = new List<Sample>(_playingSamples);
      // Clearing before the loop means the stopped handler's Remove finds nothing, so each
      // sample's not-playing event comes only from this loop.
      _playingSamples.Clear();

      for (int i = 0, count = safelyIteratePlayingSamples.Count; i < count; i++)
      {
        var sample = safelyIteratePlayingSamples[i];
        _audioManager.StopSample(sample);
        SendSamplePlayingStateChangedEvent(sample, false);
      }
    }

    public string GetCurrentSamplePackId()
    {
      return _currentSamplePackId;
    }

    public bool SetCurrentSamplePackId(string samplePackId)
    {
      Precondition.CheckNotNull(samplePackId);
      // Re-selecting the current pack returns false with no side effects: no stop, no reload, no
      // events and no storage writes.
      if (_currentSamplePackId.Equals(samplePackId))
      {
        return false;
      }
      if (!DoesSamplePackExistsForId(samplePackId))
      {
        throw new Exception("Not supported yet " + samplePackId);
      }

      // For example, switching from a temporarily unlocked "A" to a never-played "B" runs: stop
      // all, drop A's unlock and notify, load B's samples as Activated, mark B played and notify,
      // save, load audio, raise the id change, then save B as last used.
      StopAllSamples();
      // A temporary unlock lasts only while its pack is current; leaving the pack removes it and
      // tells listeners that lock states changed.
      if (_temporarilyUnlockedSamplePacks.Contains(_currentSamplePackId))
      {
        _temporarilyUnlockedSamplePacks.Remove(_currentSamplePackId);
        SendSampleLockStatesChangedEvent();
      }
      _currentSamplePackId = samplePackId;
      _loadedSamples.Clear();
      _loadedSamples.AddRange(GetSamplePack(_currentSamplePackId).Samples);

      // Every sample of the new pack starts Activated, discarding deactivations from the previous
      // pack; Add throws if the pack holds the same sample key twice.
      _loadedSamplesStates.Clear();
      foreach (var sample in _loadedSamples)
      {
        _loadedSamplesStates.Add(sample, SampleState.Activated);
      }

      // HashSet.Add returns true only the first time an id is seen, so the new-pack event and the
      // storage write happen once per pack across the stored history.
      bool isSamplePackNew = _samplePacksIdsPlayed.Add(samplePackId);
      if (isSamplePackNew)
      {
        if (OnNewSamplePackStateChangedEvent != null)
        {
          OnNewSamplePackStateChangedEvent(samplePackId);
        }
        _samplePacksPlayedStorage.WriteSamplePacksIdsPlayed(_samplePacksIdsPlayed);
      }
      // Runs after the played set is saved and before listeners hear of the id change, so the
      // change event fires with the new samples already handed to the audio manager.
      _audioManager.LoadSamplesPack(_loadedSamples);

      if (CurrentSamplePackIdChangedEvent != null)
      {
        CurrentSamplePackIdChangedEvent(samplePackId);
      }
      _lastUsedSamplePackStorage.WriteLastUsedSamplePackId(samplePackId);
      return true;
    }

    public SamplePack GetSamplePack(string samplePackId)
    {
      Precondition.CheckNotNull(samplePackId);

      // Linear scan that returns the first pack whose Id matches; unknown ids throw
      // ArgumentException instead of returning null.
      for (int i = 0; i < _samplePacks.Count; i++)
      {
        var samplePack = _samplePacks[i];
        if (samplePack.Id.Equals(samplePackId))
        {
          return samplePack;
        }
      }
      throw new ArgumentException("Unknow pack id " + samplePackId);
    }

    [System.Diagnostics.Contracts.Pure]
    public List<SamplePack> GetAllSamplePacks()
    {
      // Returns a copy of the list so callers can reorder or edit it without changing this
      // manager's list; the packs themselves are shared.
      return new List<SamplePack>(_samplePacks);
    }

    public Sprite GetDefaultSprite(Sample sample)
    {
      return _sampleConfigs.GetSampleGroupDefaultSprite(sample.Group);
    }

    public Sprite GetAlternativeDefaultSprite(Sample sample)
    {
      return _sampleConfigs.GetSampleGroupAlternativeDefaultSprite(sample.Group);
    }

    public Sprite GetActiveSprite(Sample sample)
    {
      return _sampleConfigs.GetSampleGroupActiveSprite(sample.Group);
    }

    public SampleState GetSampleState(Sample sample)
    {
      // Throws KeyNotFoundException for a sample outside the current pack, since the dictionary
      // holds only current-pack samples.
      return _loadedSamplesStates[sample];
    }

    public void SetSampleState(Sample sample, SampleState sampleState)
    {
      // The indexer also adds an absent key, and the event fires even when the state is unchanged.
      _loadedSamplesStates[sample] = sampleState;
      if (SampleStateChangedEvent != null)
      {
        SampleStateChangedEvent.Invoke(sample, sampleState);
      }
    }

    public void UnlockTemporarily(SamplePack samplePack)
    {
      // Repeat calls for a pack that is already unlocked do nothing and raise no event.
      if (!_temporarilyUnlockedSamplePacks.Contains(samplePack.Id))
      {
        _temporarilyUnlockedSamplePacks.Add(samplePack.Id);
        SendSampleLockStatesChangedEvent();
      }
    }

    public bool IsSamplePackUnlocked(SamplePack samplePack)
    {
      // Free packs are always open; Premium and Vip packs need an active subscription or a
      // temporary unlock, and any other type value throws.
      switch (samplePack.Type)
      {
        case SamplePackType.Free:
          return true;
        case SamplePackType.Premium:
        case SamplePackType.Vip:
          return _inappManager.IsSubscribe() || _temporarilyUnlockedSamplePacks.Contains(samplePack.Id);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    public bool IsSamplePackNew(SamplePack samplePack)
    {
      return _newSamplePacksIds.Contains(samplePack.Id) && !_samplePacksIdsPlayed.Contains(samplePack.Id);
    }

    public void DisableUnusedPads(List<Sample> activeSamples)
    {
      // This is a hack in order not to play samples from the different bank
      // Activate back will be called upon changes loading or after creation
      // when bank is changed, states are refreshed possibly wrong
      SamplePack currentSamplePack = GetSamplePack(_currentSamplePackId);
      // Pads are matched by Id, not by reference, so equal ids from another list still count as
      // active. Cost is pads times active samples.
      foreach (var padSample in currentSamplePack.Samples)
      {
        bool isPadUnused = true;
        foreach (var activeSample in activeSamples)
        {
          if (padSample.Id == activeSample.Id)
          {
            isPadUnused = false;
            break;
          }
        }
        // Pads found among activeSamples keep their current state; only EnableAllPads turns
        // deactivated pads back on.
        if (isPadUnused)
        {
          SetSampleState(padSample, SampleState.Deactivated);
        }
      }
    }

    public void EnableAllPads()
    {
      // This is a hack in order not to play samples from the different bank
      // Activate back will be called upon changes loading or after creation
      // when bank is changed, states are refreshed possibly wrong
      SamplePack currentSamplePack = GetSamplePack(_currentSamplePackId);
      foreach (var padSample in currentSamplePack.Samples)
      {
        // Each call raises SampleStateChangedEvent once per pad, even for pads that are already
        // Activated.
        SetSampleState(padSample, SampleState.Activated);
      }
    }

    private bool DoesSamplePackExistsForId(string samplePackId)
    {
      Precondition.CheckNotNull(samplePackId);
      for (int i = 0, count = _samplePacks.Count; i < count; i++)
      {
        if (_samplePacks[i].Id.Equals(samplePackId))
        {
          return true;
        }
      }
      return false;
    }


    private void AudioManagerOnSampleStoppedEvent(Sample sample)
    {
      // Remove returns false for samples that are not tracked, such as those already cleared by
      // StopAllSamples, so no duplicate not-playing event is sent.
      if (_playingSamples.Remove(sample))
      {
        SendSamplePlayingStateChangedEvent(sample, false);
      }
    }

    private void AudioManagerOnSampleStartedEvent(Sample sample)
    {
      // Repeated start reports for a sample that is already playing are ignored, so listeners see
      // one playing event per start.
      if (_playingSamples.Contains(sample))
      {
        return;
      }
      _playingSamples.Add(sample);
      SendSamplePlayingStateChangedEvent(sample, true);

      // The new sample is added first and then excluded by Id, so only other samples of its group
      // are stopped; their not-playing events come back through the stopped handler.
      if (sample.ShouldStopOtherSampleWithinSameGroup)
      {
        StopSamplesFromSameGroup(sample.Group, sample);
      }
    }

    private void InAppManagerOnSubscribtionUnlocked(string inappId)
    {
      SendSampleLockStatesChangedEvent();
    }

    private void InAppManagerOnSubscribtionLocked(string inappId)
    {
      // Throws if no pack has been selected yet, because the current id is still the invalid
      // sentinel.
      SamplePack samplePack = GetSamplePack(_currentSamplePackId);
      if (!IsSamplePackUnlocked(samplePack))
      {
        // Falls back to the first pack whatever that pack's own lock state is; the switch stops
        // playback and raises the usual switch events before the lock-state event below.
        SetCurrentSamplePackId(_defaultSamplePack.Id);
      }
      SendSampleLockStatesChangedEvent();
    }

    private void SendSampleLockStatesChangedEvent()
    {
      if (SampleLockStatesChangedEvent != null)
      {
        SampleLockStatesChangedEvent();
      }
    }

    private void SendSamplePlayingStateChangedEvent(Sample sample, bool playing)
    {
      if (SamplePlayingStateChangedEvent != null)
      {
        SamplePlayingStateChangedEvent(sample, playing);
      }
    }

    private void StopSamplesFromSameGroup(SampleGroup group, Sample sampleToIgnore)
    {
      // Samples are collected first because StopSample can raise the stopped event synchronously,
      // and that handler removes entries from _playingSamples, which would shift this loop's
      // indices.
      var toStop = new List<Sample>();
      for (int i = 0; i < _playingSamples.Count; i++)
      {
        var playingSample = _playingSamples[i];
        if (group == playingSample.Group)
        {
          if (playingSample.Id != sampleToIgnore.Id)
          {
            toStop.Add(playingSample);
          }
        }
      }

      for (int i = 0; i < toStop.Count; i++)
      {
        var sample = toStop[i];
        _audioManager.StopSample(sample);
      }
    }
  }
}
