/*
 * Wraps a COM calibration-procedure object that is created by CLSID, and the runtime forwards each
 * member to native code. Callers drive it with StartCalibration, ContinueCalibration and
 * InterruptCalibration, and progress comes back through the On* members. OnPointProcessed and
 * OnCalibrationProcessEnded carry HRESULTs. OnCalibrationSet and the three Changed handlers take
 * no arguments. The class also lists _IDranemexCalibManagerEvents, the manager class's event
 * interface, among the interfaces it implements.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DranemexComp
{
	[ComImport]
	[Guid("B3B6EAAB-1F7D-4045-9419-103434AF15C0")]
	[ComSourceInterfaces(typeof(DDranemexCalibProcEvents), typeof(_IDranemexCalibProcEvents))]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	public class DranemexCalibProcClass : IDranemexCalibProc, DranemexCalibProc, DDranemexCalibProcEvents_Event, _IDranemexCalibManagerEvents, _IDranemexCalibProcEvents_Event
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Connect([In][MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Disconnect();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void StartCalibration([In] DranemexCalibType calibType, [In] bool randomizePointOrder);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void ContinueCalibration();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void InterruptCalibration();

		/// <summary>
		/// The hr argument is an HRESULT. Compare it with DranemexHResults rather than treating nonzero
		/// as a count.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[TypeLibFunc(2)]
		public virtual extern void OnPointProcessed([In][MarshalAs(UnmanagedType.Error)] int hr);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[TypeLibFunc(2)]
		public virtual extern void OnCalibrationProcessEnded([In][MarshalAs(UnmanagedType.Error)] int hr);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[TypeLibFunc(2)]
		public virtual extern void OnCalibrationSet();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[TypeLibFunc(2)]
		public virtual extern void OnCalibPointsChanged();

		[TypeLibFunc(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void OnRecalibPointsChanged();

		[TypeLibFunc(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void OnRemovePointsChanged();
	}
}
