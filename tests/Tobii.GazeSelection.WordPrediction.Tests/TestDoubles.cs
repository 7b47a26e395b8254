using System.Collections.Generic;
using System.Linq;
using System.Text;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.WordPrediction.Models;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using TouchType.TextPrediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Tests
{
    /// <summary>
    /// The focused application's text as the keyboard emulator would type it.
    /// </summary>
    internal class TypingEmulator : IKeyboardEmulator
    {
        private static readonly int BackspaceScanCode = EditingKey.Backspace.ToKeyPressSequence().First().ScanCodeInt;
        private readonly StringBuilder _text = new StringBuilder();

        public string Text => _text.ToString();

        public bool AsynchronousInput { get; set; }

        public void Send(string keys) => _text.Append(keys);

        public void Send(IEnumerable<KeyPress> keys)
        {
            if (keys.First().ScanCodeInt == BackspaceScanCode)
            {
                _text.Remove(_text.Length - 1, 1);
            }
        }

        public void Send(KeyPress key) => Send(new[] { key });
    }

    /// <summary>
    /// Builds the keyboard manager as the program does, past the licence check: the session comes
    /// straight from the engine.
    /// </summary>
    internal class UnlicensedPredictionFactory : PredictionFactory
    {
        protected override ISwiftKeyPredictionContext CreateContext(string license, string userSettingsPath, string languagePackInstallationFolder, IDirectoryWrapper directoryWrapper)
        {
            return new SwiftKeyPredictionContext(SettingsStore.Instance, license, userSettingsPath, languagePackInstallationFolder, new UnlicensedSdk(), directoryWrapper);
        }

        private class UnlicensedSdk : ISwiftKeySdk
        {
            public event LogHandler OnLogEvent { add { } remove { } }

            public string SourceVersion => string.Empty;

            public string Version => string.Empty;

            public ISwiftKeySession CreateSession(string license) => new SwiftKeySession(new Session());
        }
    }
}
