/*
 * Loads a version 1 settings XML stream into an XPath document and extracts the eye tracker
 * settings, server settings and each named user profile into objects holding raw strings. Parse is
 * the only way to build an instance; the constructor fills all three parts in one pass and the
 * getters then expose them. Sections missing from the XML leave their objects with all properties
 * null.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace Tobii.QuavaRia.SettingsMigration.Version1
{
    /// <summary>
    /// Parses version 1.x settings files.
    /// </summary>
    public class SettingsParser
    {
        private readonly EyeTrackerSettings _eyeTrackerSettings = new EyeTrackerSettings();
        private readonly ServerSettings _serverSettings = new ServerSettings();
        private readonly Dictionary<string, UserProfile> _userProfiles = new Dictionary<string, UserProfile>();

        /// <summary>
        /// Parses version 1.x settings files
        /// </summary>
        /// <param name="stream">Stream to read XML data from.</param>
        /// <returns>A SettingsParser instance.</returns>
        public static SettingsParser Parse(Stream stream)
        {
            // Fragment conformance lets the reader accept XML without a single root element, such
            // as several top-level elements side by side.
            var readerSettings = new XmlReaderSettings {
                ConformanceLevel = ConformanceLevel.Fragment
            };

            using (var reader = XmlReader.Create(stream, readerSettings))
            {
                return new SettingsParser(new XPathDocument(reader));
            }
        }

        private SettingsParser(XPathDocument document)
        {
            XPathNavigator navigator = document.CreateNavigator();

            // The descendant axis finds the first EyeTrackerSettings element at any depth; if none
            // exists the object stays uninitialized.
            XPathNavigator eyeTrackerSettings = navigator.SelectSingleNode("//EyeTrackerSettings");
            if (eyeTrackerSettings != null)
            {
                _eyeTrackerSettings.Initialize(eyeTrackerSettings);
            }

            XPathNavigator serverSettings = navigator.SelectSingleNode("//ServerSettings");
            if (serverSettings != null)
            {
                _serverSettings.Initialize(serverSettings);
            }

            XPathNodeIterator userProfiles = navigator.Select("//ServerSettings/UserProfiles/UserProfile");
            while (userProfiles.MoveNext())
            {
                string userProfileName = userProfiles.Current.GetFirstOrDefault("./Name/text()");
                // Profiles with a missing or empty Name are skipped; a repeated name makes
                // Dictionary.Add throw ArgumentException, which fails the whole parse.
                if (!string.IsNullOrEmpty(userProfileName))
                {
                    var userProfile = new UserProfile();
                    userProfile.Initialize(userProfiles.Current);

                    _userProfiles.Add(userProfileName, userProfile);
                }
            }
        }

        /// <summary>
        /// Eye tracker settings.
        /// </summary>
        public EyeTrackerSettings EyetrackerSettings { get {return _eyeTrackerSettings;} }

        /// <summary>
        /// Server settings
        /// </summary>
        public ServerSettings ServerSettings { get { return _serverSettings; } }

        /// <summary>
        /// All user profile settings within the data set.
        /// </summary>
        public IDictionary<string, UserProfile> UserProfiles { get { return _userProfiles; } }
    }
}
