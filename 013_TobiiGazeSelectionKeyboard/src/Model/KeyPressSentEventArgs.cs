/*
 * Carries a sequence of key presses for a send event, plus an optional character that marks the
 * event as a character event.
 */
namespace Tobii.GazeSelection.Keyboard.Model
{
    using System;
    using System.Collections.Generic;
    using Common.Keyboard;

    public class KeyPressSentEventArgs : EventArgs
    {
        private string _character;

        public KeyPressSentEventArgs(IEnumerable<KeyPress> keyPressSequence)
        {
            this.KeyPressSequence = keyPressSequence;
        }

        /// <summary>
        /// A single press is wrapped in a one-element array, so handlers always read a sequence.
        /// </summary>
        public KeyPressSentEventArgs(KeyPress keyPress)
        {
            this.KeyPressSequence = new[] { keyPress };
        }

        public IEnumerable<KeyPress> KeyPressSequence { get; private set; }

        public string Character
        {
            get { return this._character; }
            // Setting Character, even to null, sets IsCharacter to true; nothing resets it to
            // false.
            set 
            {
                this._character = value;
                this.IsCharacter = true;
            }
        }

        public bool IsCharacter { get; private set; }
    }
}
