namespace Tobii.QuavaRia.Utilities.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml;
    using Tobii.QuavaRia.Utilities.Serialization;

    /// <summary>
    ///     The objects of a settings repository, at most one per type. Each object is kept as the
    ///     XML of its data contract under its type's full name, so any data contract type can be
    ///     stored; Find reads it back as the type asked for.
    /// </summary>
    [CollectionDataContract(Name = "Settings", ItemName = "Object", Namespace = "")]
    public class ContainerList : List<ContainerList.Container>
    {
        /// <summary>
        ///     Finds the object of the specified type.
        /// </summary>
        /// <returns>A new copy of the stored object, or null if none is stored.</returns>
        public object Find(Type type)
        {
            Container container = base.Find(item => item.TypeName == type.FullName);
            return container == null || container.Data == null ? null : SerializationHelper.FromXml(type, container.Data.OuterXml);
        }

        /// <summary>
        ///     Adds a copy of the object as it is now. With replace set, an object of the same type
        ///     is replaced; without it, an object of that type already stored is kept.
        /// </summary>
        public void AddObject(object value, bool replace)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            var container = new Container
            {
                TypeName = value.GetType().FullName,
                Data = ToElement(SerializationHelper.ToXml(value))
            };

            int index = FindIndex(item => item.TypeName == container.TypeName);
            if (index < 0)
            {
                Add(container);
            }
            else if (replace)
            {
                this[index] = container;
            }
        }

        private static XmlElement ToElement(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        /// <summary>
        ///     One stored object: its type's full name and its XML.
        /// </summary>
        [DataContract(Namespace = "")]
        public class Container
        {
            [DataMember(Order = 0)]
            public string TypeName { get; set; }

            [DataMember(Order = 1)]
            public XmlElement Data { get; set; }
        }
    }
}
