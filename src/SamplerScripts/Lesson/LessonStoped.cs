/*
 * Parameterless callback signature named for a lesson stopping.
 */
namespace SamplerScripts.Lesson
{
    public delegate void LessonStoped();
}
