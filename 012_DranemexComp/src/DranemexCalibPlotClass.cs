/*
 * Wraps a COM calibration-plot object that is created by CLSID, and the runtime forwards each
 * member to native code. It connects with an address and port like the other calibration classes.
 * It takes a file path through SetData, and offers UpdateData and ClearData, neither of which
 * takes or returns a value.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DranemexComp
{
	[ComImport]
	[Guid("23E9968E-7746-4E13-A308-1737F2F86BED")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(DDranemexCalibPlotEvents), typeof(_IDranemexCalibPlotEvents))]
	public class DranemexCalibPlotClass : IDispDranemexCalibPlot, DranemexCalibPlot, DDranemexCalibPlotEvents_Event, IDranemexCalibPlot, _IDranemexCalibPlotEvents_Event
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Connect([In][MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Disconnect();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SetData([In][MarshalAs(UnmanagedType.BStr)] string bstrFilePath);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void UpdateData();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void ClearData();
	}
}
