/*
 * An XML-serializable set of user-defined keys under a UserKeyboardKeys root element. It holds
 * three lists: plain character keys, keys that have a shift character, and keys built from
 * strings.
 */
namespace Tobii.GazeSelection.Keyboard.Model
{
    using System;
    using System.Collections.ObjectModel;
    using System.Xml.Serialization;

    [Serializable]
    [XmlRoot(ElementName = "UserKeyboardKeys")]
    public class UserKeyboardKeysDefinition
    {
        /// <summary>
        /// The lists start empty, so code that reads them never meets null unless a setter assigns
        /// it.
        /// </summary>
        public UserKeyboardKeysDefinition()
        {
            this.CharacterKeys = new Collection<CharacterKeyDefinition>();
            this.CharacterKeysWithShiftCharacter = new Collection<CharacterKeyWithShiftCharacterDefinition>();
            this.CharacterKeysFromStrings = new Collection<CharacterKeyFromStringDefinition>();
        }

        /// <summary>
        /// XmlElement on a collection maps repeated sibling elements straight into the list, with
        /// no wrapping element.
        /// </summary>
        [XmlElement(ElementName = "CharacterKey")]
        public Collection<CharacterKeyDefinition> CharacterKeys { get; set; }

        [XmlElement(ElementName = "CharacterKeyWithShiftCharacter")]
        public Collection<CharacterKeyWithShiftCharacterDefinition> CharacterKeysWithShiftCharacter { get; set; }

        [XmlElement(ElementName = "CharacterKeyFromString")]
        public Collection<CharacterKeyFromStringDefinition> CharacterKeysFromStrings { get; set; }
    }
}
