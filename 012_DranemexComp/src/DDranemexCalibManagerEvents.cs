using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Outgoing dispatch interface of the coclass; its interface id is the one the event
	/// provider looks up. The dispatch ids follow the order of the sink helper's methods.
	/// </summary>
	[ComImport]
	[Guid("9CD0ED8E-EAD0-4198-9EE6-B59E0145BF1D")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	public interface DDranemexCalibManagerEvents
	{
		[DispId(1)]
		void OnPointProcessed(int PointId);

		[DispId(2)]
		void OnCalibrationProcessEnded(int Param);

		[DispId(3)]
		void OnCalibrationSet();

		[DispId(4)]
		void OnCalibPointsChanged();

		[DispId(5)]
		void OnRecalibPointsChanged();

		[DispId(6)]
		void OnRemovePointsChanged();
	}
}
