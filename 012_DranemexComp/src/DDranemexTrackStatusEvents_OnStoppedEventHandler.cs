using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnStopped event of DDranemexTrackStatusEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexTrackStatusEvents_OnStoppedEventHandler(int st);
}
