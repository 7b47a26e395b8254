using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnTrackingStarted event of DDranemexClientEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexClientEvents_OnTrackingStartedEventHandler();
}
