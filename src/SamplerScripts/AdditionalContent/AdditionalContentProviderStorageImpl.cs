/*
 * Persists the sample pack order and the new sample pack ids as two plain text files under
 * Application.persistentDataPath, one id per line. A missing file reads as an empty list, a null
 * list is written as an empty file, and CleanStorage deletes both files.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SamplerScripts.AdditionalContent
{
    public class AdditionalContentProviderStorageImpl : AdditionalContentProviderStorage
    {
        /// <summary>
        /// Both paths are computed once, when the class is first used.
        /// </summary>
        private static readonly string SamplePackOrderDataPath =
            Application.persistentDataPath + "/sample_pack_order";

        private static readonly string NewSamplePackIdsDataPath =
            Application.persistentDataPath + "/new_sample_pack_ids";

        public AdditionalContentProviderStorageImpl()
        {
        }

        public List<string> ReadSamplePackOrder()
        {
            return GetOrder();
        }

        public void WriteSamplePackOrder(List<string> samplePacksIds)
        {
            WriteOrder(samplePacksIds);
        }

        public List<string> ReadNewSamplePacks()
        {
            return ReadNewSamplePackIds();
        }

        public void WriteNewSamplePacks(List<string> newSamplePacksIds)
        {
            WriteNewSamplePackIds(newSamplePacksIds);
        }

        public void CleanStorage()
        {
            // Each file is deleted only if it exists, so cleaning twice does nothing the second
            // time.
            if (File.Exists(SamplePackOrderDataPath))
            {
                File.Delete(SamplePackOrderDataPath);
            }

            if (File.Exists(NewSamplePackIdsDataPath))
            {
                File.Delete(NewSamplePackIdsDataPath);
            }
        }

        private static List<string> ReadNewSamplePackIds()
        {
            if (!File.Exists(NewSamplePackIdsDataPath))
            {
                return new List<string>();
            }

            // An id containing a line break would come back as two entries, because each line is
            // read as one id.
            return new List<string>(File.ReadAllLines(NewSamplePackIdsDataPath));
        }

        private static void WriteNewSamplePackIds(List<string> samplePacksId)
        {
            // WriteAllLines replaces the whole file, so each write stores exactly the given list.
            File.WriteAllLines(NewSamplePackIdsDataPath,
                samplePacksId != null ? samplePacksId.ToArray() : new string[0]);
        }

        private static List<string> GetOrder()
        {
            if (!File.Exists(SamplePackOrderDataPath))
            {
                return new List<string>();
            }

            return new List<string>(File.ReadAllLines(SamplePackOrderDataPath));
        }

        private static void WriteOrder(List<string> samplePacksId)
        {
            File.WriteAllLines(SamplePackOrderDataPath,
                samplePacksId != null ? samplePacksId.ToArray() : new string[0]);
        }
    }
}
