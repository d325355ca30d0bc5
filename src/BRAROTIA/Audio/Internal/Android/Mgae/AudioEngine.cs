/*
 * Contract for an audio engine that exposes multi-player, sampler and sampling-synth units, plus
 * teardown.
 */
namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public interface AudioEngine
    {
        MultiPlayerUnit GetMultiPlayerUnit();
        SamplerUnit GetSamplerUnit();
        SamplingSynthUnit GetSamplingSynthUnit();

        void Destroy();
    }
}
