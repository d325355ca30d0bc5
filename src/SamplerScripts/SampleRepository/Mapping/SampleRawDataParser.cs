/*
 * Turns a JSON text asset into SamplePack objects: the text is parsed, mapped onto the raw data
 * classes by field name, and each pack and sample is converted and checked. Samples inside each
 * pack are sorted by position. Group and type strings are resolved through the utility mappers,
 * which throw on unknown names. A missing asset or empty text gives an empty list instead of an
 * error.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SamplerScripts.Sample;
using SamplerScripts.Utils;
using UnityEngine;

namespace SamplerScripts.SampleRepository.Mapping
{
  public static class SampleRawDataParser
  {
    public static List<SamplePack> ParseSamplePack(TextAsset jsonSampleRawDataTextAsset)
    {
      if (jsonSampleRawDataTextAsset == null) {
        return new List<SamplePack>(0);
      }

      string text = jsonSampleRawDataTextAsset.text;
      if (string.IsNullOrEmpty(text)) {
        return new List<SamplePack>(0);
      }

      // Malformed JSON throws from JObject.Parse; ToObject then fills the raw classes by matching
      // JSON keys to their public field names.
      var jsonObject = JObject.Parse(text);
      var samplerRawData = jsonObject.ToObject<SamplerRawData>();
      var samplePacks = new List<SamplePack>();
      for (int i = 0; i < samplerRawData.samplerRawDatas.Count; i++)
      {
        samplePacks.Add(ParseSamplePackFromRawData(samplerRawData.samplerRawDatas[i]));
      }
      return samplePacks;
    }

    private static SamplePack ParseSamplePackFromRawData(SamplePackRawData samplePackRawData)
    {
      var samples = new List<Sample.Sample>();
      var sampleRawDatas = samplePackRawData.samples;
      for (int i = 0; i < sampleRawDatas.Count; i++)
      {
        samples.Add(ParseSampleFromRawData(sampleRawDatas[i]));
      }

      // Sorts ascending by Position, so positions 3, 1, 2 become 1, 2, 3. List.Sort is not stable,
      // so samples that share a position may end up in any order; the repository rejects such
      // duplicates later.
      samples.Sort((x, y) => x.Position.CompareTo(y.Position));

      return new SamplePack(
        samplePackRawData.id,
        SamplePackTypeUtils.GetSamplePackTypeForStringType(samplePackRawData.type),
        samplePackRawData.title,
        samplePackRawData.genre,
        samplePackRawData.preview,
        samplePackRawData.previewDuration,
        samples
      );
    }

    private static Sample.Sample ParseSampleFromRawData(SampleRawData sampleRawData)
    {
      // A sample whose duration Floats.AreEquals matches to 0 with the 0.001 argument is rejected,
      // and the message names its id and file.
      if (Floats.AreEquals(sampleRawData.duration, 0, 0.001f))
      {
        throw new ArgumentException("duration should not be equal to 0 for sample with id" + sampleRawData.id + " and filename : " + sampleRawData.fileName);
      }
      return new Sample.Sample(
        sampleRawData.id,
        SampleGroupUtils.GetSampleGroupForGroupName(sampleRawData.group),
        sampleRawData.fileName,
        sampleRawData.position,
        sampleRawData.duration,
        sampleRawData.interuptGroup
      );
    }
  }

  [Serializable]
  public class SamplerRawData
  {
    /// <summary>
    /// Field names here and in the two classes below must match the JSON keys exactly; renaming a
    /// field changes which key it reads.
    /// </summary>
    [UsedImplicitly, SerializeField] public List<SamplePackRawData> samplerRawDatas;
  }


  [Serializable]
  public class SamplePackRawData
  {
    [UsedImplicitly, SerializeField] public string title;
    [UsedImplicitly, SerializeField] public string id;
    [UsedImplicitly, SerializeField] public string genre;
    [UsedImplicitly, SerializeField] public string type;
    [UsedImplicitly, SerializeField] public string preview;
    [UsedImplicitly, SerializeField] public float previewDuration;
    [UsedImplicitly, SerializeField] public List<SampleRawData> samples;
  }

  [Serializable]
  public class SampleRawData
  {
    [UsedImplicitly, SerializeField] public string fileName;
    [UsedImplicitly, SerializeField] public string group;
    [UsedImplicitly, SerializeField] public bool interuptGroup;
    [UsedImplicitly, SerializeField] public int position;
    [UsedImplicitly, SerializeField] public string id;
    [UsedImplicitly, SerializeField] public float duration;
  }
}
