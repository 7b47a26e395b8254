using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnAddCalibrationPointEnded event of DDranemexClientEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexClientEvents_OnAddCalibrationPointEndedEventHandler(int errorCode);
}
