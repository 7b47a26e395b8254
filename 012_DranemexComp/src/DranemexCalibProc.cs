using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The coclass interface: DranemexCalibProcClass with its default interface and events.
	/// </summary>
	[ComImport]
	[Guid("E8CB589B-507C-4F1A-A83D-EE99DBA23EF7")]
	[CoClass(typeof(DranemexCalibProcClass))]
	public interface DranemexCalibProc : IDranemexCalibProc, DDranemexCalibProcEvents_Event
	{
	}
}
