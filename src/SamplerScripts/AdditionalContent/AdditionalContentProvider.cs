/*
 * Contract over extra downloaded content: external sample packs, their covers and lessons. It also
 * handles the sample pack order and which packs are new, each read and set as id lists. Patch data
 * is applied with a bool completion callback.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Lesson;
using SamplerScripts.Patch;
using SamplerScripts.Sample;
using SamplerScripts.SampleRepository;

namespace SamplerScripts.AdditionalContent {
    public interface AdditionalContentProvider {
        List<ExternalSamplePack> GetAdditionalSamplePacks();
        List<SamplePackCover> GetAdditionalSamplePackCovers();
        List<Lesson.Lesson> GetAdditionalLessons();
        List<string> GetSamplePackOrder();
        void SetSamplePacksOrder(List<string> samplePacksOrder);
        List<string> GetNewSamplePacks();
        void SetNewSamplePacks(List<string> newSamplePackIds);
        void SetAdditionalPatchData(PatchDataList patchDataList, Action<bool> callback);
    }
}
