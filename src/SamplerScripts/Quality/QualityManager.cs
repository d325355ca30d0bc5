/*
 * Contract reporting the current quality option, either Low or Normal.
 */
namespace SamplerScripts.Quality
{
    public interface QualityManager
    {
        QualityOption GetQualityOption();
    }

    public enum QualityOption
    {
        Low,
        Normal
    }
}
