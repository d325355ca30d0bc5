/*
 * Holds the additional content built from downloaded patch data, plus the sample pack order and
 * new pack ids, which are loaded from and written back to a storage object. SetAdditionalPatchData
 * collects packs, lessons and covers from every patch. It then asks the downloader for the
 * external packs and, in the downloader's callback, rebuilds the lesson list. Each lesson is
 * rebuilt so its samples are the matching samples of the downloaded pack. Getters return copies,
 * so the stored lists change only through the setters and that callback.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Common;
using SamplerScripts.Lesson;
using SamplerScripts.Patch;
using SamplerScripts.Sample;
using SamplerScripts.SampleRepository;

namespace SamplerScripts.AdditionalContent
{
    public class AdditionalContentProviderImpl : AdditionalContentProvider
    {
        /// <summary>
        /// Persists order and new pack ids. It is read once in the constructor and written on every
        /// setter call.
        /// </summary>
        private readonly AdditionalContentProviderStorage _storageManager;
        private readonly ExternalSamplePackDownloader _samplePackDownloader;
        private readonly List<string> _samplePacksOrder;
        private readonly List<string> _newSamplePackIds;
        private readonly List<ExternalSamplePack> _samplePackList;
        private readonly List<Lesson.Lesson> _lessonsList;
        private readonly List<SamplePackCover> _covers;

        public AdditionalContentProviderImpl(AdditionalContentProviderStorage storageManager,
            ExternalSamplePackDownloader samplePackDownloader)
        {
            Precondition.CheckNotNull(storageManager);
            Precondition.CheckNotNull(samplePackDownloader);

            _storageManager = storageManager;
            _samplePackDownloader = samplePackDownloader;

            // The lists returned by storage are kept and then cleared and refilled in place by the
            // setters.
            _samplePacksOrder = _storageManager.ReadSamplePackOrder();
            _newSamplePackIds = _storageManager.ReadNewSamplePacks();

            _samplePackList = new List<ExternalSamplePack>();
            _lessonsList = new List<Lesson.Lesson>();
            _covers = new List<SamplePackCover>();
        }

        public List<ExternalSamplePack> GetAdditionalSamplePacks()
        {
            return new List<ExternalSamplePack>(_samplePackList);
        }

        public List<SamplePackCover> GetAdditionalSamplePackCovers()
        {
            return new List<SamplePackCover>(_covers);
        }

        public List<Lesson.Lesson> GetAdditionalLessons()
        {
            return new List<Lesson.Lesson>(_lessonsList);
        }

        public List<string> GetSamplePackOrder()
        {
            return new List<string>(_samplePacksOrder);
        }

        public void SetSamplePacksOrder(List<string> samplePacksOrder)
        {
            _samplePacksOrder.Clear();
            // A null or empty argument leaves the in-memory list empty, but storage still receives
            // the argument as it was, null included.
            if (samplePacksOrder != null && samplePacksOrder.Count > 0)
            {
                _samplePacksOrder.AddRange(samplePacksOrder);
            }
            _storageManager.WriteSamplePackOrder(samplePacksOrder);
        }

        public List<string> GetNewSamplePacks()
        {
            return new List<string>(_newSamplePackIds);
        }

        public void SetNewSamplePacks(List<string> newSamplePackIds)
        {
            _newSamplePackIds.Clear();
            if (newSamplePackIds != null && newSamplePackIds.Count > 0)
            {
                _newSamplePackIds.AddRange(newSamplePackIds);
            }
            _storageManager.WriteNewSamplePacks(newSamplePackIds);
        }

        /// <summary>
        /// Covers are appended and never cleared, so calling this twice keeps the covers from both
        /// calls, while the pack and lesson lists are replaced when the download answers.
        /// </summary>
        public void SetAdditionalPatchData(PatchDataList patchDataList, Action<bool> callback)
        {
            var samplePacks = new List<SamplePack>();
            var lessonsPerSamplePacksDic = new Dictionary<string, List<Lesson.Lesson>>();
            
            //collect all samplePacks and dispatch lessons in a dictionary
            foreach (var patchData in patchDataList.Patches)
            {
                samplePacks.AddRange(patchData.GetSamplePacks());

                // Lessons are grouped by sample pack id here so that, once packs are downloaded,
                // each pack finds its lessons with a single lookup.
                CollectAdditionalLessons(patchData, lessonsPerSamplePacksDic);
                
                _covers.AddRange(patchData.GetSamplePackCovers());
            }
            
            // The lists below are replaced only inside this callback, so until the downloader
            // answers the getters return the previous packs and lessons.
            _samplePackDownloader.GetExternalSamplePack(samplePacks, (success, list) =>
            {
                _samplePackList.Clear();
                _samplePackList.AddRange(list);
                // Lessons are rebuilt only for packs present in the downloaded list. Example:
                // lessons A and C for pack p1 and B for p2, with only p1 returned, give the
                // converted A and C, and B is dropped.
                _lessonsList.Clear();

                foreach (var externalSamplePack in list)
                {
                    //Do we have lesson    
                    if (lessonsPerSamplePacksDic.ContainsKey(externalSamplePack.Id))
                    {
                        var lessons = lessonsPerSamplePacksDic[externalSamplePack.Id];
                        var lessonsWithExternalElements = ConvertLessonsWithExternalSamplePack(externalSamplePack, lessons);
                        _lessonsList.AddRange(lessonsWithExternalElements);
                    }
                }
                
                // The callback is optional, and its value is the downloader's success flag.
                if (callback != null)
                {
                    callback(success);
                }
            });
        }

        private static void CollectAdditionalLessons(PatchData patchData,
            Dictionary<string, List<Lesson.Lesson>> additionalLessons)
        {
            // Lessons keep their patch order within each pack's list, and a pack id seen for the
            // first time gets a new list.
            var lessons = patchData.GetLessons();

            foreach (var lesson in lessons)
            {
                var samplePackId = lesson.GetSamplePackId();

                if (!additionalLessons.ContainsKey(samplePackId))
                {
                    additionalLessons.Add(samplePackId, new List<Lesson.Lesson>());
                }

                additionalLessons[samplePackId].Add(lesson);
            }
        }

        private List<Lesson.Lesson> ConvertLessonsWithExternalSamplePack(
            ExternalSamplePack externalSamplePack, List<Lesson.Lesson> lessonsToConvert)
        {
            // One converted lesson per input lesson, in the same order.
            var convertedLessons = new List<Lesson.Lesson>();

            foreach (var lesson in lessonsToConvert)
            {
                //Create new lesson from lessonFromAPI with external sample pack elements
                var convertedLesson = ConvertLessonWithExternalSamplePack(externalSamplePack, lesson);
                convertedLessons.Add(convertedLesson);
            }

            return convertedLessons;
        }

        private Lesson.Lesson ConvertLessonWithExternalSamplePack(
            ExternalSamplePack externalSamplePack, Lesson.Lesson lessonToConvert)
        {
            var activeSamples = new List<Sample.Sample>();
            var lessonSteps = new List<LessonStep>();
            // Maps sample id to the pack's sample. The lookups below throw KeyNotFoundException
            // when a lesson names an id the pack lacks.
            var samples = new Dictionary<string, Sample.Sample>();

            //Fill samples with external element (file paths, id,...)
            foreach (var sample in externalSamplePack.Samples)
            {
                // Dictionary.Add throws ArgumentException if the pack holds two samples with the
                // same id.
                samples.Add(sample.Id, sample);
            }

            //convert lesson external stuff of lessonAPI (file name) to external files for each active samples
            foreach (var activeSample in lessonToConvert.GetActiveSample())
            {
                //Two sample can't have the same id
                var extractSample = samples[activeSample.Id];
                activeSamples.Add(extractSample);
            }

            //convert lesson external stuff of lessonAPI (file name) to external files for each lesson steps
            foreach (var lessonStep in lessonToConvert.GetLessonSteps())
            {
                //If the lesson step is a Deck, it doesn't contains sample
                if (lessonStep.GetType() == typeof(LessonStepDeck))
                {
                    // Deck steps are passed through unchanged. The check compares the exact type,
                    // so a subclass of LessonStepDeck is treated as a sample step.
                    lessonSteps.Add(lessonStep);
                    continue;
                }

                //Add external elements to samples
                var sampleList = new List<Sample.Sample>();
                foreach (var sample in lessonStep.GetSamples())
                {
                    //Two sample can't have the same id
                    var extractSample = samples[sample.Id];
                    sampleList.Add(extractSample);
                }

                //Create LessonStep
                var lessonStepWithExternalSamples = new LessonStep(lessonStep.GetTime(), sampleList);
                // The step keeps its time, but its samples are replaced by the pack's versions
                // with the same ids.
                lessonSteps.Add(lessonStepWithExternalSamples);
            }

            //Return Lesson
            return new Lesson.Lesson(lessonToConvert.GetId(), lessonToConvert.GetTitle(), lessonSteps,
                activeSamples, lessonToConvert.GetSamplePackId());
        }
    }
}
