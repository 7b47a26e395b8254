namespace Tobii.Internal.BuildInfo {
    using System;
    using System.Globalization;
    
    
    internal static class VersionInfo {
        
        public const string Major = "1";
        
        public const string Minor = "1";
        
        public const string Release = "0";
        
        public const string Build = "143";
        
        public const string Prefix = "";
        
        public const string Postfix = "";
        
        public const string BuildDate = "2017-12-06";
        
        public const string BuildTime = "22:38";
        
        public const string RevisionNumber = "2e80e8323593ea1ae2e3f4ee9ad23c534fab1e11";
        
        public const string ChangeList = "2e80e8323593ea1ae2e3f4ee9ad23c534fab1e11";
        
        public const string Platform = "x86";
        
        public const string Configuration = "Release";
        
        public const string DeveloperBuildRevision = "65534";
        
        public const string BuildName = "1.1.0.143";
        
        /// <summary>
        /// Joins Major, Minor and Release with dots; with the constants as set it yields 1.1.0.
        /// </summary>
        public static string BuildNumber {
            get {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
            }
        }
        
        public static string AssemblyVersion {
            get {
                return BuildNumber;
            }
        }
        
        public static string FullBuildNumber {
            get {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
            }
        }
        
        /// <summary>
        /// String.Equals compares the exact characters, so this is true only when Build holds the
        /// same text as DeveloperBuildRevision; as set here it is false.
        /// </summary>
        public static bool IsDeveloperBuild {
            get {
                return Build.Equals(DeveloperBuildRevision);
            }
        }

        public static string Version {
            get {
                return BuildNumber;
            }
        }
    }
    
    
    internal static class CompanyInfo {
        public const string Company = "Tobii AB";
        public const string CopyrightRange = "2010-2013";
        public static string Copyright {
            get {
                return string.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);
            }
        }
    }
}
