using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnCalibPointsChanged event of DDranemexCalibManagerEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler();
}
