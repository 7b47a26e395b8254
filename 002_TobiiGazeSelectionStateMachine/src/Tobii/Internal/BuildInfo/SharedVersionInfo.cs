namespace Tobii.Internal.BuildInfo
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Version information for the build.
    /// </summary>
    internal static class VersionInfo
    {
        /// <summary>
        /// Major release number.
        /// </summary>
        public const string Major = "2";

        /// <summary>
        /// Minor release number.
        /// </summary>
        public const string Minor = "0";

        /// <summary>
        /// Release number.
        /// </summary>
        public const string Release = "10";

        /// <summary>
        /// Build number.
        /// </summary>
        public const string Build = "3663";

        /// <summary>
        /// Release candidate prefix.
        /// </summary>
        public const string Prefix = "";

        /// <summary>
        /// Alpha/Beta postfix.
        /// </summary>
        public const string Postfix = "";

        /// <summary>
        /// Date this build was made.
        /// </summary>
        public const string BuildDate = "2021-02-26";

        /// <summary>
        /// Time this build was made.
        /// </summary>
        public const string BuildTime = "10:38";

        /// <summary>
        /// Revision number from version control.
        /// </summary>
        public const string RevisionNumber = "ace1f35253c6345e35b09b7d62f1399d8b2c933e";

        /// <summary>
        /// Changelist number from version control.
        /// </summary>
        public const string ChangeList = "ace1f35253c6345e35b09b7d62f1399d8b2c933e";

        /// <summary>
        /// Target platform.
        /// </summary>
        public const string Platform = "x86";

        /// <summary>
        /// Build configuration.
        /// </summary>
        public const string Configuration = "Release";

        /// <summary>
        /// Build revision for locally built developer builds.
        /// </summary>
        public const string DeveloperBuildRevision = "65534";

        /// <summary>
        /// Local build fallback version id for the current release.
        /// </summary>
        public const string BuildName = "2.0.10.3663";

        /// <summary>
        /// Gets the build number.
        /// </summary>
        public static string BuildNumber
        {
            // Joins Major, Minor and Release with invariant culture, so the text never depends on
            // the user's locale. With the values here it gives "2.0.10".
            get
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
            }
        }

        /// <summary>
        /// Gets the assembly version, which is mostly used by the compiler, installers and updaters.
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                // Returns the same string as BuildNumber, so the assembly version carries no build
                // component.
                return BuildNumber;
            }
        }

        /// <summary>
        /// Gets the full build number.
        /// </summary>
        public static string FullBuildNumber
        {
            get
            {
                // Appends Build to BuildNumber: "2.0.10" and "3663" give "2.0.10.3663", the same
                // text as BuildName.
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is a developer build.
        /// </summary>
        public static bool IsDeveloperBuild
        {
            get
            {
                // A developer build is recognised only when Build is exactly
                // DeveloperBuildRevision. The comparison is ordinal, and with the values here it
                // is false.
                return Build.Equals(DeveloperBuildRevision);
            }
        }

        /// <summary>
        /// Gets the version string.
        /// </summary>
        [Obsolete("Use the AssemblyVersion property instead")]
        public static string Version
        {
            get
            {
                // Returns the same value as AssemblyVersion, so switching callers changes no
                // output.
                return BuildNumber;
            }
        }
    }

    /// <summary>
    /// Company/copyright information for the build.
    /// </summary>
    internal static class CompanyInfo
    {
        /// <summary>
        /// Our company.
        /// </summary>
        public const string Company = "Tobii AB";

        /// <summary>
        /// Copyright range.
        /// </summary>
        public const string CopyrightRange = "2010-2013";

        /// <summary>
        /// Gets our copyright string.
        /// </summary>
        public static string Copyright
        {
            get
            {
                string copyrightString = string.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);

                return copyrightString;
            }
        }
    }
}
