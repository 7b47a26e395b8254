using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers
{
    /// <summary>
    /// Simple wrapper for TouchType.TextPrediction.SwiftKeySDK class.
    /// This class allows use mocking during tests.
    /// Please see TouchType.TextPrediction.SwiftKeySDK class for more details.
    /// </summary>
    public class SwiftKeySdk : ISwiftKeySdk
    {
        /// <summary>
        /// Forwards to the static SDK log, so handlers stay attached across all instances until
        /// removed.
        /// </summary>
        public event LogHandler OnLogEvent
        {
            add { SwiftKeySDK.Log += value; }
            remove { SwiftKeySDK.Log -= value; }
        }

        public string SourceVersion { get { return SwiftKeySDK.SourceVersion; } }
        public string Version { get { return SwiftKeySDK.Version; } }

        /// <summary>
        /// Each call creates a new native session that the caller owns and must dispose.
        /// </summary>
        public ISwiftKeySession CreateSession(string license)
        {
            return new SwiftKeySession(SwiftKeySDK.CreateSession(license));
        }
    }
}
