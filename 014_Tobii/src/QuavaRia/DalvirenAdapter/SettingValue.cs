/*
 * Defines the setting identifiers, each tagged with the scopes it may be written in, and a
 * structure that carries one setting value across the native boundary. A value is built from an
 * int or a string. An int is stored directly in the pointer-sized Value field, while a string is
 * copied into unmanaged memory that Dispose frees. Values coming from native code are read with
 * FromIntPtr, which rejects unknown identifiers, scopes or types, and are then read out with
 * GetValue as the matching type.
 */
using System;
using System.Runtime.InteropServices;

namespace Tobii.QuavaRia.DalvirenAdapter
{
    /// <summary>
    /// Represents available setting identifiers.
    /// Documentation for each setting can be found in the DalvirenApi.h file.
    /// </summary>
    public enum SettingId
    {
        /// <summary>
        /// SettingScopeAttribute.GetScopes reads these tags by reflection, so a member added
        /// without one makes GetScopes and ValidateScope throw.
        /// </summary>
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        DwellFeedbackType = 0,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        StaticFeedbackType = 1,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        FeedbackIdleColor = 2,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        FeedbackClickColor = 3,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        FeedbackRadius = 4,

        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        ActivationType = 10,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        DwellTimeMs = 11,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        MinBlinkDurationMs = 12,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        MaxBlinkDurationMs = 13,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        SwitchPressDurationMs = 14,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        SwitchRepeatDurationMs = 15,

        /// <summary>
        /// Every calibration setting from 100 to 113 can be written only at user profile scope.
        /// </summary>
        [SettingScopeAttribute(SettingScope.UserProfile)]
        CalibrationStimulusSize = 100,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        CalibrationStimulusSpeed = 101,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        UseCalibrationKeyboardStepthrough = 102,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        CalibrationPointColor = 103,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        CalibrationBackgroundColor = 104,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        CalibrationArea = 105,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        NumCalibrationPoints = 106,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        AnimateStimuli = 107,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        ShowCalibrationResultDialog = 108,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        ShowCalibrationErrorDialog = 109,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        PrimaryImageStimuliPath = 110,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        SecondaryImageStimuliPath = 111,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        PrimaryVideoStimuliPath = 112,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        CalibrationStimuliType = 113,

        [SettingScopeAttribute(SettingScope.UserProfile)]
        ActiveEye = 200,
        [SettingScopeAttribute(SettingScope.ApplicationProfile, SettingScope.UserProfile)]
        TrackStatusArea = 201,
        [SettingScopeAttribute(SettingScope.UserProfile)]
        SystemControlWindowDockSide = 202,

        /// <summary>
        /// These two are valid only at Global scope, which SettingScope also names Service.
        /// </summary>
        [SettingScopeAttribute(SettingScope.Global)]
        CurrentUserProfile = 300,
        [SettingScopeAttribute(SettingScope.Global)]
        CurrentCulture = 400,

        [SettingScopeAttribute(SettingScope.ApplicationProfile)]
        ClientPubliclyVisible = 500,
        [SettingScopeAttribute(SettingScope.ApplicationProfile)]
        ClientSupportsWindowsControl = 501,

        [SettingScopeAttribute(SettingScope.UserProfile)]
        WindowsControlMode = 600
    }

    /// <summary>
    /// Tells the reader how to interpret Value: as an integer held in the pointer itself, or as a
    /// pointer to a string.
    /// </summary>
    enum SettingValueType
    {
        Integer = 0,
        String = 1
    }

    /// <summary>
    /// FromIntPtr fills these fields from native memory in declaration order, so their order and
    /// sizes decide how the bytes are read.
    /// </summary>
    struct SettingValue : IDisposable
    {
        public SettingId Id;
        public SettingScope Scope;
        public SettingValueType Type;
        /// <summary>
        /// Holds either the integer itself or an unmanaged string pointer, depending on Type.
        /// </summary>
        public IntPtr Value;

        public SettingValue(SettingId settingId, object settingValue, SettingScope settingScope)
        {
            // Only int and string are accepted. A null value fails both tests and reaches the else
            // branch, where GetType on null throws NullReferenceException instead of
            // ArgumentException.
            if(settingValue is int)
            {
                Type = SettingValueType.Integer;
                Value = new IntPtr((int)settingValue);
            }
            else if(settingValue is string)
            {
                Type = SettingValueType.String;
                // Allocates unmanaged memory in the platform's default character width. GetValue
                // reads it back with the matching PtrToStringAuto.
                Value = Marshal.StringToHGlobalAuto((string)settingValue);
            }
            else
            {
                throw new ArgumentException(string.Format("Value of setting is of unsupported type ({0}).", settingValue.GetType().Name));
            }

            Id = settingId;
            Scope = settingScope;
        }

        public static SettingValue FromIntPtr(IntPtr ptr)
        {
            // Enum fields arrive as raw integers, so an out-of-range number comes through
            // unchanged; the three IsDefined checks below turn that into NotSupportedException.
            SettingValue settingValue = (SettingValue)Marshal.PtrToStructure(ptr, typeof(SettingValue));
            if(!Enum.IsDefined(typeof(SettingId), settingValue.Id))
            {
                throw new NotSupportedException(string.Format("Invalid setting identifier '{0}'.", settingValue.Id));
            }
            if(!Enum.IsDefined(typeof(SettingScope), settingValue.Scope))
            {
                throw new NotSupportedException(string.Format("Invalid setting scope '{0}'.", settingValue.Scope));
            }
            if(!Enum.IsDefined(typeof(SettingValueType), settingValue.Type))
            {
                throw new NotSupportedException(string.Format("Invalid setting value type '{0}'.", settingValue.Type));
            }
            return settingValue;
        }

        public T GetValue<T>()
        {
            // Both the stored type and T must match. For example, a value built from 42 holds new
            // IntPtr(42), so GetValue<int> returns 42, while GetValue<string> on it throws
            // ArgumentException.
            if(((int)this.Type == (int)SettingValueType.Integer) && typeof(T).Equals(typeof(System.Int32)))
            {
                return (T)(object)((IntPtr)Value).ToInt32();
            }
            if(((int)this.Type == (int)SettingValueType.String) && typeof(T).Equals(typeof(System.String)))
            {
                return (T)(object)Marshal.PtrToStringAuto(Value);
            }
            throw new ArgumentException(string.Format("Unable to cast setting value of type '{0}' to '{1}'.", Type, typeof(T).Name));
        }

        /// <summary>
        /// Only string values own unmanaged memory; integer values and a zero pointer are left
        /// alone, so Dispose on an int setting does nothing.
        /// </summary>
        public void Dispose()
        {
            if(Type == SettingValueType.String && !Value.Equals(IntPtr.Zero))
            {
                Marshal.FreeHGlobal(Value);
            }
        }
    }
}
