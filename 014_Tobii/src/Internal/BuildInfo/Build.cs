using System;
using System.Globalization;

namespace Tobii.Internal.BuildInfo
{
	/// <summary>
	/// This source code file is auto generated from the build process. See Tobii.Common.Build project
	/// for more information how this is done.
	/// </summary>
	internal static class VersionInfo
	{
		public const string Major 						= "2";
		public const string Minor 						= "8";
		public const string Release 					= "0";
		public const string Build 						= "1388";
		public const string Prefix	 					= "";
		public const string Postfix	 					= "";

		public const string BuildDate 					= "2022-01-11";
		public const string BuildTime 					= "13:31";
		public const string DeveloperBuildRevision		= "65534";
		public const string RevisionNumber 				= "a87fcc973c2d995cacf8f741269e1211c01dc390";

		public const string ChangeList		 			= "a87fcc973c2d995cacf8f741269e1211c01dc390";
		public const string Platform					= "x86";
		public const string Configuration				= "Release";

		public static string BuildNumber
		{
			get
			{
				// Invariant culture keeps the output the same under any current locale; with the
				// constants above this yields "2.8.0".
				return string.Format(CultureInfo.InvariantCulture,
				                     "{0}.{1}.{2}",
				                     Major, Minor, Release);
			}
		}

		public static string AssemblyVersion
		{
			get { return BuildNumber; }
		}

		public static string FullBuildNumber
		{
			get
			{
				// Appends Build to BuildNumber, giving "2.8.0.1388", which matches BuildName.
				return string.Format( CultureInfo.InvariantCulture,
				                     "{0}.{1}",
				                     BuildNumber, Build);
			}
		}

		public static bool IsDeveloperBuild
		{
			// Ordinal string comparison of two constants; with the values shown, "1388" differs
			// from "65534", so this returns false.
			get{ return Build.Equals(DeveloperBuildRevision); }
		}

		public const string BuildName = "2.8.0.1388";

		public static string Version
		{
			get { return BuildNumber; }
		}
	}

	internal static class CompanyInfo
	{
		public const string Company				= "Tobii AB";
		public const string CopyrightRange		= "2010-2013";

		public static string Copyright
		{
			get { return string.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange); }
		}
	}
}
