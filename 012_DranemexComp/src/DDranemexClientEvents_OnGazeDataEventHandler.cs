using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnGazeData event of DDranemexClientEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexClientEvents_OnGazeDataEventHandler(object gazeData);
}
