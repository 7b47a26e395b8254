/*
 * Plain settable record of an extension's id, name, realm and protocol version.
 */
namespace Tobii.EyeTracking.IO
{
	public class Extension
	{
		public int ExtensionId
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public int Realm
		{
			get;
			set;
		}

		public int ProtocolVersion
		{
			get;
			set;
		}
	}
}
