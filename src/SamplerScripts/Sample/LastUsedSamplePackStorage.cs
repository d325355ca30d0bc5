/*
 * Contract for storing and reading back the last used sample pack id.
 */
namespace SamplerScripts.Sample
{
    public interface LastUsedSamplePackStorage
    {
        string ReadLastUsedSamplePackId();

        void WriteLastUsedSamplePackId(string lastUsedSamplePackId);
    }
}
