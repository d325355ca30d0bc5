/*
 * Callback signature raised when a lesson starts, carrying the lesson and its mode.
 */
namespace SamplerScripts.Lesson
{
    public delegate void LessonStarted(Lesson lesson, LessonMode lessonMode);
}
