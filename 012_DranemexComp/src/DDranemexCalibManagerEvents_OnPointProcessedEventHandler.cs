using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnPointProcessed event of DDranemexCalibManagerEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexCalibManagerEvents_OnPointProcessedEventHandler(int PointId);
}
