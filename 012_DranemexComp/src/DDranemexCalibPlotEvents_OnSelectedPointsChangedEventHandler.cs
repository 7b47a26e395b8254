using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnSelectedPointsChanged event of DDranemexCalibPlotEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexCalibPlotEvents_OnSelectedPointsChangedEventHandler(object a);
}
