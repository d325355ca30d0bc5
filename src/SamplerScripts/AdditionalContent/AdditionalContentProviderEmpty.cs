/*
 * Acts as a content provider with no additional content. Every content getter returns a new empty
 * list, and patch data is answered at once with success. Only the sample pack order and the new
 * pack ids are kept, in memory and never persisted. Both come back as copies, so callers cannot
 * change the stored lists.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Lesson;
using SamplerScripts.Patch;
using SamplerScripts.Sample;
using SamplerScripts.SampleRepository;

namespace SamplerScripts.AdditionalContent
{
    public class AdditionalContentProviderEmpty : AdditionalContentProvider
    {
        private readonly List<string> _samplePacksOrder;
        private readonly List<string> _newSamplePackIds;

        public AdditionalContentProviderEmpty()
        {
            _samplePacksOrder = new List<string>();
            _newSamplePackIds = new List<string>();
        }

        public List<ExternalSamplePack> GetAdditionalSamplePacks()
        {
            return new List<ExternalSamplePack>();
        }

        public List<SamplePackCover> GetAdditionalSamplePackCovers()
        {
            return new List<SamplePackCover>();
        }

        public List<Lesson.Lesson> GetAdditionalLessons()
        {
            return new List<Lesson.Lesson>();
        }

        public List<string> GetSamplePackOrder()
        {
            return new List<string>(_samplePacksOrder);
        }

        public void SetSamplePacksOrder(List<string> samplePacksOrder)
        {
            // Clear followed by AddRange replaces the contents. A null argument makes AddRange
            // throw ArgumentNullException after the list has already been cleared.
            _samplePacksOrder.Clear();
            _samplePacksOrder.AddRange(samplePacksOrder);
        }

        public List<string> GetNewSamplePacks()
        {
            return new List<string>(_newSamplePackIds);
        }

        public void SetNewSamplePacks(List<string> newSamplePackIds)
        {
            _newSamplePackIds.Clear();
            _newSamplePackIds.AddRange(newSamplePackIds);
        }

        public void SetAdditionalPatchData(PatchDataList patchDataList, Action<bool> callback)
        {
            // The callback runs synchronously, so a caller waiting on it sees it fire before this
            // method returns.
            callback(true);
        }
    }
}
