using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace Tobii.GazeSelection.Common.Settings
{
    /// <summary>
    /// Methods for loading and storing settings from and to file.
    /// </summary>
    public static class SettingsStorageHandler
    {
        internal const string SettingsRootNode = "Settings";
        
        /// <summary>
        /// Legacy default settings file directory name.
        /// </summary>
        public static string LegacyDefaultSettingsFileDirectoryName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Tobii\GazeSelection"); }
        }

        /// <summary>
        /// Default settings file directory name.
        /// </summary>
        public static string DefaultSettingsFileDirectoryName
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"ZalreRia\Gaze Selection"); }
        }

        private static string DefaultSettingsFileName
        {
            get { return Path.Combine(DefaultSettingsFileDirectoryName, @"settings.xml"); }
        }

        private static string LegacyDefaultSettingsFileName
        {
            get { return Path.Combine(LegacyDefaultSettingsFileDirectoryName, @"settings.xml"); }
        }

        /// <summary>
        /// Reads the settings from the specified XML and stores the values in the settings store.
        /// </summary>
        /// <param name="settingsStore"></param>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static SettingsFileParsingErrorReport ReadSettingsFromXml(ISettingsStore settingsStore, string xml)
        {
            // Missing files, I/O and access failures and malformed XML come back as an error
            // report instead of an exception.
            return WrapParsingOperationInReport(
                () =>
                {
                    // The text is encoded as UTF-8 before it reaches the parser.
                    using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml)))
                    using (var reader = XmlReader.Create(stream, CreateReaderSettings()))
                    {
                        var doc = new XPathDocument(reader);
                        return ReadSettingsFromXPathDocument(doc, settingsStore);
                    }
                }
                );
        }

        /// <summary>
        /// Reads the settings from file and stores the values in the settings store.
        /// </summary>
        /// <param name="settingsStore">The settings store.</param>
        /// <param name="settingsFileName">Name of the settings file.</param>
        /// <returns></returns>
        public static SettingsFileParsingErrorReport ReadSettingsFromFile(ISettingsStore settingsStore, string settingsFileName)
        {
            return WrapParsingOperationInReport(
                () =>
                {
                    using (var reader = XmlReader.Create(settingsFileName, CreateReaderSettings()))
                    {
                        var doc = new XPathDocument(reader);
                        return ReadSettingsFromXPathDocument(doc, settingsStore);
                    }
                }
                );
        }

        /// <summary>
        /// Reads the settings from the default settings file and stores them in the settings store.
        /// </summary>
        /// <param name="settingsStore">The settings store.</param>
        /// <returns></returns>
        public static SettingsFileParsingErrorReport ReadSettingsFromFile(ISettingsStore settingsStore)
        {
            // TGS saved the settings file in the legcy folder, check for file in legacy folder
            string folderName = ReadLegacySettingsFile() ? LegacyDefaultSettingsFileName : DefaultSettingsFileName;
            // Reads the legacy file only when the new file is absent and the legacy one exists;
            // saving always goes to the new folder.
            return ReadSettingsFromFile(settingsStore, folderName);
        }

        /// <summary>
        /// Writes the settings in the settings store to the default settings file.
        /// </summary>
        /// <param name="settingsStore">The settings store.</param>
        public static void WriteSettingsToFile(ISettingsStore settingsStore)
        {
            WriteSettingsToFile(settingsStore, DefaultSettingsFileName);
        }

        /// <summary>
        /// Writes the settings in the settings store to the specified settings file.
        /// </summary>
        /// <param name="settingsStore">The settings store.</param>
        /// <param name="settingsFileName">Name of the settings file.</param>
        public static void WriteSettingsToFile(ISettingsStore settingsStore, string settingsFileName)
        {
            try
            {
                CreateDirectoryIfNotExisting(settingsFileName);
                var doc = new XmlDocument();
                var rootNode = doc.CreateElement(SettingsRootNode);
                doc.AppendChild(rootNode);

                // Only settings marked SaveToFile are written, ordered by name so the element
                // order stays stable between saves.
                StoreSettingsInXmlDocument(doc, rootNode, settingsStore, settingsStore.AllStoredSettings.Where(s => s.SaveToFile).OrderBy(x => x.Name));

                // Failures to create the folder or save the file are swallowed, so a failed save
                // leaves the previous file as it was.
                doc.Save(settingsFileName);
            }
            // If writing settings to file fails, just continue without exceptions.
            catch (UnauthorizedAccessException) { }
            catch (IOException) { }
            catch (System.Security.SecurityException) { }
        }
        /// <summary>
        /// Reads the settings from file, combine it with the values in the settings store and writes the result to file.
        /// </summary>
        /// <param name="settingsStore">The settings store.</param>
        public static void SynchronizeSettingsFileWithSettingsStore(ISettingsStore settingsStore)
        {
            SynchronizeSettingsFileWithSettingsStore(settingsStore, DefaultSettingsFileName);
        }

        /// <summary>
        /// Reads the settings from file, combine it with the values in the settings store and writes the result to file.
        /// </summary>
        /// <param name="settingsStore">The settings store.</param>
        /// <param name="fileName">Settings file to be writen to.</param>
        public static void SynchronizeSettingsFileWithSettingsStore(ISettingsStore settingsStore, string fileName)
        {
            var saveFileName = fileName;
            var readFileName = fileName;

            // Only the default file name falls back to the legacy folder; any other path is read
            // and written as given.
            if (fileName.Equals(DefaultSettingsFileName))
            {
                readFileName = ReadLegacySettingsFile() ? LegacyDefaultSettingsFileName : DefaultSettingsFileName;
            }

            // The read result is not checked, so a missing or broken file still leads to a write
            // of the current store values.
            ReadSettingsFromFile(settingsStore, readFileName);

            // Runs after reading so that the path loaded from file is the one checked and
            // redirected before it is saved.
            RedirectKeyboardLanguageFilePath(settingsStore);

            WriteSettingsToFile(settingsStore, saveFileName);
        }

        private static void RedirectKeyboardLanguageFilePath(ISettingsStore settingsStore)
        {
            if (!settingsStore.AllStoredSettings.Contains(GazeSelectionSettings.KeyboardLanguageFilePath))
            {
                return;
            }

            // Only the file name is kept; the folder is rebuilt from the install location below.
            var fileName = Path.GetFileName(settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardLanguageFilePath)) ?? string.Empty;

            string gazeSelectionProgramFilesFolder;
            Paths.TryGetGazeSelectionProgramFilesFolder(out gazeSelectionProgramFilesFolder);

            // Uses the program files folder when it holds the keyboard language folder, otherwise
            // the folder of this assembly.
            var folderName = Directory.Exists(Path.Combine(gazeSelectionProgramFilesFolder,
                                                           settingsStore.GetValueOrDefault(GazeSelectionSettings.DefaultKeyboardLanguageFolderName)))
                                 ? gazeSelectionProgramFilesFolder
                                 : Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? string.Empty;

            // check that file path in settings store file exists, if not use default
            var filePath = Path.Combine(folderName, settingsStore.GetValueOrDefault(GazeSelectionSettings.DefaultKeyboardLanguageFolderName), fileName);
            // A path that does not exist on disk is replaced by the setting's default value.
            var defaultValue = File.Exists(filePath) ? filePath : GazeSelectionSettings.KeyboardLanguageFilePath.DefaultValue.ToString();

            settingsStore.StoreUntypedValueWithoutNotifyingSettingsChanged(GazeSelectionSettings.KeyboardLanguageFilePath,
                                                                           defaultValue);
        }

        private static void CreateDirectoryIfNotExisting(string settingsFileName)
        {
            // Both directory separators count; a name without one throws ArgumentException,
            // which the caller's catch blocks do not handle.
            int lastIndexOfBackslash = settingsFileName.LastIndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar });
            if (lastIndexOfBackslash < 0)
            {
                throw new ArgumentException("A filename including path must be provided as argument.", "settingsFileName");
            }
            string directoryName = settingsFileName.Substring(0, lastIndexOfBackslash);
            if (!Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
        }

        private static void StoreSettingsInXmlDocument(XmlDocument doc, XmlElement settingsRootElement, ISettingsStore settingsStore, IEnumerable<ISetting> settings)
        {
            foreach (var setting in settings)
            {
                var settingElement = doc.CreateElement(setting.Name);
                // Values are converted with the invariant culture, so numbers read back the same
                // on any locale.
                settingElement.InnerText =
                    (string)Convert.ChangeType(settingsStore.GetUntypedValueOrDefault(setting), typeof(string), CultureInfo.InvariantCulture);
                settingsRootElement.AppendChild(settingElement);
            }
        }

        private static XmlReaderSettings CreateReaderSettings()
        {
            // DTDs are ignored, not processed, so a DOCTYPE in the file neither expands entities
            // nor fails the read.
            return new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore };
        }

        private static SettingsFileParsingErrorReport WrapParsingOperationInReport(Func<SettingsFileParsingErrorReport> parseFunc)
        {
            var settingsFileParsingErrorReport = new SettingsFileParsingErrorReport();
            try
            {
                return parseFunc.Invoke();
            }
            catch (FileNotFoundException fileNotFoundException)
            {
                settingsFileParsingErrorReport.SetError(fileNotFoundException);
            }
            catch (IOException ioException)
            {
                settingsFileParsingErrorReport.SetError(ioException);
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                settingsFileParsingErrorReport.SetError(unauthorizedAccessException);
            }
            catch (XmlException xmlException)
            {
                settingsFileParsingErrorReport.SetError(xmlException);
            }
            return settingsFileParsingErrorReport;
        }

        private static SettingsFileParsingErrorReport ReadSettingsFromXPathDocument(XPathDocument doc, ISettingsStore settingsStore)
        {
            var settingsFileParsingErrorReport = new SettingsFileParsingErrorReport();
            var navigator = doc.CreateNavigator();
            var xPathExpression = string.Format(CultureInfo.InvariantCulture, "{0}/*", SettingsRootNode);
            // Only direct children of the Settings root are read; each element name must match a
            // setting name.
            foreach (XPathNavigator node in navigator.Select(xPathExpression))
            {
                var name = node.Name;

                var setting = settingsStore.GetSettingByName(name);
                if (setting == null)
                {
                    // Unknown elements are recorded and skipped; the remaining settings are still
                    // read.
                    settingsFileParsingErrorReport.AddNonExistingSetting(name);
                    continue;
                }
                try
                {
                    // Value returns the text with entity escapes resolved before conversion.
                    var valueAsText = node.Value;

                    var type = setting.Type;

                    // Check if enum type
                    if (type.BaseType != null && type.BaseType.FullName.Equals("System.Enum"))
                    {
                        object enumType = Enum.Parse(type, valueAsText, true);
                        settingsStore.StoreUntypedValueWithoutNotifyingSettingsChanged(setting, enumType);
                    }
                    else
                    {
                        var typedValue = Convert.ChangeType(valueAsText, type, CultureInfo.InvariantCulture);
                        settingsStore.StoreUntypedValueWithoutNotifyingSettingsChanged(setting, typedValue);
                    }
                }
                catch (ArgumentException)
                {
                    // A value that fails to parse is recorded and the stored value for that
                    // setting is left unchanged.
                    settingsFileParsingErrorReport.AddErroneousSetting(name);
                }
                catch (FormatException)
                {
                    settingsFileParsingErrorReport.AddErroneousSetting(name);
                }
                catch (OverflowException)
                {
                    settingsFileParsingErrorReport.AddErroneousSetting(name);
                }
            }
            return settingsFileParsingErrorReport;
        }

        // No legacy settings file if new settings file exists, or neither exists
        private static bool ReadLegacySettingsFile()
        {
            return !File.Exists(DefaultSettingsFileName) && File.Exists(LegacyDefaultSettingsFileName);
        }

    }
}
