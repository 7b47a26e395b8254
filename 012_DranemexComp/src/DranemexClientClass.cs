/*
 * Wraps the main COM client object; it is created by CLSID, and the runtime forwards each member
 * to native code. A caller connects with an address, a port and a DranemexSynchronizationMode, and
 * starts and stops tracking. Samples arrive through the OnGazeData, OnTrackingStarted and
 * OnTrackingStopped events, and the runtime routes subscriptions to the COM event source.
 * Calibration members sit beside the tracking ones: adding and removing points,
 * CalculateAndSetCalibration, clearing, and file load and save. The class lists six client
 * interfaces. Several members come in pairs, such as Authorize and AuthorizeVB6, that differ only
 * in signed or unsigned integer types.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DranemexComp
{
	[ComImport]
	[Guid("DCA84B9F-1C2D-45C5-949D-C1F68C258151")]
	[TypeLibType(1026)]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(DDranemexClientEvents), typeof(_IDranemexClientEvents))]
	public class DranemexClientClass : IDranemexClient, DranemexClient, DDranemexClientEvents_Event, IDranemexClient2, IDranemexClient3, IDranemexClient4, IDranemexClient5, IDranemexClient6, _IDranemexClientEvents_Event
	{
		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Connect([In][MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber, [In] DranemexSynchronizationMode syncMode);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Disconnect();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void StartTracking();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void StopTracking();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void LoadCalibrationFromFile([In][MarshalAs(UnmanagedType.BStr)] string bstrFile);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SaveCalibrationToFile([In][MarshalAs(UnmanagedType.BStr)] string bstrFile);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern DranemexCalibAnalyzeDataArray GetCalibrationResult([In][MarshalAs(UnmanagedType.BStr)] string bstrFile);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void AddCalibrationPoint([In] float x, [In] float y, [In] int numGoodSamples, [In] bool block);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void CalculateAndSetCalibration();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void ClearCalibration();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void RemoveCalibrationPoints([In] DranemexEye eye, [In] float x, [In] float y, [In] float radius);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void InterruptAddCalibrationPoint();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern int GetNumPendingPostGazeData();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void GetSerialNumber(
			[MarshalAs(UnmanagedType.BStr)]
			out string pSerialDiodeController,
			[MarshalAs(UnmanagedType.BStr)]
			out string pSerialCamera);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void PerformSystemCheck();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern DranemexTimeStamp GetTimeStamp();

		/// <summary>
		/// The enum has only the values 2 and 4, so a zero value matches neither member.
		/// </summary>
		public virtual extern DranemexGazeDataDelivery GazeDataDelivery
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get;
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] set;
		}

		/// <summary>
		/// Has a getter only, so callers cannot set the connection state; it changes through
		/// Connect and Disconnect.
		/// </summary>
		public virtual extern bool IsConnected
		{
			[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get;
		}

		/// <summary>
		/// The extern event's add and remove are supplied by the runtime, which hooks the handler
		/// to the COM event source.
		/// </summary>
		public virtual extern event _IDranemexClientEvents_OnGazeDataEventHandler OnGazeData;

		public virtual extern event _IDranemexClientEvents_OnTrackingStartedEventHandler OnTrackingStarted;

		public virtual extern event _IDranemexClientEvents_OnTrackingStoppedEventHandler OnTrackingStopped;

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void EnableProtocolExtensions(
			[In]
			[Out]
			ref DranemexProtocolExtension pExtensions);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void Authorize([In] uint realm, [In][MarshalAs(UnmanagedType.BStr)] string key);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern PPUInfo GetPPUInfo();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern uint GetLastUnauthorizedRealm();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void AuthorizeVB6([In] int realm, [In][MarshalAs(UnmanagedType.BStr)] string key);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern PPUInfoVB6 GetPPUInfoVB6();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern int GetLastUnauthorizedRealmVB6();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern CalibPlane GetCalibPlane();

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern void SetCalibPlane([In] ref CalibPlane plane);

		[MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
		public virtual extern int GetTimeStamp2();
	}
}
