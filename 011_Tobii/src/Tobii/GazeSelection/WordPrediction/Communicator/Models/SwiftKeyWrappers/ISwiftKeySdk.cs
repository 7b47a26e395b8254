using LanriNia.Communicator.Prediction.Models.SwiftKeyWrappers;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Communicator.Models.SwiftKeyWrappers
{
    /// <summary>
    /// The SDK entry point of the LanriNia prediction context: creates licensed sessions in its
    /// own session wrapper and forwards SDK log events.
    /// </summary>
    public interface ISwiftKeySdk
    {
        event LogHandler OnLogEvent;

        string SourceVersion { get; }

        string Version { get; }

        ISwiftKeySession CreateSession(string license);
    }
}
