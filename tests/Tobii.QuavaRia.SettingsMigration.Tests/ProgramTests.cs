using System;
using System.Diagnostics;
using System.IO;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Server.Settings;
using Tobii.QuavaRia.Utilities.Settings;
using Xunit;

namespace Tobii.QuavaRia.SettingsMigration.Tests
{
    /// <summary>
    /// Runs the migration program as the user does, on settings folders made below the common
    /// application data folder (under Mono with MONO_IOMAP=all, so its Windows paths map to
    /// folders). Folders that exist before a test are never touched.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private static readonly string CommonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        private readonly string _version1 = Path.Combine(CommonData, "Tobii", "Tobii Eye Control Suite");
        private readonly string _version2 = Path.Combine(CommonData, "Tobii", "Tobii Eye Control Suite 2");
        private readonly string _version3 = Path.Combine(CommonData, "Tobii Peltemex", "Gaze Interaction");

        public ProgramTests()
        {
            foreach (var folder in new[] { _version1, _version2, _version3 })
            {
                if (Directory.Exists(folder))
                    throw new InvalidOperationException("Settings of an installation exist in '" + folder + "'; the migration tests do not run over them.");
            }
        }

        public void Dispose()
        {
            foreach (var folder in new[] { _version1, _version2, _version3 })
            {
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
                string parent = Path.GetDirectoryName(folder);
                if (Directory.Exists(parent) && Directory.GetFileSystemEntries(parent).Length == 0)
                    Directory.Delete(parent);
            }
        }

        private static int RunMigration()
        {
            string program = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tobii.QuavaRia.SettingsMigration.exe");
            bool onMono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(onMono ? "mono" : program, onMono ? "\"" + program + "\"" : "")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void Version2FolderIsCopiedAndNotOverwrittenLater()
        {
            Write(Path.Combine(_version2, "Server", "Settings", "ServerSettings.xml"), "<Settings />");
            Write(Path.Combine(_version2, "Server", "Calibration", "Anna.cal"), "calibration");

            Assert.Equal(0x01, RunMigration());
            Assert.Equal("calibration", File.ReadAllText(Path.Combine(_version3, "Server", "Calibration", "Anna.cal")));
            Assert.True(File.Exists(Path.Combine(_version3, "Server", "Settings", "ServerSettings.xml")));

            Assert.Equal(0x04, RunMigration());
        }

        [Fact]
        public void Version1ProfilesCalibrationFileIsCopiedUnderTheProfilesName()
        {
            Write(Path.Combine(_version1, "Server", "Settings", "Settings.xml"),
                "<Settings><ServerSettings><UserProfiles><UserProfile><Name>Anna</Name><ProfileData>" +
                "<CalibrationFilename>Anna.cal</CalibrationFilename></ProfileData></UserProfile></UserProfiles></ServerSettings></Settings>");
            Write(Path.Combine(_version1, "Server", "Calibration", "Anna.cal"), "calibration");

            Assert.Equal(0x01, RunMigration());
            var profiles = new UserProfileManager(new SettingsRepository(Path.Combine(_version3, "Server", "Settings", "UserProfiles.xml")), new ErrorReportingService());
            Assert.Equal("Anna.cal", profiles.GetUserProfile("Anna").GetSettings().CalibrationFileName);
            Assert.Equal("calibration", File.ReadAllText(Path.Combine(_version3, "Server", "Calibration", "Anna.cal")));
        }

        [Fact]
        public void MissingOrBrokenLegacySettingsAreRefused()
        {
            Assert.Equal(0x02, RunMigration());

            Write(Path.Combine(_version1, "Server", "Settings", "Settings.xml"), "<Settings><ServerSettings>");
            Assert.Equal(0x08, RunMigration());
            Assert.False(Directory.Exists(_version3));
        }
    }
}
