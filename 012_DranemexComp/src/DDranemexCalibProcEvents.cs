using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Outgoing dispatch interface of the coclass; its interface id is the one the event
	/// provider looks up. The dispatch ids follow the order of the sink helper's methods.
	/// </summary>
	[ComImport]
	[Guid("2E89EBB4-7C7A-4A53-A5D7-7D97491A4821")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	public interface DDranemexCalibProcEvents
	{
		[DispId(1)]
		void OnCalibrationEnd(int a);

		[DispId(2)]
		void OnKeyDown(int a);
	}
}
