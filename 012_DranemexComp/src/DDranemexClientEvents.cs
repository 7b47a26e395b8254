using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// Outgoing dispatch interface of the coclass. No event provider names its interface id, so
	/// it is not imported; the dispatch ids follow the order of the sink helper's methods.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
	public interface DDranemexClientEvents
	{
		[DispId(1)]
		void OnGazeData(object gazeData);

		[DispId(2)]
		void OnCalibrationGazeData(object calibrationGazeData);

		[DispId(3)]
		void OnPostGazeData(object gazeData);

		[DispId(4)]
		void OnPostCalibrationGazeData(object calibrationGazeData);

		[DispId(5)]
		void OnTrackingStarted();

		[DispId(6)]
		void OnTrackingStopped(int errorCode);

		[DispId(7)]
		void OnAddCalibrationPointStarted();

		[DispId(8)]
		void OnAddCalibrationPointEnded(int errorCode);
	}
}
