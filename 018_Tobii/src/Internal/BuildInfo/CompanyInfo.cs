using System.Globalization;

namespace Tobii.Internal.BuildInfo
{
	static class CompanyInfo
	{
		public const string Company = "Tobii AB";
		public const string CopyrightRange = "2010-2013";
    public static string Copyright
    {
      get { return string.Format(CultureInfo.InvariantCulture, "Copyright {0} {1}", Company, CopyrightRange); }
    }
	}
}
