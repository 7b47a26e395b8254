/*
 * Holds an XML-serializable pairing of a key code (attribute "Code") with a whole character string
 * (attribute "String"). It offers no single-char view of that string.
 */
using System;
using System.Xml.Serialization;

namespace Tobii.GazeSelection.Keyboard.Model
{
    [Serializable]
    public class CharacterKeyFromStringDefinition
    {
        /// <summary>
        /// XmlSerializer needs this parameterless constructor. Both properties start empty, so
        /// attributes that are never set read as empty rather than null.
        /// </summary>
        public CharacterKeyFromStringDefinition()
        {
            KeyCode = string.Empty;
            CharacterString = String.Empty;
        }

        public CharacterKeyFromStringDefinition(string keyCode, string characters)
        {
            KeyCode = keyCode;
            CharacterString = characters;
        }

        [XmlAttribute(AttributeName = "Code")]
        public string KeyCode { get; set; }

        [XmlAttribute(AttributeName = "String")]
        public string CharacterString { get; set; }
    }
}
