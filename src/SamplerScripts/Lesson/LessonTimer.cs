/*
 * Lesson clock contract: start, stop, set a limit, read the time, and observe time changes as
 * floats.
 */
using System;

namespace SamplerScripts.Lesson
{
    public interface LessonTimer
    {
        event Action<float> CurrentLessonTimeChangedEvent;

        void StartTimer();

        void StopTimer();

        void SetTimerLimit(float limit);

        float GetCurrentLessonTime();
    }
}
