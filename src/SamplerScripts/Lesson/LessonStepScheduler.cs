/*
 * Contract for scheduling a list of lesson steps and cancelling the most recent schedule.
 */
using System.Collections.Generic;

namespace SamplerScripts.Lesson
{
    public interface LessonStepScheduler
    {
        void Schedule(List<LessonStep> lessonSteps);

        void CancelLastSchedule();
    }
}
