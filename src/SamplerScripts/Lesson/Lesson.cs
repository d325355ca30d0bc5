using System.Collections.Generic;
using SamplerScripts.Common;
using SamplerScripts.Sample;
using UnityEngine;

namespace SamplerScripts.Lesson {
    /// <summary>
    /// Immutable description of a lesson. Lists are copied on the way in and out, so callers can
    /// never change its steps or samples.
    /// </summary>
    public class Lesson {
        private readonly string _id;
        private readonly string _title;
        private readonly List<LessonStep> _lessonSteps;
        private readonly List<Sample.Sample> _activeSamples;
        private readonly string _samplePackId;

        public Lesson(
            string id,
            string title,
            List<LessonStep> lessonSteps,
            List<Sample.Sample> activeSamples,
            string samplePackId) {
            // Only the id is checked; a null step or sample list would fail at the copy below
            // instead.
            Precondition.CheckNotNull(id);

            _id = id;
            _title = title;
            // Copies taken so later changes to the caller's lists do not alter the lesson.
            _lessonSteps = new List<LessonStep>(lessonSteps);
            _activeSamples = new List<Sample.Sample>(activeSamples);
            _samplePackId = samplePackId;
        }

        /// <summary>Get the unique id of the lesson</summary>
        public string GetId() {
            return _id;
        }

        /// <summary>Get the title of the lesson</summary>
        public string GetTitle() {
            return _title;
        }

        /// <summary>Get the list of lesson steps</summary>
        public List<LessonStep> GetLessonSteps() {
            // A fresh copy on every call; changing the returned list leaves the lesson unchanged.
            return new List<LessonStep>(_lessonSteps);
        }

        /// <summary>Get the list of active samples</summary>
        public List<Sample.Sample> GetActiveSample() {
            return new List<Sample.Sample>(_activeSamples);
        }

        /// <summary>Get the id of the sample pack</summary>
        public string GetSamplePackId() {
            return _samplePackId;
        }
    }
}
