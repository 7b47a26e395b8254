using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnCalibrationEnd event of DDranemexCalibProcEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexCalibProcEvents_OnCalibrationEndEventHandler(int a);
}
