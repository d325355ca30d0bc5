/*
 * Persists the set of played sample pack ids as a BinaryFormatter-serialized list of strings in
 * the app's persistent data folder. Reading returns an empty set when no file exists, and writing
 * overwrites the whole file with the current set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

namespace SamplerScripts.Sample
{
  public class SamplePacksIdsPlayedStoreImpl : SamplePacksIdsPlayedStorage
  {
    private static readonly string SamplePacksIdsPlayedFilePath = 
      Application.persistentDataPath + "/sample-packs-ids_played";

    public SamplePacksIdsPlayedStoreImpl()
    {
    }

    public HashSet<string> ReadSamplePacksIdsPlayed()
    {
      if (!File.Exists(SamplePacksIdsPlayedFilePath))
      {
        return new HashSet<string>();
      }

      using (var file = File.OpenRead(SamplePacksIdsPlayedFilePath))
      {
        var bf = new BinaryFormatter();
        // The binder resolves only a list of strings, a string or a string array; any other type
        // name in the stream makes deserialization throw SerializationException.
        bf.Binder = new StringListOnlyBinder();
        // The stored object is a List<string>, matching what WriteSamplePacksIdsPlayed serializes;
        // duplicate ids collapse when copied into the set.
        var samplePacksIdsOpened = (List<string>) bf.Deserialize(file);
        return new HashSet<string>(samplePacksIdsOpened);
      }
    }

    public void WriteSamplePacksIdsPlayed(HashSet<string> samplePacksIdsPlayedHashSet)
    {
      var samplePacksIdsPlayed = samplePacksIdsPlayedHashSet.ToList();
      // File.Create truncates any existing file, so each write replaces the previous list instead
      // of appending to it.
      using (var file = File.Create(SamplePacksIdsPlayedFilePath))
      {
        var bf = new BinaryFormatter();
        bf.Serialize(file, samplePacksIdsPlayed);
      }
    }

    private sealed class StringListOnlyBinder : SerializationBinder
    {
      public override Type BindToType(string assemblyName, string typeName)
      {
        if (typeName != null && typeName.StartsWith("System.Collections.Generic.List`1[[System.String,", StringComparison.Ordinal))
        {
          return typeof(List<string>);
        }
        if (typeName == "System.String")
        {
          return typeof(string);
        }
        if (typeName == "System.String[]")
        {
          return typeof(string[]);
        }
        throw new SerializationException("Unexpected type in played sample packs file: " + typeName);
      }
    }
  }
}
