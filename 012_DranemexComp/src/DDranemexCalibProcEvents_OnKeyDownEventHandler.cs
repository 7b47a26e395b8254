using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnKeyDown event of DDranemexCalibProcEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexCalibProcEvents_OnKeyDownEventHandler(int a);
}
