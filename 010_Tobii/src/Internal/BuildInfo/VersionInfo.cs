using System;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace Tobii.Internal.BuildInfo
{
    /// <summary>
    /// This class exposes a number of constants used for version identification of code and binaries.
    /// It also makes available a number of static methods related to Version identification.
    /// </summary>
    [DebuggerStepThrough]
    internal static class VersionInfo
    {
        /// <summary>
        /// The Major Version Identifier of this Tobii Software build.
        /// </summary>
        public const string Major = "2";

        /// <summary>
        /// The Minor Version Identifier of this Tobii Software build.
        /// </summary>
        public const string Minor = "8";

        /// <summary>
        /// The Revision Version Identifier of this Tobii Software build.
        /// </summary>
        public const string Release = "0";

        /// <summary>
        /// The Build Version Identifier of this Tobii Software build. The value of this constant is
        /// the Build Server assigned build number if the Tobii Software product is built by the Build Server
        /// DEVELOPERBUILDREVISION otherwise, 65534 by default
        /// </summary>
        public const string Build = "1388";

        /// <summary>
        /// Prefix for the informational version of this build.
        /// </summary>
        public const string Prefix = "";

        /// <summary>
        /// Postfix for the informational version of this build.
        /// </summary>
        public const string Postfix = "";

        /// <summary>
        /// Developer Version Date. The date will be in the ISO standard format, which is YYYY-MM-DD.
        /// </summary>
        public const string BuildDate = "2022-01-11";

        /// <summary>
        /// Developer Version Time. The time will be in the ISO standard format, which is HH:MM.
        /// </summary>
        public const string BuildTime = "13:31";

        /// <summary>
        /// This constant is a unique hexadecimal value that represents a company wide enumeration of the
        /// build of this source tree. This unique value is an immutable part of the history of the Tobii Software
        /// product and therefore once a revision number has been associated with a build this association
        /// cannot be changed.
        /// </summary>
        public const string RevisionNumber = "a87fcc973c2d995cacf8f741269e1211c01dc390";

        /// <summary>
        /// This constant is a unique hexadecimal value that represents a company wide enumeration of the
        /// build of this source tree. This unique value is an immutable part of the history of the Tobii Software
        /// product and therefore once a revision number has been associated with a build this association
        /// cannot be changed.
        /// </summary>
        public const string ChangeList = "a87fcc973c2d995cacf8f741269e1211c01dc390";

        /// <summary>
        /// The platform which this build is genereted for
        /// </summary>
        public const string Platform = "x86";

        /// <summary>
        /// The configuration which this build is generated with
        /// </summary>
        public const string Configuration = "Release";

        /// <summary>
        /// This is the Build Version Identifier that is used for developer builds.
        /// </summary>
        public const string DeveloperBuildRevision = "65534";

        /// <summary>
        /// The full build name of this build.
        /// </summary>
        public const string BuildName = "2.8.0.1388";

        /// <summary>
        /// Get the Tobii Software build version (Major version, Minor version, Revision version)
        /// </summary>
        public static string BuildNumber
        {
            // Joins only the first three parts, so with Major "2", Minor "8" and Release "0" this
            // yields "2.8.0" without the build number. Invariant culture keeps the separator a dot
            // on every machine.
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release); }
        }

        /// <summary>
        /// Get the version of the .Net assembly
        /// </summary>
        public static string AssemblyVersion
        {
            // The assembly version carries no build number, so builds that differ only in Build
            // report the same assembly version.
            get { return BuildNumber; }
        }

        /// <summary>
        /// Get the full version identifier for this build (Major version, Minor version, Revision version, Build version)
        /// </summary>
        public static string FullBuildNumber
        {
            // Appends the build part to BuildNumber, for example "2.8.0" and "1388" give
            // "2.8.0.1388", which matches BuildName.
            get { return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build); }
        }

        /// <summary>
        /// Whether this build carries the developer build revision.
        /// </summary>
        public static bool IsDeveloperBuild
        {
            // Compares the build string with the developer revision ordinally, so this is true
            // only when Build is exactly "65534".
            get { return Build.Equals(DeveloperBuildRevision); }
        }

        /// <summary>
        /// The version of the library.
        /// </summary>
        public static string Version
        {
            // Same value as BuildNumber and AssemblyVersion; changing one of them without the
            // others makes the reported versions disagree.
            get { return BuildNumber; }
        }
    }
}
