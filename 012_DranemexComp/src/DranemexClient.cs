using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexClientClass with its default interface and events.
	/// </summary>
	[ComImport]
	[Guid("DBDC1F60-DB1E-4349-9546-FED090427749")]
	[CoClass(typeof(DranemexClientClass))]
	public interface DranemexClient : IDranemexClient, DDranemexClientEvents_Event
	{
	}
}
