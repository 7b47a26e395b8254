using System.Globalization;

namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Defines character key for the keyboard.
    /// </summary>
    public sealed class CharacterKey
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterKey"/> class.
        /// </summary>
        /// <param name="characterLowercase">The regular character that this key outputs.</param>
        /// <param name="characterUppercase">The uppercase character that this key is outputs.</param>
        public CharacterKey(char characterLowercase, char characterUppercase) 
        {
            // Chars are stored as strings so the single-character and multi-character constructors
            // share the same properties and sequence code.
            Character = characterLowercase.ToString(CultureInfo.InvariantCulture);
            CharacterUppercase = characterUppercase.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterKey"/> class.
        /// </summary>
        /// <param name="character">The character that this key outputs.</param>
        public CharacterKey(char character) : this(character, character)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="CharacterKey"/> class.
        /// </summary>
        /// <param name="keyCharacters">Set of character the key outputs.</param>
        public CharacterKey(string keyCharacters) : this(keyCharacters, keyCharacters)
        {

        }

        /// <summary>
        /// Initializes a new instance of <see cref="CharacterKey"/> class.
        /// </summary>
        /// <param name="keyCharactersLowercase">Set of characters this key outputs as lowercase characters.</param>
        /// <param name="keyCharactersUppercase">Set of characters this key output when uppercase characters are selected.</param>
        public CharacterKey(string keyCharactersLowercase, string keyCharactersUppercase)
        {
            // Lowercase and uppercase strings may differ in length; each is converted to key
            // presses independently.
            Character = keyCharactersLowercase;
            CharacterUppercase = keyCharactersUppercase;
        }
        
        /// <summary>
        /// Gets <see cref="string"/> key pressed sequence.
        /// </summary>
        public string Character { get; private set; }

        /// <summary>
        /// Gets <see cref="string"/> key pressed sequence for the case whenever Caps Lock or Shift key is pressed.
        /// </summary>
        public string CharacterUppercase { get; private set; }

        /// <summary>
        /// Gets array of key press events to emulate output from this key.
        /// </summary>
        /// <returns>Array of <see cref="KeyPress"/>.</returns>
        public KeyPress[] GetKeyPressSequence()
        {
            // The sequence is rebuilt on every call because KeyPressFactory reads the foreground
            // window's keyboard layout at call time.
            return KeyPressFactory.ToKeyPressSequence(Character);
        }

        /// <summary>
        /// Gets array of key press events to emulate output from this key whenever Caps Lock or Shift is pressed.
        /// </summary>
        /// <returns>Array of <see cref="KeyPress"/></returns>
        public KeyPress[] GetUppercaseKeyPressSequence()
        {
            // Uses the same layout lookup as the lowercase sequence, so the result can change if
            // the active window changes.
            return KeyPressFactory.ToKeyPressSequence(CharacterUppercase);
        }
    }
}
