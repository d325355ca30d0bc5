/*
 * Asset holding one content patch: a version number, a sample-pack JSON text asset, cover entries
 * and raw lesson data. Packs and lessons are parsed on the first request for either and cached.
 * Lessons are parsed against the packs, so packs are parsed first. Getters return new lists so
 * callers cannot change the cached ones.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Lesson;
using SamplerScripts.Lesson.Parser;
using SamplerScripts.Sample;
using SamplerScripts.SampleRepository;
using SamplerScripts.SampleRepository.Mapping;
using SamplerScripts.Tutorial;
using UnityEngine;

namespace SamplerScripts.Patch
{
    [CreateAssetMenu(fileName = "patch-data-v-x", menuName = "BRAROTIASampler/PatchData")]
    public class PatchData : ScriptableObject
    {
        public int Version;
        public TextAsset SamplePackJsonAsset;
        public List<SamplePackCover> SamplePackCovers;
        public List<RawLessonData> RawLessons;

        /// <summary>
        /// NonSerialized keeps the parse cache out of the asset data, so each loaded copy of the
        /// asset starts unparsed.
        /// </summary>
        [NonSerialized]
        private List<SamplePack> _samplePacks;

        [NonSerialized]
        private List<Lesson.Lesson> _lessons;

        [NonSerialized]
        private bool _loaded;

        public List<SamplePackCover> GetSamplePackCovers()
        {
            // Shallow copy: the list is new, but the cover objects are shared with the asset.
            return new List<SamplePackCover>(SamplePackCovers);
        }

        public List<Lesson.Lesson> GetLessons()
        {
            LazyLoad();

            return new List<Lesson.Lesson>(_lessons);
        }

        public List<SamplePack> GetSamplePacks()
        {
            LazyLoad();

            return new List<SamplePack>(_samplePacks);
        }

        public int GetVersion()
        {
            return Version;
        }

        private void LazyLoad()
        {
            if (_loaded)
            {
                return;
            }

            // After the first call, every later call returns early.
            _loaded = true;
            _samplePacks = SampleRawDataParser.ParseSamplePack(SamplePackJsonAsset);
            _lessons = RawLessonParser.ParseLessons(RawLessons, _samplePacks);
        }
    }
}
