/*
 * Collects the outcome of parsing a settings file: names of settings that failed, names that are
 * unknown, and one exception. Any recorded problem clears the success flag.
 */
using System;
using System.Collections.Generic;

namespace Tobii.GazeSelection.Common.Settings
{
    public class SettingsFileParsingErrorReport
    {
        private Exception _error;

        private readonly List<string> _erroneousSettings = new List<string>();
        private readonly List<string> _nonExistingSettings = new List<string>();

        public SettingsFileParsingErrorReport()
        {
            // Nothing sets the flag back to true, so it stays false after the first recorded
            // problem.
            SettingsParsedWithNoErrors = true;
        }

        public bool SettingsParsedWithNoErrors { get; private set; }

        /// <summary>
        /// Returns the live list, not a copy, so later additions show up and duplicates are kept.
        /// </summary>
        public IEnumerable<string> ErroneousSettings
        {
            get { return _erroneousSettings; }
        }

        public IEnumerable<string> NonExistingSettings
        {
            get { return _nonExistingSettings; }
        }

        public Exception Error
        {
            get { return _error; }
        }

        public void AddErroneousSetting(string settingName)
        {
            _erroneousSettings.Add(settingName);
            SettingsParsedWithNoErrors = false;
        }

        public void AddNonExistingSetting(string settingName)
        {
            _nonExistingSettings.Add(settingName);
            SettingsParsedWithNoErrors = false;
        }

        /// <summary>
        /// A later call replaces the earlier exception.
        /// </summary>
        public void SetError(Exception exception)
        {
            _error = exception;
            SettingsParsedWithNoErrors = false;
        }
    }
}
