/*
 * Contract for showing a rating dialog with a transition orientation defaulting to Left.
 */
using static SamplerScripts.Common.ScreenBehaviour;

namespace SamplerScripts.Rating.Dialog
{
    public interface RatingDialogScreen
    {
        void Show(TransitionOrientation orientation = TransitionOrientation.Left);
    }
}
