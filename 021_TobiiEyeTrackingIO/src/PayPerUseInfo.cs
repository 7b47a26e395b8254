/*
 * Plain settable record of pay-per-use state: whether it is enabled, its realm, and whether it is
 * authorized.
 */
namespace Tobii.EyeTracking.IO
{
	public class PayPerUseInfo
	{
		public bool Enabled
		{
			get;
			set;
		}

		public int Realm
		{
			get;
			set;
		}

		public bool Authorized
		{
			get;
			set;
		}

		public PayPerUseInfo()
		{
		}

		public PayPerUseInfo(bool enabled, int realm, bool authorized)
		{
			Enabled = enabled;
			Realm = realm;
			Authorized = authorized;
		}
	}
}
