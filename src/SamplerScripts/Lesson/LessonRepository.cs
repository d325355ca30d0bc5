/*
 * Contract for fetching the list of lessons that belong to a given sample pack.
 */
using System.Collections.Generic;
using SamplerScripts.Sample;

namespace SamplerScripts.Lesson
{
    public interface LessonRepository
    {
        List<Lesson> GetLessonsForSamplePack(SamplePack samplePack);
    }
}
