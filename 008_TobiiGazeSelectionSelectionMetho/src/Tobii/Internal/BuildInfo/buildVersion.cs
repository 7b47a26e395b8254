using System;
using System.Globalization;

namespace Tobii.Internal.BuildInfo
{
    internal static class VersionInfo
    {
        public const string Major = "2";
        public const string Minor = "0";
        public const string Release = "10";
        public const string Build = "3663";
        public const string Prefix = "";
        public const string Postfix = "";
        public const string BuildDate = "2021-02-26";
        public const string BuildTime = "10:38";
        public const string RevisionNumber = "ace1f35253c6345e35b09b7d62f1399d8b2c933e";
        public const string ChangeList = "ace1f35253c6345e35b09b7d62f1399d8b2c933e";
        public const string Platform = "x86";
        public const string Configuration = "Release";
        public const string DeveloperBuildRevision = "65534";
        public const string BuildName = "2.0.10.3663";

        /// <summary>
        /// Three parts only, without Build: with these constants this is 2.0.10.
        /// </summary>
        public static string BuildNumber
        {
            // Invariant culture keeps the separators fixed whatever the machine's locale.
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release); }
        }

        public static string AssemblyVersion
        {
            // The assembly version leaves out Build, so it stays 2.0.10 across builds of the same
            // release.
            get { return BuildNumber; }
        }

        public static string FullBuildNumber
        {
            // Appends Build to BuildNumber: 2.0.10 with 3663 gives 2.0.10.3663, the same as
            // BuildName.
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build); }
        }


        /// <summary>
        /// A build counts as a developer build only when Build equals DeveloperBuildRevision; with
        /// 3663 against 65534 this is false.
        /// </summary>
        public static bool IsDeveloperBuild
        {
            get { return Build.Equals(DeveloperBuildRevision); }
        }

        public static string Version { get { return BuildNumber; } }
    }


    internal static class CompanyInfo
    {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2010-2013";

        public static string Copyright
        {
            get { return string.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange); }
        }
    }
}
