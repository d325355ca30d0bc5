/*
 * Lesson control contract: start a lesson with a mode and an origin, stop it, or clear it. Callers
 * can query the current lesson and mode, a pack's lessons, unlock state, progress and scores.
 * Events report start, progress, stop and finish, plus changes of the current lesson or mode.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using SamplerScripts.Sample;

namespace SamplerScripts.Lesson
{
    public interface LessonManager
    {
        event LessonStarted LessonStartedEvent;

        event LessonProgressed LessonProgressedEvent;

        event LessonStoped LessonStopedEvent;

        event LessonFinished LessonFinishedEvent;

        event Action<Lesson> CurrentLessonChangedEvent;

        event Action<LessonMode> CurrentLessonModeChangedEvent;

        /// <summary>
        /// Defaults to an empty origin and Manual mode.
        /// </summary>
        void StartLesson(Lesson lesson, string navigationOrigin = "", LessonMode lessonMode = LessonMode.Manual);

        void StopLesson();

        void ClearCurrentLesson();

        [CanBeNull]
        Lesson GetCurrentLesson();

        LessonMode GetCurrentMode();

        List<Lesson> GetLessons(SamplePack samplePack);

        bool IsLessonUnlocked(Lesson lesson);

        float GetProgress();

        float GetInProgressScore();

        float GetBestScore(Lesson lesson);

        float GetLastScore(Lesson lesson);
    }

    public enum LessonMode
    {
        Manual,
        Auto
    }

    public delegate void LessonProgressed(float progress, LessonMode lessonMode);
}
