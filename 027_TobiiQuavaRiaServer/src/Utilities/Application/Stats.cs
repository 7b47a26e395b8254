using System;
using System.Globalization;
using System.IO;
using Tobii.QuavaRia.Common;

namespace Tobii.QuavaRia.Utilities.Application
{
    /// <summary>
    /// Usage statistics of the program, kept while the user allows it: each session's start and
    /// length is added to the program's statistics file in the log folder when the session closes.
    /// </summary>
    public static class Stats
    {
        private static string _applicationName;
        private static DateTime _sessionStart;
        private static bool _isEnabled = true;

        public static void Initialize(string applicationName)
        {
            _applicationName = applicationName;
            _sessionStart = DateTime.UtcNow;
        }

        public static void SetEnabled(bool isEnabled)
        {
            _isEnabled = isEnabled;
        }

        public static void Close()
        {
            if (!_isEnabled || _applicationName == null)
            {
                return;
            }

            try
            {
                Directory.CreateDirectory(PathsAndConstants.ServerLogFolder);
                File.AppendAllText(Path.Combine(PathsAndConstants.ServerLogFolder, _applicationName + ".stats"),
                    string.Format(CultureInfo.InvariantCulture, "{0:o};{1:0}{2}", _sessionStart, (DateTime.UtcNow - _sessionStart).TotalSeconds, Environment.NewLine));
            }
            catch (IOException)
            {
                // Statistics are not worth failing the shutdown for.
            }
            catch (UnauthorizedAccessException)
            {
            }

            _applicationName = null;
        }
    }
}
