/*
 * Exposes the static SwiftKey SDK through an instance interface. The log event and version strings
 * pass straight to the SDK's static members, and each new session is wrapped.
 */
using TouchType.TextPrediction;
using Tobii.GazeSelection.WordPrediction.Communicator.Models.SwiftKeyWrappers;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyWrappers
{
    public class SwiftKeySdk : ISwiftKeySdk
    {
        public event LogHandler OnLogEvent
        {
            // Handlers attach to a static event, so every instance shares them.
            add { SwiftKeySDK.Log += value; }
            remove { SwiftKeySDK.Log -= value; }
        }

        #region ISwiftKeySdk Members

        public string SourceVersion { get { return SwiftKeySDK.SourceVersion; } }
        public string Version { get { return SwiftKeySDK.Version; } }

        public ISwiftKeySession CreateSession(string license)
        {
            return new SwiftKeySession(SwiftKeySDK.CreateSession(license));
        }

        #endregion
    }
}
