/*
 * Describes one keyboard page as a row count plus an ordered key list, in a shape that
 * XmlSerializer can read and write.
 */
namespace Tobii.GazeSelection.Keyboard.Model {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Serialization;
    using Tobii.GazeSelection.StateMachine;

    [Serializable]
    public class KeyboardPageDefinition {
        /// <summary>
        /// Keys starts empty here and the other constructors chain to this one, so they can append
        /// to it without a null check.
        /// </summary>
        public KeyboardPageDefinition() {
            this.Keys = new Collection<KeyboardKeyDefinition>();
        }
        
        public KeyboardPageDefinition(int numberOfRows, params KeyboardKeyDefinition[] keys) : 
                this() {
            this.NumberOfRows = numberOfRows;
            keys.EachDo(delegate(KeyboardKeyDefinition x) {
                        this.Keys.Add(x);
                    });
        }
        
        /// <summary>
        /// ToArray takes a snapshot of the sequence, so later changes to the source don't affect
        /// Keys.
        /// </summary>
        public KeyboardPageDefinition(int numberOfRows, IEnumerable<KeyboardKeyDefinition> keys) : 
                this(numberOfRows, keys.ToArray<KeyboardKeyDefinition>()) {
        }
        
        [XmlAttribute(AttributeName="Rows")]
        public int NumberOfRows {
            get;
            set;
        }
        
        /// <summary>
        /// Each key becomes its own repeated Key element with no wrapping collection element.
        /// </summary>
        [XmlElement(ElementName="Key")]
        public Collection<KeyboardKeyDefinition> Keys {
            get;
            set;
        }
    }
}
