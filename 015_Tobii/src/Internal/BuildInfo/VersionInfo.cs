using System.Reflection;

[assembly: AssemblyVersion("1.7.13.3598")]

namespace Tobii.Internal.BuildInfo
{
    /// <summary>Build version related information.</summary>
    static class VersionInfo
    {
        /// <summary>Build major version number.</summary>
        public const string Major = "1";

        /// <summary>Build minor version number.</summary>
        public const string Minor = "7";

        /// <summary>Build release number.</summary>
        public const string Release = "13";

        /// <summary>Build number.</summary>
        public const string Build = "3598";

        /// <summary>Build prefix.</summary>
        public const string Prefix = "";

        /// <summary>Build postfix.</summary>
        public const string Postfix = "";

        /// <summary>The date this build was built (in system local time).</summary>
        public const string BuildDate = "2019-03-25";

        /// <summary>The time this build was built (in system local time).</summary>
        public const string BuildTime = "17:37";

        /// <summary>Build revision number (source control changeset name/number).</summary>
        public const string RevisionNumber = "c5cd437077ef1951050e150aa07e1c4d1626c7f4";

        /// <summary>Build change list or changeset number.</summary>
        /// <remarks>This is the same as the revision number.</remarks>
        public const string ChangeList = "c5cd437077ef1951050e150aa07e1c4d1626c7f4";

        /// <summary>Build platform.</summary>
        public const string Platform = "x86";

        /// <summary>Build configuration.</summary>
        public const string Configuration = "Release";

        /// <summary>The revision number used by developers in their private builds.</summary>
        /// <remarks>This revision number is used to identify private builds created by
        /// developers hence the uniqueness that we are looking for is not dependant upon
        /// this field. As such, we create this constant to be able to diff the EXE/DLL
        /// during testing operations.</remarks>
        public const string DeveloperBuildRevision = "65534";

        /// <summary>
        /// Full four-part name joined at compile time, so it stays a const usable in attributes;
        /// with the current values it is "1.7.13.3598", the same text FullBuildNumber produces at
        /// run time.
        /// </summary>
        public const string BuildName = Major + "." + Minor + "." + Release + "." + Build;

        /// <summary>Get the build number (i.e. major, minor and release number together)
        /// using a '.' delimiter.</summary>
        /// <value>Build number.</value>
        /// <example>Major: 1.
        ///          Minor: 2.
        ///         Release: 3.
        ///           Build: 4.
        ///   BuildNumber: 1.2.3.</example>
        public static string BuildNumber
        {
            get
            {
                // Invariant culture keeps the dotted form identical on every machine regardless of
                // regional settings; the fields are already strings, so no number formatting is
                // involved. Here it yields "1.7.13".
                return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "{0}.{1}.{2}",
                    Major,
                    Minor,
                    Release);
            }
        }

        /// <summary>Get the Assembly Versioning number.</summary>
        public static string AssemblyVersion
        {
            get
            {
                // Returns only the three-part number, not the four-part value given to the
                // assembly attribute, so it omits the Build component.
                return BuildNumber;
            }
        }

        /// <summary>Get the full build number using a '.' delimiter.</summary>
        /// <value>Build number.</value>
        /// <example>BuildNumber: 1.2.3.
        ///            Build: 4.
        ///   FullBuildNumber: 1.2.3.4.</example>
        public static string FullBuildNumber
        {
            get
            {
                // Appends Build to the three-part number, giving "1.7.13.3598" with the current
                // values.
                return string.Format(System.Globalization.CultureInfo.InvariantCulture,
                    "{0}.{1}",
                    BuildNumber,
                    Build);
            }
        }

        /// <summary>Flag that determines if this this build has been built by one of
        /// the developers.</summary>
        /// <value><c>true</c> if this build is built by a developer; otherwise, <c>false</c>.</value>
        public static bool IsDeveloperBuild
        {
            get
            {
                // Compares the build number text exactly (ordinal string equality), so it only
                // matches when Build is the literal "65534"; the major, minor and release numbers
                // play no part.
                return Build.Equals(DeveloperBuildRevision);
            }
        }

        /// <summary>
        /// Same three-part text as BuildNumber; Prefix and Postfix are not included.
        /// </summary>
        public static string Version
        {
            get
            {
                return BuildNumber;
            }
        }
    }

    static class CompanyInfo
    {
        /// <summary>Identifies the company (used both for UI such as splash as well as meta-data in
        /// the executables).</summary>
        public const string Company = "Tobii AB";

        /// <summary>Identifies the copyright data range (used both both for UI such as about dialog
        /// and splash as well as meta-data in the executables).</summary>
        public const string CopyrightRange = "2010-2013";

        /// <summary>Get the complete copyright line, including the word "Copyright", company
        /// and year range.</summary>
        public static string Copyright
        {
            get
            {
                return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange);
            }
        }
    }
}
