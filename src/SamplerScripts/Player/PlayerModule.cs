/*
 * Factory holding a checked audio manager. Each ProvidePlayerManager call returns a new forwarding
 * player manager built on it.
 */
using SamplerScripts.Audio;
using SamplerScripts.Common;

namespace SamplerScripts.Player
{
    public class PlayerModule
    {
        private readonly AudioManager _audioManager;

        public PlayerModule(AudioManager audioManager)
        {
            Precondition.CheckNotNull(audioManager);
            _audioManager = audioManager;
        }

        public PlayerManager ProvidePlayerManager()
        {
            return new PlayerManagerImplt(_audioManager);
        }
    }
}
