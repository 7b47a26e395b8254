using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Handler of the OnPostGazeData event of DDranemexClientEvents.
	/// </summary>
	[ComVisible(false)]
	public delegate void DDranemexClientEvents_OnPostGazeDataEventHandler(object gazeData);
}
