using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexCalibManagerClass with its default interface and events.
	/// </summary>
	[ComImport]
	[Guid("90CB1F17-3093-41BC-A56C-864BF0E81761")]
	[CoClass(typeof(DranemexCalibManagerClass))]
	public interface DranemexCalibManager : IDranemexCalibManager, DDranemexCalibManagerEvents_Event
	{
	}
}
