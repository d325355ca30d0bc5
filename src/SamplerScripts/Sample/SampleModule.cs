/*
 * Holds the dependencies for the sample manager, checks each one for null up front, and wires them
 * into a SampleManagerImpl on request. Callers get the debounce wrapper rather than the
 * implementation, so every use of the manager goes through DebounceSampleManager.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Audio;
using SamplerScripts.Common;
using SamplerScripts.Store;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SamplerScripts.Sample
{
  public class SampleModule
  {
    private readonly DebounceSampleManager _debounceSampleManager;

    private readonly InAppManager _inappManager;
    private readonly AudioManager _audioManager;
    private readonly List<SamplePack> _samplePacks;
    private readonly List<string> _newSamplePackIds;
    private readonly SampleConfigs _sampleConfigs;
    private readonly LastUsedSamplePackStorage _lastUsedSamplePackStorage;
    private readonly SamplePacksIdsPlayedStorage _samplePacksIdsPlayedStorage;

    public SampleModule(
      DebounceSampleManager debounceSampleManager,
      InAppManager inappManager,
      AudioManager audioManager,
      List<SamplePack> samplePacks,
      List<string> newSamplePacksIds,
      SampleConfigs sampleConfigs,
      LastUsedSamplePackStorage lastUsedSamplePackStorage,
      SamplePacksIdsPlayedStorage samplePacksIdsPlayedStorage)
    {
      Precondition.CheckNotNull(debounceSampleManager);
      Precondition.CheckNotNull(inappManager);
      Precondition.CheckNotNull(audioManager);
      Precondition.CheckNotNull(samplePacks);
      Precondition.CheckNotNull(newSamplePacksIds);
      Precondition.CheckNotNull(sampleConfigs);
      Precondition.CheckNotNull(lastUsedSamplePackStorage);
      Precondition.CheckNotNull(samplePacksIdsPlayedStorage);

      _debounceSampleManager = debounceSampleManager;
      _inappManager = inappManager;
      _audioManager = audioManager;
      _samplePacks = samplePacks;
      _newSamplePackIds = newSamplePacksIds;
      _sampleConfigs = sampleConfigs;
      _lastUsedSamplePackStorage = lastUsedSamplePackStorage;
      _samplePacksIdsPlayedStorage = samplePacksIdsPlayedStorage;
    }

    /// <summary>
    /// Each call builds a fresh SampleManagerImpl, which reads the played-packs file and subscribes
    /// to the audio and in-app events, then installs it in the same debounce wrapper; the returned
    /// wrapper is the same object every time.
    /// </summary>
    public SampleManager ProvideSampleManager()
    {
      // The implementation's constructor reads the first entry of _samplePacks, so an empty pack
      // list fails here rather than when this module is constructed.
      _debounceSampleManager.SetSampleManager(new SampleManagerImpl(_inappManager, _audioManager, _samplePacks, _newSamplePackIds, _sampleConfigs, _lastUsedSamplePackStorage, _samplePacksIdsPlayedStorage));
      return _debounceSampleManager;
    }
  }
}
