/*
 * Holds an XML-serializable key with an unshifted and a shifted character. Both are stored as
 * string attributes and exposed as chars by taking the first character, with '\0' for a null or
 * empty string.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Tobii.GazeSelection.Keyboard.Model
{
    [Serializable]
    public class CharacterKeyWithShiftCharacterDefinition
    {
        /// <summary>
        /// Both strings start empty, so both char properties read '\0' until a value is set.
        /// </summary>
        public CharacterKeyWithShiftCharacterDefinition()
        {
            KeyCode = String.Empty;
            NoShiftCharacterAsString = String.Empty;
            ShiftCharacterAsAsString = String.Empty;
        }

        /// <summary>
        /// The strings are stored exactly as given. Null is accepted and reads as '\0' through the
        /// char properties.
        /// </summary>
        public CharacterKeyWithShiftCharacterDefinition(string keyCode, string noShiftCharacter, string shiftCharacter)
        {
            KeyCode = keyCode;
            NoShiftCharacterAsString = noShiftCharacter;
            ShiftCharacterAsAsString = shiftCharacter;
        }


        public char NoShiftCharacter
        {
            get { return String.IsNullOrEmpty(NoShiftCharacterAsString) ? '\0' : NoShiftCharacterAsString[0]; }
            set { NoShiftCharacterAsString = value.ToString(CultureInfo.InvariantCulture); }
        }

        public char ShiftCharacter
        {
            get { return String.IsNullOrEmpty(ShiftCharacterAsAsString) ? '\0' : ShiftCharacterAsAsString[0]; }
            // The char is written as a one-character string using the invariant culture, so
            // reading the getter afterwards returns the same char.
            set { ShiftCharacterAsAsString = value.ToString(CultureInfo.InvariantCulture); }
        }

        [XmlAttribute(AttributeName = "Code")]
        public string KeyCode { get; set; }

        [XmlAttribute(AttributeName = "NoShiftCharacter")]
        public string NoShiftCharacterAsString { get; set; }

        /// <summary>
        /// The XML attribute name is fixed here, so renaming the property does not change the
        /// serialized format.
        /// </summary>
        [XmlAttribute(AttributeName = "ShiftCharacter")]
        public string ShiftCharacterAsAsString { get; set; }
    }
}
