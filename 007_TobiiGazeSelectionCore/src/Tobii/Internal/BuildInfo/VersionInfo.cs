#region

using System;
using System.Globalization;

#endregion

namespace Tobii.Internal.BuildInfo
{
	#region Version Info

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
				// Joins Major, Minor and Release with dots; with the current values this gives
				// "2.0.10".
				return String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Release);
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
				// Appends Build to BuildNumber, which gives "2.0.10.3663", the same as BuildName.
				return String.Format(CultureInfo.InvariantCulture, "{0}.{1}", BuildNumber, Build);
			}
		}

		public static bool IsDeveloperBuild
		{
			// A build counts as a developer build only when Build equals DeveloperBuildRevision;
			// with the current constants ("3663" against "65534") this is false.
			get { return Build.Equals(DeveloperBuildRevision); }
		}

		public static string Version
		{
			get { return BuildNumber; }
		}
	}

	#endregion

	#region Company Info

	internal static class CompanyInfo
	{
		public const string Company = "Tobii AB";
		public const string CopyrightRange = "2010-2013";

		public static string Copyright
		{
			get { return String.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange); }
		}
	}

	#endregion
}
