/*
 * Builds one flat list of lessons when the component wakes: first the lessons of every patch in
 * the serialized patch list, in list order, then the lessons from the additional content provider.
 * It then hands out per-sample-pack subsets by matching each lesson's sample pack id.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Patch;
using SamplerScripts.Sample;
using UnityEngine;

namespace SamplerScripts.Lesson
{
    public class LessonRepositoryImpl : MonoBehaviour, LessonRepository
    {
        [SerializeField] private PatchDataList _patchDataList;
        private List<Lesson> _lessons;

        private void Awake()
        {
            GenerateLessonList();
        }

        /// <summary>
        /// Scans the whole list on each call and returns a new list, keeping the order in which
        /// lessons were added; an unknown pack id gives an empty list.
        /// </summary>
        public List<Lesson> GetLessonsForSamplePack(SamplePack samplePack)
        {
            List<Lesson> lessons = new List<Lesson>();

            foreach (var lesson in _lessons)
            {
                if (lesson.GetSamplePackId() == samplePack.Id)
                {
                    lessons.Add(lesson);
                }
            }

            return lessons;
        }

        private void GenerateLessonList()
        {
            _lessons = new List<Lesson>();

            for (int i = 0; i < _patchDataList.Patches.Count; i++)
            {
                var patchData = _patchDataList.Patches[i];
                var lessons = patchData.GetLessons();
                _lessons.AddRange(lessons);
            }
            
            var additionalContentProvider = ApplicationGraph.GetAdditionalContentProvider();
            var additionalLessons = additionalContentProvider.GetAdditionalLessons();
            _lessons.AddRange(additionalLessons);
        }
    }
}
