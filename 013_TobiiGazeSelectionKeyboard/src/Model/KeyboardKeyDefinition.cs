/*
 * Holds an XML-serializable key made of a code ("Code") and a display text ("Text"). The text
 * falls back to the code whenever it is null or empty.
 */
using System;
using System.Xml.Serialization;

namespace Tobii.GazeSelection.Keyboard.Model
{
    [Serializable]
    public class KeyboardKeyDefinition
    {
        private string _keyText;

        public KeyboardKeyDefinition()
        {
            KeyText = string.Empty;
            KeyCode = string.Empty;
        }

        /// <summary>
        /// this() first sets both values to empty, and the assignments below then replace them.
        /// </summary>
        public KeyboardKeyDefinition(string keyCode, string keyText) : this()
        {
            KeyText = keyText;
            KeyCode = keyCode;
        }

        /// <summary>
        /// The code doubles as the display text.
        /// </summary>
        public KeyboardKeyDefinition(string keyCode) : this(keyCode, keyCode)
        {
            
        }

        [XmlAttribute(AttributeName = "Code")]
        public string KeyCode { get; set; }

        [XmlAttribute(AttributeName = "Text")]
        public string KeyText
        {
            // A null or empty text reads as KeyCode, so code "Tab" with no text displays "Tab".
            // Because the serializer reads this getter, it writes Code's value as Text.
            get { return !string.IsNullOrEmpty(_keyText) ? _keyText : KeyCode; }
            set { _keyText = value; }
        }
    }
}
