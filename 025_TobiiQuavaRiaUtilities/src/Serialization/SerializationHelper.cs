namespace Tobii.QuavaRia.Utilities.Serialization
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Xml;

    /// <summary>
    ///     Reads and writes data contract objects as XML files and strings.
    /// </summary>
    public static class SerializationHelper
    {
        /// <summary>
        ///     Writes the object to the file, creating its folder if needed.
        /// </summary>
        /// <exception cref="SerializationUtilsException">The file could not be written.</exception>
        public static void Serialize<T>(T value, string fileName)
        {
            try
            {
                string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                var settings = new XmlWriterSettings { Indent = true };
                using (var writer = XmlWriter.Create(fileName, settings))
                {
                    CreateSerializer(typeof(T)).WriteObject(writer, value);
                }
            }
            catch (Exception exception)
            {
                if (!IsSerializationFailure(exception))
                {
                    throw;
                }
                throw new SerializationUtilsException("Could not write '" + fileName + "'.", exception);
            }
        }

        /// <summary>
        ///     Reads an object from the file.
        /// </summary>
        /// <exception cref="SerializationUtilsException">The file is missing or broken.</exception>
        public static T Deserialize<T>(string fileName)
        {
            try
            {
                using (var reader = XmlReader.Create(fileName))
                {
                    return (T)CreateSerializer(typeof(T)).ReadObject(reader);
                }
            }
            catch (Exception exception)
            {
                if (!IsSerializationFailure(exception))
                {
                    throw;
                }
                throw new SerializationUtilsException("Could not read '" + fileName + "'.", exception);
            }
        }

        /// <summary>
        ///     The XML of the object's data contract.
        /// </summary>
        public static string ToXml(object value)
        {
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                CreateSerializer(value.GetType()).WriteObject(writer, value);
            }
            return builder.ToString();
        }

        /// <summary>
        ///     Reads an object of the type from the XML of its data contract.
        /// </summary>
        /// <exception cref="SerializationUtilsException">The XML does not hold such an object.</exception>
        public static object FromXml(Type type, string xml)
        {
            try
            {
                using (var reader = XmlReader.Create(new StringReader(xml)))
                {
                    return CreateSerializer(type).ReadObject(reader);
                }
            }
            catch (Exception exception)
            {
                if (!IsSerializationFailure(exception))
                {
                    throw;
                }
                throw new SerializationUtilsException("Could not read an object of type '" + type.FullName + "'.", exception);
            }
        }

        private static DataContractSerializer CreateSerializer(Type type)
        {
            return new DataContractSerializer(type);
        }

        private static bool IsSerializationFailure(Exception exception)
        {
            return exception is IOException || exception is UnauthorizedAccessException ||
                   exception is SerializationException || exception is XmlException ||
                   exception is InvalidCastException || exception is ArgumentException ||
                   exception is NotSupportedException || exception is System.Security.SecurityException;
        }
    }
}
