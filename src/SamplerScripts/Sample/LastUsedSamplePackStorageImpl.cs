/*
 * Persists the id of the last used sample pack as the entire content of a plain text file in the
 * persistent data folder. Reading returns NoSamplePackId when no file exists; otherwise it returns
 * the file text exactly as written, untrimmed.
 */
using System.IO;
using UnityEngine;

namespace SamplerScripts.Sample
{
    public class LastUsedSamplePackStorageImpl : LastUsedSamplePackStorage
    {
        private static readonly string LastUsedSamplePackIdFilePath = Application.persistentDataPath + "/last-used_sample_pack_id";

        public const string NoSamplePackId = "no-sample-pack-id";

        public string ReadLastUsedSamplePackId()
        {
            if (!File.Exists(LastUsedSamplePackIdFilePath))
            {
                return NoSamplePackId;
            }

            return File.ReadAllText(LastUsedSamplePackIdFilePath);
        }

        public void WriteLastUsedSamplePackId(string lastUsedSamplePackId)
        {
            File.WriteAllText(LastUsedSamplePackIdFilePath, lastUsedSamplePackId);
        }
    }
}
