/*
 * Asset that ties a lesson JSON text file to a lesson id and to the id of the sample pack it
 * belongs to; the parser validates and reads these fields.
 */
using System;
using System.Collections.Generic;
using SamplerScripts.Common;
using UnityEngine;

namespace SamplerScripts.Lesson
{
    [CreateAssetMenu(fileName = "RawLesson.asset", menuName = "BRAROTIASampler/RawLessonData")]
    public class RawLessonData : ScriptableObject
    {
        public TextAsset LessonFile;
        public string LessonId;
        public string SamplePackId;

        public void EnsureDataAreValid()
        {
            // Only the lesson id is checked, and a null or empty id throws.
            if (string.IsNullOrEmpty(LessonId))
                throw new ArgumentException("Some lesson are missing Title");
        }

        public static RawLessonData CreateNewFilledInstance(List<string> midiNoteList,
            List<string> sampleIdList)
        {
            Precondition.CheckNotNull(midiNoteList);
            Precondition.CheckNotNull(sampleIdList);

            var instance = CreateInstance<RawLessonData>();
            return instance;
        }
    }
}
