using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnRemovePointsChanged event of DDranemexCalibManagerEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler();
}
