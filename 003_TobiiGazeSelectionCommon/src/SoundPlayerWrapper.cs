using System.Media;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// ISoundPlayerWrapper over a System.Media sound player; playback does not block.
    /// </summary>
    public class SoundPlayerWrapper : ISoundPlayerWrapper
    {
        private readonly SoundPlayer _soundPlayer;

        public SoundPlayerWrapper(SoundPlayer soundPlayer)
        {
            _soundPlayer = soundPlayer;
        }

        public void Play()
        {
            _soundPlayer.Play();
        }
    }
}
