namespace Tobii.Internal.BuildInfo
{
    using System;
    using System.Globalization;

    internal static class VersionInfo
    {
        /// <summary>
        /// Version 1.2.3.4 - Major version.
        /// Either signifies larger change in for instance interface that breaks backward compatibility
        /// or a completely new build where this is decided to be clearer.
        /// </summary>
        public const string Major = "2";

        /// <summary>
        /// Version 1.2.3.4 - Minor version
        /// Either signifies changes that does not affect interfaces so no backward compatibility issues
        /// or a new build where this is decided to be clearer.
        /// </summary>
        public const string Minor = "0";
        
        /// <summary>
        /// Version 1.2.3.4 - Release version
        /// Incremental release of the software. Will start at 1 for each new Minor version.
        /// </summary>
        public const string Release = "10";

        /// <summary>
        /// Version 1.2.3.4 - Current working revision
        /// </summary>
        public const string Build = "3663";

        /// <summary>
        /// If released is pre release this is the prefix (alpha, beta etc)
        /// if no pre-release then String.Empty
        /// </summary>
        public const string Prefix = "";

        /// <summary>
        /// If released is pre release this is the postfixed value, e.g if pre release is RC1 then postfix is 1
        /// if no pre-release then String.Empty
        /// </summary>
        public const string Postfix = "";

        /// <summary>
        /// Current date. Including this to be able to track Build rate.
        /// </summary>
        public const string BuildDate = "2021-02-26";

        /// <summary>
        /// Current time. Use only if supplying builds from different time zones. Otherwise time will be the same regardless
        /// of timezone as this is must be the current builds date.
        /// When time zones are crossed the time can show the same as if the build was done in the same time zone.
        /// </summary>
        public const string BuildTime = "10:38";

        /// <summary>
        /// Collected revision number from GIT or SVN
        /// </summary>
        public const string RevisionNumber = "ace1f35253c6345e35b09b7d62f1399d8b2c933e";
        
        /// <summary>
        /// Changelist number if changelist in GIT or SVN
        /// </summary>
        public const string ChangeList = "ace1f35253c6345e35b09b7d62f1399d8b2c933e";

        /// <summary>
        /// Platform (x86, x64, ...)
        /// </summary>
        public const string Platform = "x86";

        /// <summary>
        /// Build configuration (Debug, Release, ...)
        /// </summary>
        public const string Configuration = "Release";

        /// <summary>
        /// Build equal to this value marks a developer build, as checked by IsDeveloperBuild.
        /// </summary>
        public const string DeveloperBuildRevision = "65534";

        /// <summary>
        /// Kept by hand in step with Major, Minor, Release and Build; nothing here derives it, so a
        /// change to one of those must be repeated here.
        /// </summary>
        public const string BuildName = "2.0.10.3663";

        /// <summary>
        /// Figures out Version for binary version resource number e.g. 1.2.3.4
        /// </summary>
        public static string BuildNumber
        {
            get
            {
                // Three parts only, e.g. "2.0.10"; the Build number is left out, so two builds of
                // the same release share this value.
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
            }
        }

        /// <summary>
        /// Figures out Product Version. This is the format used for assembly versions in .NET code
        /// so commonly used for .NET, but not limited to .NET.
        /// </summary>
        public static string AssemblyVersion
        {
           get
           {
               // Same three-part value as BuildNumber, so assembly versions do not change between
               // builds of one release.
               return BuildNumber;
           }
        }

        /// <summary>
        /// Figures out Product Version, but also with revision number.
        /// </summary>
        public static string FullBuildNumber
        {
            get
            {
                // Appends Build to BuildNumber, e.g. "2.0.10" and "3663" give "2.0.10.3663".
                return String.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }

        public static bool IsDeveloperBuild
        {
            // Ordinal string comparison; with Build "3663" and DeveloperBuildRevision "65534" this
            // is false.
            get { return Build.Equals(DeveloperBuildRevision); }
        }

        /// <summary>
        /// Legacy. Is simply the same as BuildNumber.
        /// </summary>
        public static string Version
        {
           get
           {
               return BuildNumber;
           }
        }
    }

    internal static class CompanyInfo
    {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2010-2013";

        public static string Copyright
        {
           get
           {
               return string.Format(CultureInfo.InvariantCulture, @"Copyright {0} {1}", Company, CopyrightRange);
           }
        }
    }
}
