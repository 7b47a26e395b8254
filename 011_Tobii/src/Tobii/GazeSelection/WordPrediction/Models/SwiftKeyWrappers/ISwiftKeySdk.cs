/*
 * Declares the engine entry point: a log event, version strings and the creation of a licensed
 * session.
 */
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers
{
    public interface ISwiftKeySdk
    {
        event LogHandler OnLogEvent;

        string SourceVersion { get; }

        string Version { get; }

        ISwiftKeySession CreateSession(string license);
    }
}
