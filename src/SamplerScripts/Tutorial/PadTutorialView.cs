/*
 * Tutorial view contract with one operation, hiding the start lesson button.
 */
namespace SamplerScripts.Tutorial
{
    
    public interface PadTutorialView
    {
        void HideStartLessonButton();
    }
}
