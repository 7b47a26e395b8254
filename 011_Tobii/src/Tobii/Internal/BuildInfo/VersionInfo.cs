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

        public static string BuildNumber
        {
            get 
            {
                return String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}",
                                     Major, Minor, Release);
            }
        }

        public static string AssemblyVersion
        {
            get
            {
                return BuildNumber;
            }
        }

        public static string FullBuildNumber
        {
            get
            {
                return String.Format(CultureInfo.InvariantCulture, "{0}.{1}",
                                     BuildNumber, Build);
            }
        }

        /// <summary>
        /// An ordinal string comparison of Build with DeveloperBuildRevision; with the shown
        /// constants "3663" differs from "65534", so the result is false.
        /// </summary>
        public static bool IsDeveloperBuild
        {
            get
            {
                return Build.Equals(DeveloperBuildRevision);
            }
        }

        public static string Version
        {
            get { return BuildNumber; }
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
                return String.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);
            }
        }
    }
}
