#pragma warning disable 1591

namespace Tobii.Internal.BuildInfo
{
    #region Version info
    internal static class VersionInfo
    {
        public const string Major = "2";
        public const string Minor = "8";
        public const string Release = "0";
        public const string Build = "1388";
        public const string Prefix = "";
        public const string Postfix = "";
        public const string BuildDate = "2022-01-11";
        public const string BuildTime = "13:31";
        public const string RevisionNumber = "a87fcc973c2d995cacf8f741269e1211c01dc390"; 
        public const string ChangeList = "a87fcc973c2d995cacf8f741269e1211c01dc390"; 
        public const string Platform = "x86";
        public const string Configuration = "Release";
        public const string DeveloperBuildRevision = "65534";
        /// <summary>
        /// Concatenated at compile time into "2.8.0.1388".
        /// </summary>
        public const string BuildName = Major + "." + Minor + "." + Release + "." + Build;

        /// <summary>
        /// Major.Minor.Release, which here gives "2.8.0"; AssemblyVersion and Version return this
        /// same value.
        /// </summary>
        public static string BuildNumber
        {
            get { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release); }
        }

        public static string AssemblyVersion 
        {
            get { return BuildNumber; }
        }

        public static string FullBuildNumber
        {
            // BuildNumber followed by Build, giving "2.8.0.1388", the same text as BuildName.
            get { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build); } 
        }
        
        public static bool IsDeveloperBuild
        {
            // True only when Build equals DeveloperBuildRevision; here "1388" against "65534"
            // gives false.
            get { return Build.Equals(DeveloperBuildRevision); }
        }

        public static string Version
        {
            get { return BuildNumber; }
        }
    }
    #endregion 

    #region Company info
    internal static class CompanyInfo
    {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2010-2013";

        public static string Copyright
        {
            get { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange); }
        }
    }
    #endregion
}
