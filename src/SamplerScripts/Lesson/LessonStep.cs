/*
 * One lesson step: the time at which it is due and the samples meant to be played together at that
 * time.
 */
using System.Collections.Generic;
using SamplerScripts.Sample;

namespace SamplerScripts.Lesson
{
    public class LessonStep
    {
        private readonly float _time;
        private readonly List<Sample.Sample> _samples;

        public LessonStep(float time, List<Sample.Sample> samples)
        {
            _time = time;
            _samples = new List<Sample.Sample>(samples);
        }

        public float GetTime()
        {
            return _time;
        }

        public List<Sample.Sample> GetSamples()
        {
            // Returns a fresh copy on each call, so callers may remove items without changing the
            // step.
            return new List<Sample.Sample>(_samples);
        }
    }
}
