/*
 * Builds the language choices offered to the user. Keyboard layouts come from XML files in a
 * configured folder, and word prediction languages come from language pack folders. Both lists
 * pair a raw name with a display name from GetFriendlyName, which turns a culture code into a
 * capitalized native name, and both are sorted by that display name. The queries are deferred, so
 * the disk is read again each time a result is enumerated.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.Logging;
using Tobii.GazeSelection.Taskbar.ViewModels;
using Directory = System.IO.Directory;

namespace Tobii.GazeSelection.Taskbar.Model
{
    public static class KeyboardLanguageProvider
    {
        public static IEnumerable<KeyboardLanguageSelectionViewModel> GetAvailableKeyboardLanguages(ISettingsStore settingsStore)
        {
            string programFilesFolder;
            Paths.TryGetGazeSelectionProgramFilesFolder(out programFilesFolder);

            // Prefer the keyboard folder under the program files folder; if it does not exist
            // there, look for it next to the running assembly.
            var baseFolder = !Directory.Exists(Path.Combine(programFilesFolder, settingsStore.GetValueOrDefault(GazeSelectionSettings.DefaultKeyboardLanguageFolderName))) ?
                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty :
                    programFilesFolder;

            var keyboardPath = Path.Combine(baseFolder, settingsStore.GetValueOrDefault(GazeSelectionSettings.DefaultKeyboardLanguageFolderName));

            var fileSearchPattern = string.Format(CultureInfo.InvariantCulture, "*.{0}", settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardLanguageFileExtension));

            // Files that fail to parse as XML are dropped. The display name falls back from the
            // culture name to the Keyboard element's Language attribute and then to the file name.
            // Because GetFriendlyName returns the raw name when the culture is unknown, the later
            // fallbacks apply only when it yields an empty string.
            return
                from file in Directory.EnumerateFiles(keyboardPath, fileSearchPattern)
                where File.Exists(file) && ValidateXmlFile(file)
                select new { name = Path.GetFileNameWithoutExtension(file), path = file } into f
                select new { f, friendlyName = GetFriendlyName(f.name) } into f2
                select new { f2, languageAttributeFromFile = GetLanguageAttributeFromFile(f2.f.path) } into f3
                select new { f3, friendlyNameOrFallback = !string.IsNullOrEmpty(f3.f2.friendlyName) ? f3.f2.friendlyName : !string.IsNullOrEmpty(f3.languageAttributeFromFile) ? f3.languageAttributeFromFile : f3.f2.f.name } into f4
                orderby f4.friendlyNameOrFallback
                select new KeyboardLanguageSelectionViewModel(f4.f3.f2.f.name, f4.friendlyNameOrFallback, f4.f3.f2.f.path);
        }

        public static IEnumerable<KeyboardLanguageSelectionViewModel> GetAvailablePredictionLanguages()
        {
            return
                from folder in Directory.EnumerateDirectories(Paths.WordPredictionLanguagePacksFolder).Where(path => path.Contains('_') || path.Contains('-'))
                select new { name = new DirectoryInfo(folder).Name, path = folder } into f
                select new { f, friendlyName = GetFriendlyName(f.name) } into f1
                orderby f1.friendlyName
                select new KeyboardLanguageSelectionViewModel(f1.f.name, f1.friendlyName, f1.f.path);
        }

        private static string GetLanguageAttributeFromFile(string path)
        {
            // A null resolver keeps the loader from fetching external DTDs or entities.
            var xmlDocument = new XmlDocument { XmlResolver = null };
            xmlDocument.Load(path);

            // Selects the root element only when it is named Keyboard; any other root yields null.
            var firstNode = xmlDocument.SelectSingleNode("Keyboard");

            if (firstNode == null)
            {
                return null;
            }

            if (firstNode.Attributes == null)
            {
                return null;
            }

            var languageAttribute = firstNode.Attributes["Language"];
            return languageAttribute == null ? null : languageAttribute.Value;
        }

        /// <summary>
        /// Only XML parse errors count as invalid; I/O errors from Load propagate to the caller.
        /// </summary>
        private static bool ValidateXmlFile(string path)
        {
            var xmlDocument = new XmlDocument { XmlResolver = null };
            try
            {
                xmlDocument.Load(path);
            }
            catch (XmlException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: en_US becomes en-US, whose native name English (United States) is split before
        /// the parenthesis into English, a newline, then (United States).
        /// </summary>
        private static string GetFriendlyName(string language)
        {
            try
            {
                var nativeName = CultureInfo.CreateSpecificCulture(language.Replace('_', '-')).NativeName;
                var friendlyName = string.Concat(Char.ToUpper(nativeName[0], CultureInfo.InvariantCulture), nativeName.Substring(1));

                if (friendlyName.Contains(" alfabetización"))
                {
                    friendlyName = friendlyName.Replace(" alfabetización", string.Empty);
                }

                // es_LA gets a fixed label, overriding whatever the culture lookup produced.
                if (language.Equals("es_LA"))
                {
                    friendlyName = "Español (Latin America)";
                }

                // Requiring an index greater than zero leaves names that start with a parenthesis
                // unsplit.
                if (friendlyName.IndexOf('(') > 0)
                {
                    var replacementString = string.Format(CultureInfo.InvariantCulture, "{0}(", Environment.NewLine);
                    return friendlyName.Replace(" (", replacementString);
                }

                return friendlyName;
            }
            catch (CultureNotFoundException)
            {
                // An unknown culture code is logged and shown as the raw code.
                Log.Warn(string.Format(CultureInfo.InvariantCulture, "Could not find culture of '{0}' language", language));
                return language;
            }
        }
    }
}
