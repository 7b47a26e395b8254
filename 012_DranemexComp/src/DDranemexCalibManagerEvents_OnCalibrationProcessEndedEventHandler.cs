using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnCalibrationProcessEnded event of DDranemexCalibManagerEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler(int Param);
}
