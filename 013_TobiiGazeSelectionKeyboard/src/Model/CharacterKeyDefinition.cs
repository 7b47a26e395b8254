/*
 * Holds an XML-serializable key definition that pairs a "Code" attribute with a "Character"
 * attribute stored as a string. The Character property exposes that string as a single char.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Tobii.GazeSelection.Keyboard.Model
{
    [Serializable]
    public class CharacterKeyDefinition
    {
        public CharacterKeyDefinition()
        {
            KeyCode = String.Empty;
            CharacterAsString = String.Empty;
        }

        public CharacterKeyDefinition(string keyCode, string character)
        {
            KeyCode = keyCode;

            CharacterAsString = character;
        }


        public char Character
        {
            // Only the first character counts, so "ab" reads as 'a'. A null or empty string reads
            // as '\0'.
            get { return String.IsNullOrEmpty(CharacterAsString) ? '\0' : CharacterAsString[0]; }
            set { CharacterAsString = value.ToString(CultureInfo.InvariantCulture); }
        }

        [XmlAttribute(AttributeName = "Code")]
        public string KeyCode { get; set; }

        [XmlAttribute(AttributeName = "Character")]
        public string CharacterAsString { get; set; }
    }
}
