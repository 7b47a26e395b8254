using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Outgoing dispatch interface of the coclass; its interface id is the one the event
	/// provider looks up. The dispatch ids follow the order of the sink helper's methods.
	/// </summary>
	[ComImport]
	[Guid("6A040A15-7400-4AD8-A253-F8D4480FA389")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	public interface DDranemexCalibPlotEvents
	{
		[DispId(1)]
		void OnSelectedPointsChanged(object a);
	}
}
