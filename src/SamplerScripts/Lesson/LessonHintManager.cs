/*
 * Lists the lesson hints for a sample id and signals when hints change.
 */
using System;
using System.Collections.Generic;

namespace SamplerScripts.Lesson {
    public interface LessonHintManager {
        event Action LessonHintChanged;

        List<LessonHint> GetLessonHints(string sampleId);
    }
}
