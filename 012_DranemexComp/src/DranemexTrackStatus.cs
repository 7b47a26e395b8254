using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexTrackStatusClass with its default interface and events.
	/// </summary>
	[ComImport]
	[Guid("567F2C42-2BEC-4504-B2BE-1710B0D87B9A")]
	[CoClass(typeof(DranemexTrackStatusClass))]
	public interface DranemexTrackStatus : IDranemexTrackStatus, DDranemexTrackStatusEvents_Event
	{
	}
}
