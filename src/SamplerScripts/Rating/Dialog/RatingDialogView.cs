/*
 * View operations the rating presenter calls: hide, and start or stop the sparkle.
 */
namespace SamplerScripts.Rating.Dialog
{
    public interface RatingDialogView
    {
        void HideView();

        void StartSparkleParticle();

        void StopSparkleParticle();
    }
}
