using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// The events of DDranemexCalibProcEvents as .NET events, implemented by the coclasses that source it and
	/// by its event provider.
	/// </summary>
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface DDranemexCalibProcEvents_Event
	{
	}
}
