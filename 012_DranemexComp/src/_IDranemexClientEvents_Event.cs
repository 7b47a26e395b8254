using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The events of _IDranemexClientEvents as .NET events, implemented by the coclasses that source it and
	/// by its event provider.
	/// </summary>
	[ComEventInterface(typeof(_IDranemexClientEvents), typeof(_IDranemexClientEvents_EventProvider))]
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IDranemexClientEvents_Event
	{
		event _IDranemexClientEvents_OnGazeDataEventHandler OnGazeData;

		event _IDranemexClientEvents_OnTrackingStartedEventHandler OnTrackingStarted;

		event _IDranemexClientEvents_OnTrackingStoppedEventHandler OnTrackingStopped;
	}
}
