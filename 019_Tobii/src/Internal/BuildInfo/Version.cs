namespace Tobii.Internal.BuildInfo {
    using System;
    using System.Globalization;

    internal static class VersionInfo {
        //-----DATA_BEGIN----- DO NOT MODIFY! AUTO GENERATED IN PRE BUILD STEP! -----
        /// <summary>Major version</summary>
        public const string Major = "1";
        /// <summary>Minot version</summary>
        public const string Minor = "1";
        /// <summary>Release version</summary>
        public const string Release = "0";
        /// <summary>Patch version (build number)</summary>
        public const string Build = "143";
        /// <summary>Attatch a prefix to any entity using this version</summary>
        public const string Prefix = "";
        /// <summary>Attatch a postfix to any entity using this version</summary>
        public const string Postfix = "";
        /// <summary>The build date, set in the defining config file</summary>
        public const string BuildDate = "2017-12-06";
        /// <summary>The build time, set in the defining config file</summary>
        public const string BuildTime = "22:38";
        /// <summary>Svn revision number</summary>
        public const string RevisionNumber = "2e80e8323593ea1ae2e3f4ee9ad23c534fab1e11";
        /// <summary>The changelist, corresponding to svn revision number</summary>
        public const string ChangeList = "2e80e8323593ea1ae2e3f4ee9ad23c534fab1e11";
        /// <summary>build platform</summary>
        public const string Platform = "x86";
        /// <summary>build configuration</summary>
        public const string Configuration = "Release";
        /// <summary>used by all developer builds </summary>
        public const string DeveloperBuildRevision = "65534";
        /// <summary>build name</summary>
        public const string BuildName = "1.1.0.143";

        //-----DATA_END-----

        /// <summary>
        /// Returns the build number (all parts except build number)
        /// </summary>
        public static string BuildNumber {
            get {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
            }
        }

        /// <summary>
        /// Returns complete number (all parts except build number)
        /// </summary>
        public static string AssemblyVersion {
            get { return BuildNumber; }
        }

        /// <summary>
        /// Returns the complete build number.
        /// </summary>
        public static string FullBuildNumber {
            get {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }

        /// <summary>
        /// Returns true if the build revision is equal to the constant DeveloperBuildRevision
        /// </summary>
        public static bool IsDeveloperBuild {
            get {
                return Build.Equals(DeveloperBuildRevision);
            }
        }

        /// <summary>
        /// Returns the version in string representation (main parts of version number)
        /// </summary>
        /// <returns>The version.</returns>
        public static string Version {
            get {
                return BuildNumber;
            }
        }
    }

    internal static class CompanyInfo {
        /// <summary>Company Name</summary>
        public const string Company = "Tobii AB";

        /// <summary>Copyright Date Range</summary>
        public const string CopyrightRange = "2010-2013";

        /// <summary>Copyright message</summary>
        public static string Copyright {
            get {
                return string.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);
            }
        }
    }
}
