using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Keyboard.Model;
using Tobii.GazeSelection.Keyboard.ViewModels;

namespace Tobii.GazeSelection.Keyboard.Tests
{
    /// <summary>
    /// The key presses that reach the focused application, as the keyboard emulator sends them.
    /// </summary>
    internal class RecordingKeyboardEmulator : IKeyboardEmulator
    {
        public List<KeyPress> Sent { get; } = new List<KeyPress>();

        public bool AsynchronousInput { get; set; }

        public string Text { get; private set; } = string.Empty;

        public void Send(string keys) => Text += keys;

        public void Send(IEnumerable<KeyPress> keys) => Sent.AddRange(keys);

        public void Send(KeyPress key) => Sent.Add(key);
    }

    /// <summary>
    /// The on-screen keyboard, with keys looked at by the test.
    /// </summary>
    internal class OnScreenKeyboard : IKeyboardViewModel
    {
        public event EventHandler<KeyCodeSentEventArgs> KeyCodeFromKeyboardModel;

        public event EventHandler<KeyPressSentEventArgs> KeyPressFromKeyViewModel;

        public IEnumerable<KeyBase> AllStickyKeys { get; set; } = new KeyBase[0];

        public IEnumerable<KeyBase> AllLockingKeys { get; set; } = new KeyBase[0];

        public bool IsShiftPressed { get; set; }

        public bool OnKeyOutputVisible => true;

        public WordPredictionViewModel PredictionViewModel { get; set; }

        public void Type(KeyBase key)
        {
            KeyPressFromKeyViewModel?.Invoke(this, new KeyPressSentEventArgs(KeyPressFactory.ToKeyPressSequence(key)));
        }
    }
}
