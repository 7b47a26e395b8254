using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnAddCalibrationPointStarted event of DDranemexClientEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexClientEvents_OnAddCalibrationPointStartedEventHandler();
}
