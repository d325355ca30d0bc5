namespace SamplerScripts.Rating.Dialog
{
    /// <summary>
    /// Controls the rating dialog's dismissal and its sparkle effect.
    /// </summary>
    public interface RatingDialogView
    {
        void HideView();

        void StartSparkleParticle();
        
        void StopSparkleParticle();
    }
}
