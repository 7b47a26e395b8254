using System.Collections.Generic;
using System.Text;
using Tobii.GazeSelection.Common.Keyboard;
using ZalreRia.SharedComponents.WordPrediction;

namespace Tobii.GazeSelection.WordPrediction
{
    /// <summary>
    /// The focused application's text field, written to through the keyboard emulator. Only what
    /// was written through this window since the last Clear is known as its context.
    /// </summary>
    internal class KeyboardEmulatorTargetWindow : ITargetWindow
    {
        private readonly IKeyboardEmulator _keyboardEmulator;
        private readonly StringBuilder _context = new StringBuilder();
        private readonly StringBuilder _currentVerbatimInput = new StringBuilder();

        public KeyboardEmulatorTargetWindow(IKeyboardEmulator keyboardEmulator)
        {
            _keyboardEmulator = keyboardEmulator;
        }

        public string Context
        {
            get { return _context.ToString(); }
        }

        public string CurrentVerbatimInput
        {
            get { return _currentVerbatimInput.ToString(); }
        }

        public void Write(string text)
        {
            _keyboardEmulator.Send(text);
            _context.Append(text);
            foreach (var character in text)
            {
                if (char.IsLetterOrDigit(character) || character == '\'')
                {
                    _currentVerbatimInput.Append(character);
                }
                else
                {
                    _currentVerbatimInput.Clear();
                }
            }
        }

        public void Backspace()
        {
            _keyboardEmulator.Send(EditingKey.Backspace.ToKeyPressSequence());
            RemoveLast(_context, 1);
            RemoveLast(_currentVerbatimInput, 1);
        }

        /// <summary>
        /// Sends the given keys, which delete the word before the caret, and drops that word and the
        /// spaces after it from the context.
        /// </summary>
        public void BackspaceWord(IEnumerable<KeyPress> keyPressSequence)
        {
            _keyboardEmulator.Send(keyPressSequence);
            var text = Context;
            var end = text.Length;
            while (end > 0 && char.IsWhiteSpace(text[end - 1]))
            {
                end--;
            }

            while (end > 0 && !char.IsWhiteSpace(text[end - 1]))
            {
                end--;
            }

            RemoveLast(_context, text.Length - end);
            _currentVerbatimInput.Clear();
        }

        public void ClearCurrentVerbatimInput()
        {
            _currentVerbatimInput.Clear();
        }

        public void Clear()
        {
            _context.Clear();
            _currentVerbatimInput.Clear();
        }

        /// <summary>
        /// The text before the caret is unknown when the context is empty, so the window does not
        /// ask for a capital there.
        /// </summary>
        public bool ShouldMakeUppercaseOnEmptyContext()
        {
            return false;
        }

        private static void RemoveLast(StringBuilder text, int count)
        {
            count = System.Math.Min(count, text.Length);
            text.Remove(text.Length - count, count);
        }
    }
}
