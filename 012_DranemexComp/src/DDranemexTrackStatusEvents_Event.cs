using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The events of DDranemexTrackStatusEvents as .NET events, implemented by the coclasses that source it and
	/// by its event provider.
	/// </summary>
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface DDranemexTrackStatusEvents_Event
	{
	}
}
