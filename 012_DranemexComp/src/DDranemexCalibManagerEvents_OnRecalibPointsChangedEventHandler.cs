using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnRecalibPointsChanged event of DDranemexCalibManagerEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler();
}
