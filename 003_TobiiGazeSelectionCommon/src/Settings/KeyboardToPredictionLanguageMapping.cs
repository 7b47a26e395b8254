using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Common.Settings
{
    /// <summary>
    /// Maps a keyboard file with a word prediction language.
    /// </summary>
    public class KeyboardToPredictionLanguageMapping
    {
        private static readonly ISettingsStore SettingsStore = Tobii.GazeSelection.Common.Settings.SettingsStore.Instance;

        private Dictionary<string, string> _mapping;

        public string MappingAsString
        {
            get
            {
                // Writes pairs in "keyboard=language;" form, the same form the setting is parsed
                // from, so the output can be stored back.
                return Mapping.Aggregate(new StringBuilder(), (stringBuilder, keyValuePair) => stringBuilder.AppendFormat("{0}={1};", keyValuePair.Key, keyValuePair.Value), stringBuilder => stringBuilder.ToString());
            }
        }

        private Dictionary<string, string> Mapping
        {
            get
            {
                // The setting is parsed once; later changes to the stored setting are not seen by
                // this instance.
                if (_mapping == null)
                {
                    _mapping = new Dictionary<string, string>();

                    var mappings = (SettingsStore.GetValueOrDefault<string>(GazeSelectionSettings.KeyboardLanguageToWordPredictionLanguageMapping) ?? string.Empty).Split(';');
                    foreach (var keyValuePair in mappings)
                    {
                        var kvs = keyValuePair.Split('=');
                        // Entries without exactly one '=' are silently dropped, as is the empty
                        // entry after a trailing ';'.
                        if (kvs.Length == 2)
                        {
                            var keyboardFileName = kvs[0];
                            var predictionLanguageCode = kvs[1];
                            AddLanguageMapping(keyboardFileName, predictionLanguageCode, _mapping);
                        }
                    }
                }

                return _mapping;
            }
        }

        /// <summary>
        /// Retrieval of the word prediction language for the current keyboard file.
        /// </summary>
        /// <returns>String value if a corresponding prediction language exists for this keyboard layout else null.</returns>
        public string GetPredictionLanguage()
        {
            var keyboardFilePath = SettingsStore.GetValueOrDefault<string>(GazeSelectionSettings.KeyboardLanguageFilePath);
            return GetPredictionLanguage(keyboardFilePath);
        }

        /// <summary>
        /// Retrieval of the word prediction language for a specified keyboard layout.
        /// </summary>
        /// <param name="keyboardFilePath">Path of the keyboard layout file for which the prediction language should be found</param>
        /// <returns>String value if a corresponding prediction language exists for this keyboard layout else null.</returns>
        public string GetPredictionLanguage(string keyboardFilePath)
        {
            // A null path goes straight to the system input language, which can be string.Empty
            // and has '-' replaced like any other prediction language code.
            if (keyboardFilePath == null)
            {
                return GetValidPredictionLanaugeCode(GetSystemDefaultInputLanguage());
            }

            string predictionLanguage;
            // Keys are file names without directory or extension, so layout files with the same
            // name in different folders share one mapping.
            if (!Mapping.TryGetValue(GetKeyboardNameFromFile(keyboardFilePath), out predictionLanguage))
            {
                predictionLanguage = GetDefaultInputLanguage(keyboardFilePath);
            }

            return GetValidPredictionLanaugeCode(predictionLanguage);
        }

        /// <summary>
        /// Add a new or replace existing keyboard layout to prediction language mapping.
        /// </summary>
        /// <param name="keyboardFilePath">Filepath for the keyboard layout file</param>
        /// <param name="predictionLanguage">Language code from the prediction language pack for this keyboard layout</param>
        public void AddLanguageMapping(string keyboardFilePath, string predictionLanguage)
        {
            // A missing file is only logged; the mapping is still added.
            if (!File.Exists(keyboardFilePath))
            {
                Log.Warn("Could not find keyboard file path '" + keyboardFilePath + "' for layout to prediction language mapping");
            }

            AddLanguageMapping(GetKeyboardNameFromFile(keyboardFilePath), predictionLanguage, Mapping);
        }

        private static void AddLanguageMapping(string keyboardLanguageCode, string predictionLanguageCode, Dictionary<string, string> mapping)
        {
            // Adding again under the same key replaces the old value, so the last entry in the
            // setting wins.
            if (mapping.ContainsKey(keyboardLanguageCode))
            {
                mapping[keyboardLanguageCode] = predictionLanguageCode;
            }
            else
            {
                mapping.Add(keyboardLanguageCode, predictionLanguageCode);
            }
        }

        private static string GetValidPredictionLanaugeCode(string predictionLanguageCode)
        {
            //A keyboard layout mapped to 'zh-CN' should be changed to 'zh_CN'
            if (predictionLanguageCode == null)
            {
                return null;
            }

            // Only hyphens are replaced, e.g. "zh-CN" becomes "zh_CN", which is the form the
            // language pack folders use.
            return predictionLanguageCode.Replace('-', '_');
        }

        private static string GetDefaultInputLanguage(string keyboardFilePath)
        {
            if (!File.Exists(keyboardFilePath))
            {
                return GetSystemDefaultInputLanguage();
            }

            var doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(keyboardFilePath);
            // The root element must be named "Keyboard"; any other root returns null, unlike a
            // missing attribute, which falls back to the system language.
            var keyboardNode = doc.SelectSingleNode("Keyboard");
            if (keyboardNode == null)
            {
                return null;
            }

            if (keyboardNode.Attributes == null || keyboardNode.Attributes["DefaultPredictionLanguage"] == null)
            {
                return GetSystemDefaultInputLanguage();
            }

            return keyboardNode.Attributes["DefaultPredictionLanguage"].Value;
        }

        private static string GetSystemDefaultInputLanguage()
        {
            var inputLanguage = InputLanguage.DefaultInputLanguage.Culture;
            var currentDirectory = Paths.WordPredictionLanguagePacksFolder;
            bool exist;
            // Walks up the culture chain, e.g. en-US then en, until a language pack folder exists;
            // the invariant culture ends the walk.
            while (!inputLanguage.Equals(CultureInfo.InvariantCulture))
            {
                exist = Directory.Exists(Path.Combine(currentDirectory, GetValidPredictionLanaugeCode(inputLanguage.Name)));

                if (exist)
                {
                    return inputLanguage.Name;
                }

                inputLanguage = inputLanguage.Parent;
            }

            // Empty string, not null, means no installed pack matched any parent of the default
            // input language.
            return string.Empty;
        }

        private static string GetKeyboardNameFromFile(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }
    }
}
