/*
 * Callback shape for a finished lesson, given its score result and its mode.
 */
using JetBrains.Annotations;
using SamplerScripts.Sample;
using UnityEngine.Events;

namespace SamplerScripts.Lesson {
    public delegate void LessonFinished(LessonScoreResult lessonScoreResult, LessonMode lessonMode);
}
