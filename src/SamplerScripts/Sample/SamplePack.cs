/*
 * Describes one sample pack: its id, access type, display text, optional preview and ordered
 * samples, plus static lookups of a sample by id or by file path. Both lookups scan the pack's
 * list in order and throw when nothing matches instead of returning null.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using SamplerScripts.Common;
using UnityEngine;

namespace SamplerScripts.Sample
{
  public class SamplePack
  {
    public readonly string Id;
    public readonly SamplePackType Type;
    public readonly List<Sample> Samples;
    public readonly string Title;
    public readonly string Genre;
    [CanBeNull]
    public readonly string PreviewPath;
    public readonly float PreviewDurationInSeconds;

    /// <summary>
    /// Sentinel that the sample manager holds as its current id before any pack is chosen.
    /// </summary>
    public const string InvalidId = "invalid-sample-pack-id";
    public const string FirstSamplePackId = "Dafting";

    public SamplePack(string id, SamplePackType type, string title, string genre, string previewPath, float previewDurationInSeconds, IEnumerable<Sample> samples)
    {
      Precondition.CheckNotNull(id);

      Id = id;
      Type = type;
      // Copies the given samples into a new list, so later changes to the caller's collection do
      // not reach the pack; a null collection throws here.
      Samples = new List<Sample>(samples);
      Title = title;
      Genre = genre;
      PreviewPath = previewPath;
      PreviewDurationInSeconds = previewDurationInSeconds;
    }

    public bool IsAutoModeSupported()
    {
      // Auto mode depends only on a preview path being present; a null or empty path both count as
      // unsupported.
      return !string.IsNullOrEmpty(PreviewPath);
    }

    public static Sample ExtractSample(SamplePack samplePack, string sampleId)
    {
      Precondition.CheckNotNull(sampleId);

      var samples = samplePack.Samples;
      for (int i = 0; i < samples.Count; i++)
      {
        if (samples[i].Id.Equals(sampleId))
        {
          return samples[i];
        }
      }

      // Matching uses ordinal string Equals, so ids that differ only in case do not match.
      throw new Exception("Unknown sampleId: " + sampleId + " in the sample pack id: " + samplePack.Id);
    }

    public static Sample ExtractSampleForFilePath(SamplePack samplePack, string filePath)
    {
      Precondition.CheckNotNull(filePath);

      var samples = samplePack.Samples;
      for (int i = 0; i < samples.Count; i++)
      {
        if (samples[i].FilePath.Equals(filePath))
        {
          return samples[i];
        }
      }

      throw new Exception("Unknown filePath: " + filePath + " in the sample pack id: " + samplePack.Id);
    }
  }
}
