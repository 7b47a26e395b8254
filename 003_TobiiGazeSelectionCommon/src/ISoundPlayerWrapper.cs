/*
 * Contract for playing a sound through a single Play call.
 */
namespace Tobii.GazeSelection.Common
{
    public interface ISoundPlayerWrapper
    {
        void Play();
    }
}
