/*
 * Copies settings parsed from a version 1 file into the current settings stores: eye tracker and
 * server settings through the settings provider, and each named user profile through the profile
 * manager, which also triggers the calibration file copies. Every version 1 value arrives as a
 * string, and small Set helpers parse it and call a setter lambda only on success, so a missing or
 * malformed value leaves whatever the target object already held. Grouped settings are built as
 * fresh objects and attached only when at least one of their values parsed. Errors from the stores
 * propagate to the caller, while a calibration copy that fails with InvalidOperationException is
 * only left unrecorded.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Forms;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.SettingsMigration.Version1;
using Tobii.QuavaRia.Server;

namespace Tobii.QuavaRia.SettingsMigration
{
    /// <summary>
    /// This class performs the migration from version 1 settings format to version 2.x.
    /// </summary>
    public static class Migration
    {
        /// <summary>
        /// Migrate settings from version 1.x to version 2.x
        /// </summary>
        /// <param name="parser">The version 1.x settings to migrate</param>
        /// <param name="settingsProvider">Settings provider for the new settings format.</param>
        /// <param name="userProfileManager">User profile manager for the new settings format.</param>
        /// <param name="calibrationFileMigrator">Calibration file migrator for the new settings format.</param>
        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Simple copying of settings creates cyclomatic complexity for no reason.")]
        public static void MigrateSettings(
            SettingsParser parser,
            IProvideSettings settingsProvider,
            IManageUserProfileCollection userProfileManager,
            ICalibrationFileMigrator calibrationFileMigrator)
        {
            // Eye tracker and server settings are each read from the provider, changed and written
            // back with Update before any profile is touched; parser must not be null, as its
            // members are read directly.
            MigrateEyetrackerSettings(parser.EyetrackerSettings, settingsProvider);
            MigrateServerSettings(parser.ServerSettings, settingsProvider);
            foreach (string key in parser.UserProfiles.Keys)
            {
                MigrateUserProfile(key, parser.UserProfiles[key], userProfileManager, calibrationFileMigrator);
            }

            // The current profile name is set last, after the loop has added every named version 1
            // profile, so a name that matches one of them refers to a profile that now exists; a
            // null name leaves the current selection unchanged.
            SetString(parser.ServerSettings.CurrentUserProfileName, x => userProfileManager.CurrentUserProfileName = x);
        }

        private static void MigrateEyetrackerSettings(
            Version1.EyeTrackerSettings source,
            IProvideSettings settingsProvider)
        {
            // Starting from the stored settings object means fields with no usable version 1 value
            // keep their present values when Update writes the object back.
            Common.Settings.EyeTrackerSettings target = settingsProvider.GetEyeTrackerSettings();

            SetString(source.Address, x => target.Address = x);
            SetBoolean(source.UseTrackerDetection, x => target.UseTrackerDetection = x);

            settingsProvider.Update(target);
        }

        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Simple copying of settings creates cyclomatic complexity for no reason.")]
        private static void MigrateServerSettings(
            Version1.ServerSettings source,
            IProvideSettings settingsProvider)
        {
            Common.Settings.ServerSettings target = settingsProvider.GetServerSettings();

            SetString(source.Culture, x => target.CurrentCultureString = x);
            SetBoolean(source.IsEyeTrackingEngineDisabled, x => target.DisableEyeTrackingEngine = x);
            SetBoolean(source.IsMouseEngineDisabled, x => target.DisableMouseEngine = x);
            SetBoolean(source.MouseEngineAlwaysUsesSwitch, x => target.MouseEngineAlwaysUsesSwitch = x);

            // The version 1 enabled flag and key are merged into a new SwitchKeyActivation, which
            // replaces the target's only when at least one of them parsed. If only the key parses,
            // IsEnabled keeps the new object's default rather than the previously stored value.
            // Keys is parsed by name, so a value such as F12 maps to that key.
            bool isSwitchKeyActivationDefined = false;
            var switchKeyActivation = new SwitchKeyActivation();
            SetBoolean(source.IsSwitchKeyActivationEnabled, x =>
            {
                switchKeyActivation.IsEnabled = x;
                isSwitchKeyActivationDefined = true;
            });
            SetEnum<Keys>(source.SwitchKeyActivationKey, x =>
            {
                switchKeyActivation.Key = x;
                isSwitchKeyActivationDefined = true;
            });

            if (isSwitchKeyActivationDefined)
            {
                target.SwitchKeyActivation = switchKeyActivation;
            }

            settingsProvider.Update(target);
        }

        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Simple copying of settings creates cyclomatic complexity for no reason.")]
        private static void MigrateUserProfile(
            string userProfileName,
            Version1.UserProfile userProfile,
            IManageUserProfileCollection userProfileManager,
            ICalibrationFileMigrator calibrationFileMigrator)
        {
            // A profile absent from the manager is created first, with null as the second
            // argument, so GetUserProfile below can find the name; profiles that already exist are
            // updated rather than added again.
            if (!userProfileManager.UserProfileNames.Contains(userProfileName))
            {
                userProfileManager.AddUserProfile(userProfileName, null);
            }
            IManageUserProfile userProfileSettings = userProfileManager.GetUserProfile(userProfileName);
            Common.Settings.UserProfile target = userProfileSettings.GetSettings();

            SetEnum<TrackedEye>(userProfile.ActiveEye, x => target.TrackedEye = x);

            // The file name is stored only when the copy did not raise InvalidOperationException,
            // which the migrator throws for access, path and I/O errors. When the file is simply
            // absent from the version 1 folder the migrator returns without copying, so the name
            // is still stored. Other exception types are not caught and abort the whole migration.
            if (userProfile.CalibrationFilename != null)
            {
                try
                {
                    calibrationFileMigrator.Migrate(userProfile.CalibrationFilename);
                    target.CalibrationFileName = userProfile.CalibrationFilename;
                }

                catch (InvalidOperationException)
                {
                    // if we receive an invalid operation, then we did not successfully migrate calibration data
                    // so don't store the calibration file as we don't have it
                }
            }

            SetBoolean(userProfile.WindowsControlAutoStart, x => target.WindowsControlSettings.AutoStart = x);
            SetBoolean(
                userProfile.WindowsControlAutoSwitchToLeftClickAfterRightClick,
                x => target.WindowsControlSettings.MouseEmulationSettings.AutoSwitchToLeftClickAfterRightClick = x);
            SetBoolean(
                userProfile.WindowsControlUseCustomCursors,
                x => target.WindowsControlSettings.MouseEmulationSettings.UseCustomCursors = x);
            SetDouble(
                userProfile.WindowsControlZoomFactor,
                x => target.WindowsControlSettings.MouseEmulationSettings.ZoomFactor = x);
            SetDouble(
                userProfile.WindowsControlZoomMagnifierSize,
                x => target.WindowsControlSettings.MouseEmulationSettings.MagnifierSize = x);
            // Every migrated profile is put into mouse emulation mode, whatever the version 1 file
            // contains.
            target.WindowsControlSettings.WindowsControlMode = WindowsControlMode.MouseEmulation;

            SetCalibrationPattern(userProfile.NumberOfCalibrationPoints, x => target.CalibrationSettings.Pattern = x);
            SetEnum<CalibrationSoundFeedback>(
                userProfile.CalibrationSoundFeedback,
                x => target.CalibrationSettings.SoundFeedback = x);
            SetEnum<CalibrationStimulusType>(
                userProfile.CalibrationStimuliType,
                x => target.CalibrationSettings.StimulusType = x);
            SetBoolean(
                userProfile.IsCalibrationStimuliAnimated,
                x => target.CalibrationSettings.AnimateStimuli = x);
            SetString(
                userProfile.PrimaryImageStimulusPath,
                x => target.CalibrationSettings.PrimaryImageStimulusPath = x);
            SetString(
                userProfile.PrimaryVideoStimulusPath,
                x => target.CalibrationSettings.PrimaryVideoStimulusPath = x);
            SetString(
                userProfile.SecondaryImageStimulusPath,
                x => target.CalibrationSettings.SecondaryImageStimulusPath = x);
            SetString(
                userProfile.SecondaryVideoStimulusPath,
                x => target.CalibrationSettings.SecondaryVideoStimulusPath = x);
            SetEnum<CalibrationStimulusSize>(
                userProfile.CalibrationStimuliSize,
                x => target.CalibrationSettings.StimulusSize = x);
            SetEnum<CalibrationStimulusSpeed>(
                userProfile.CalibrationStimuliSpeed,
                x => target.CalibrationSettings.StimulusSpeed = x);
            SetBoolean(
                userProfile.IsManualSteppingEnabled,
                x => target.CalibrationSettings.UseManualStepping = x);
            SetBoolean(
                userProfile.IsPositioningGuideEnabled,
                x => target.CalibrationSettings.UseUserPositioningGuide = x);

            // The calibration area is applied only when all four values parse, counted by
            // areaCount. For example, X = 0 and Y = 0 with Width = 0.8 but a missing Height gives
            // a count of 3, so the stored area is left unchanged instead of receiving a partial
            // rectangle.
            int areaCount = 0;
            double areaX = 0;
            double areaY = 0;
            double areaWidth = 0;
            double areaHeight = 0;
            SetDouble(userProfile.CalibrationAreaX, x =>
            {
                areaX = x;
                ++areaCount;
            });
            SetDouble(userProfile.CalibrationAreaY, x =>
            {
                areaY = x;
                ++areaCount;
            });
            SetDouble(userProfile.CalibrationAreaWidth, x =>
            {
                areaWidth = x;
                ++areaCount;
            });
            SetDouble(userProfile.CalibrationAreaHeight, x =>
            {
                areaHeight = x;
                ++areaCount;
            });
            if (areaCount == 4)
            {
                target.CalibrationSettings.CalibrationArea = new Rect(areaX, areaY, areaWidth, areaHeight);
            }

            SetEnum<ActivationMethod>(
                userProfile.ActivationMethod,
                x => target.InteractionSettings.ActivationMethod = x);
            SetTimeSpan(
                userProfile.DwellTime,
                x => target.InteractionSettings.DwellTime = x);

            // Blink, feedback and switch settings follow the same pattern as SwitchKeyActivation:
            // a fresh object collects whichever values parse and replaces the stored one only if
            // at least one did, so a value that fails to parse ends up as that new object's
            // default, not the old setting.
            bool hasBlinkSettings = false;
            var blinkSettings = new BlinkSettings();
            SetInteger(
                userProfile.MinBlinkDurationMs,
                x =>
                {
                    blinkSettings.MinBlinkDurationMs = x;
                    hasBlinkSettings = true;
                });
            SetInteger(
                userProfile.MaxBlinkDurationMs,
                x =>
                {
                    blinkSettings.MaxBlinkDurationMs = x;
                    hasBlinkSettings = true;
                });

            if (hasBlinkSettings)
            {
                target.InteractionSettings.BlinkSettings = blinkSettings;
            }

            bool hasFeedbackSettings = false;
            var feedbackSettings = new FeedbackSettings();
            SetDouble(
                userProfile.DwellFeedbackSize,
                x =>
                {
                    feedbackSettings.FeedbackSize = x;
                    hasFeedbackSettings = true;
                });
            SetEnum<DwellFeedbackType>(
                userProfile.DwellFeedbackType,
                x =>
                {
                    feedbackSettings.DwellFeedbackType = x;
                    hasFeedbackSettings = true;
                });
            SetEnum<StaticFeedbackType>(
                userProfile.StaticFeedbackType,
                x =>
                {
                    feedbackSettings.StaticFeedbackType = x;
                    hasFeedbackSettings = true;
                });

            if (hasFeedbackSettings)
            {
                target.InteractionSettings.FeedbackSettings = feedbackSettings;
            }

            bool hasSwitchSettings = false;
            var switchSettings = new SwitchSettings();
            SetInteger(
                userProfile.SwitchClickPressDurationMs,
                x =>
                {
                    switchSettings.ClickPressDurationMs = x;
                    hasSwitchSettings = true;
                });
            SetInteger(
                userProfile.SwitchClickRepeatDurationMs,
                x =>
                {
                    switchSettings.ClickRepeatDurationMs = x;
                    hasSwitchSettings = true;
                });

            if (hasSwitchSettings)
            {
                target.InteractionSettings.SwitchSettings = switchSettings;
            }

            // The update function ignores the settings it is handed and returns the object built
            // above, so the manager receives exactly the migrated profile.
            userProfileManager.UpdateUserProfileSettings(userProfileSettings.Name, foo => target);
        }

        [SuppressMessage(
            "Microsoft.Design",
            "CA1062:Validate arguments of public methods",
            MessageId = "1",
            Justification = "Validated by pattern")]
        private static void SetString(string value, Action<string> action)
        {
            // Only null is skipped; an empty string is still passed on and overwrites the target
            // value.
            if (value != null)
            {
                action.Invoke(value);
            }
        }

        private static void SetBoolean(string value, Action<bool> action)
        {
            bool parsed;
            // Boolean.TryParse accepts True or False in any letter case, with surrounding white
            // space; values such as 1 or yes, and null, fail and are skipped.
            if (Boolean.TryParse(value, out parsed))
            {
                action.Invoke(parsed);
            }
        }

        private static void SetInteger(string value, Action<int> action)
        {
            int parsed;
            // Int32.TryParse fails on null, on decimals such as 12.5 and on numbers outside the
            // int range such as 3000000000, leaving the target unchanged.
            if (Int32.TryParse(value, out parsed))
            {
                action.Invoke(parsed);
            }
        }

        private static void SetDouble(string value, Action<double> action)
        {
            double parsed;
            // Double.TryParse here uses the current culture's number format, so the decimal
            // separator it accepts depends on the machine running the migration.
            if (Double.TryParse(value, out parsed))
            {
                action.Invoke(parsed);
            }
        }

        private static void SetEnum<TEnum>(string value, Action<TEnum> action) where TEnum : struct
        {
            TEnum parsed;
            // Enum.TryParse matches member names case-sensitively and also accepts numeric
            // strings, so "2" yields the value 2 of the enum; null fails and is skipped.
            if (Enum.TryParse(value, out parsed))
            {
                action.Invoke(parsed);
            }
        }

        private static void SetTimeSpan(string value, Action<TimeSpan> action)
        {
            TimeSpan parsed;
            // TimeSpan.TryParse reads forms such as 00:00:01.5 for 1.5 seconds, while a bare
            // number such as 800 is read as 800 days.
            if (TimeSpan.TryParse(value, out parsed))
            {
                action.Invoke(parsed);
            }
        }

        private static void SetCalibrationPattern(string numberOfCalibrationPoints, Action<CalibrationPattern> action)
        {
            // Version 1 stores the point count as names like Points_5; these three are the only
            // ones mapped, and any other value, including null, leaves the stored pattern
            // unchanged.
            switch (numberOfCalibrationPoints)
            {
                case "Points_2":
                    action.Invoke(CalibrationPattern.TwoPoint);
                    break;
                case "Points_5":
                    action.Invoke(CalibrationPattern.FivePoint);
                    break;
                case "Points_9":
                    action.Invoke(CalibrationPattern.Nine);
                    break;
            }
        }
    }
}
