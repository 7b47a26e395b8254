/*
 * Describes a keyboard layout as XML root "Keyboard", with language, revision, culture code and
 * on-key output attributes plus a list of Page elements. The constructors allow the same structure
 * to be built in code.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Keyboard.Model
{
    [Serializable]
    [XmlRoot(ElementName = "Keyboard")]
    public class KeyboardLayoutDefinition
    {
        /// <summary>
        /// Pages starts as an empty collection so adding pages works straight away. Revision and
        /// CultureCode stay null here.
        /// </summary>
        public KeyboardLayoutDefinition()
        {
            Language = String.Empty;
            Pages = new Collection<KeyboardPageDefinition>();
            OnKeyOutput = String.Empty;
        }

        
        public KeyboardLayoutDefinition(string language, string revision, params KeyboardPageDefinition[] pages)
            : this()
        {
            Language = language;
            Revision = revision;
            pages.EachDo(x => Pages.Add(x));
        }

        /// <summary>
        /// This overload sets Revision to an empty string and turns the page sequence into an array
        /// before passing it on.
        /// </summary>
        public KeyboardLayoutDefinition(string language, IEnumerable<KeyboardPageDefinition> pages)
            : this(language, string.Empty, pages.ToArray())
        {
        }

        [XmlAttribute]
        public string Language { get; set; }

        [XmlAttribute]
        public string Revision { get; set; }

        [XmlAttribute]
        public string CultureCode { get; set; }

        [XmlAttribute]
        public string OnKeyOutput { get; set; }

        /// <summary>
        /// XmlElement on a collection writes each page as a repeated Page element directly under
        /// Keyboard, with no wrapper element.
        /// </summary>
        [XmlElement(ElementName = "Page")]
        public Collection<KeyboardPageDefinition> Pages { get; set; }
    }
}
