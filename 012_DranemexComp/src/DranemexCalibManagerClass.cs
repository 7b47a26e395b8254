/*
 * Wraps a COM calibration-manager object. Creating the class asks COM for the coclass with this
 * CLSID, and the runtime forwards every extern member to that native object, so none of the
 * behaviour runs in managed code. Point sets travel as DranemexPointDArray interface pointers,
 * single points as DranemexPointD structs, and paths and addresses as BSTR strings. Besides its
 * own members, the class lists the client event interface _IDranemexClientEvents, so it also
 * carries the gaze and tracking handlers further down. ComSourceInterfaces names the two
 * interfaces whose events it raises.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DranemexComp
{
	/// <summary>
	/// ClassInterfaceType.None means no class interface is generated, so members are reached
	/// through the listed interfaces. FCanCreate marks the coclass as creatable, so callers can
	/// construct it with new.
	/// </summary>
	[ComImport]
	[Guid("C29E5801-A148-4935-B939-5A454D33F799")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(DDranemexCalibManagerEvents), typeof(_IDranemexCalibManagerEvents))]
	public class DranemexCalibManagerClass : IDranemexCalibManager, DranemexCalibManager, DDranemexCalibManagerEvents_Event, _IDranemexClientEvents, IDranemexCalibManager3, _IDranemexCalibManagerEvents_Event
	{
		/// <summary>
		/// Returns a COM array object, not a managed array; read the points through its members,
		/// such as GetAt in DranemexPointDArrayClass.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern DranemexPointDArray GetCalibPoints();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern DranemexPointDArray GetIdealCalibPoints();

		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern DranemexPointDArray GetRecalibPoints();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SetRecalibPoints([In][MarshalAs(UnmanagedType.Interface)] DranemexPointDArray pPoints);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SetNumRecalibPoints([In] int NumPoints);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SetDefaultRecalibPoints();

		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern DranemexPointDArray GetRemovePoints();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SetRemovePoints([MarshalAs(UnmanagedType.Interface)][In] DranemexPointDArray pPoints);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SetDefaultRemovePoints();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern DranemexPointDArray GetAnimationPoints([In] ref DranemexPointD pPoint0, [In] ref DranemexPointD pPoint1, [In] double meanNumPixelsPerStep);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Connect([In][MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Disconnect();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void RemoveCalibrationPoints();

		/// <summary>
		/// The type selects between full calibration and recalibration, as defined in DranemexCalibType.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void BeginCalibrationProcess([In] DranemexCalibType type, [In] bool randomizePointOrder, [In] bool recomputeForEachPoint);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void ProcessPoint();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern DranemexPointD GetCalibrationProcessPoint();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void InterruptCalibrationProcess();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void LoadCalibrationFromFile([In][MarshalAs(UnmanagedType.BStr)] string bstrFilePath);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SaveCalibrationToFile([In][MarshalAs(UnmanagedType.BStr)] string bstrFilePath, [In] bool saveManagerFile);

		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern string GetManagerFilePath([In][MarshalAs(UnmanagedType.BStr)] string bstrCalibrationFilePath);

		[TypeLibFunc(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void OnGazeData([In] ref DranemexGazeData gazeData);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[TypeLibFunc(2)]
		public virtual extern void OnCalibrationGazeData([In] ref DranemexGazeData gazeData);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[TypeLibFunc(2)]
		public virtual extern void OnPostGazeData([In] ref DranemexGazeData gazeData);

		[TypeLibFunc(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void OnPostCalibrationGazeData([In] ref DranemexGazeData gazeData);

		[TypeLibFunc(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void OnTrackingStarted();

		/// <summary>
		/// MarshalAs Error passes the int through as an HRESULT. Compare it against DranemexHResults
		/// values.
		/// </summary>
		[TypeLibFunc(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void OnTrackingStopped(
			[In]
			[MarshalAs(UnmanagedType.Error)]
			int hr);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[TypeLibFunc(2)]
		public virtual extern void OnAddCalibrationPointStarted();

		[TypeLibFunc(2)]
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void OnAddCalibrationPointEnded([In][MarshalAs(UnmanagedType.Error)] int hr);
	}
}
