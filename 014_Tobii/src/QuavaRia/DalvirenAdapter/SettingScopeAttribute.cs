using System;
using System.Linq;

namespace Tobii.QuavaRia.DalvirenAdapter
{
    /// <summary>
    /// Allowed scopes for DALVIREN setting.
    /// The scopes are described in the DalvirenApi.h documentation.
    /// </summary>
    public enum SettingScope
    {
        ApplicationProfile,
        UserProfile,
        Global,
        // The names the entry points use for the client's own and the service-wide scope.
        Client = ApplicationProfile,
        Service = Global
    }

    /// <summary>
    /// Marks each SettingId member with the scopes it may be written in; GetScopes depends on every
    /// member carrying this attribute.
    /// </summary>
    class SettingScopeAttribute : Attribute
    {
        readonly SettingScope[] _scopes;

        public SettingScopeAttribute(params SettingScope[] scopes)
        {
            _scopes = scopes;
        }

        /// <summary>
        /// The scopes that can be used when modifying the setting value.
        /// </summary>
        public SettingScope[] Scopes
        {
            get { return _scopes; }
        }

        /// <summary>
        /// Get the allowed scopes for a setting.
        /// </summary>
        /// <param name="setting">Identifier for the setting</param>
        /// <returns>Array of scopes</returns>
        public static SettingScope[] GetScopes(SettingId setting)
        {
            // Looks up the enum field by name, so a value with no named member makes GetName
            // return null and the lookup fails before the attribute check.
            object[] attributes = typeof(SettingId).GetField(Enum.GetName(typeof(SettingId), setting)).GetCustomAttributes(typeof(SettingScopeAttribute), false);
            if(attributes.Length == 0)
            {
                // An untagged setting counts as a programming error rather than a caller error,
                // hence ApplicationException instead of ArgumentException.
                throw new ApplicationException(string.Format("Setting '{0}' is not tagged with the SettingScopeAttribute.", setting));
            }
            return ((SettingScopeAttribute)attributes[0]).Scopes;
        }

        /// <summary>
        /// Validates whether a setting can be used with a specific scope.
        /// </summary>
        public static void ValidateScope(SettingId setting, SettingScope scope)
        {
            // A scope not listed for the setting is rejected; for example CurrentUserProfile
            // accepts only Global, so UserProfile throws here.
            if(GetScopes(setting).Count(s => s == scope) == 0)
            {
                throw new ArgumentException(string.Format("Scope '{0}' is not a valid scope for setting '{1}'.", scope, setting));
            }
        }
    }
}
