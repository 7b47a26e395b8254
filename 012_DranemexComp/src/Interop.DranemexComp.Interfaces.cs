/*
 * Declares the managed side of a COM component: interfaces imported by IID, blittable structs
 * whose layout must match the native definitions, and one creatable coclass. Members marked
 * InternalCall with MethodCodeType.Runtime have no managed body, so each call goes through the COM
 * vtable of the object behind the runtime callable wrapper. A client object is created or obtained
 * once, and each extension interface (the numbered client interfaces and the others) is reached by
 * casting that object, which triggers QueryInterface. Because ComImport methods are not
 * PreserveSig, a failing HRESULT surfaces as a COMException and results come back through a hidden
 * retval. CS1591 is disabled because these public members carry no XML documentation.
 */
#pragma warning disable CS1591

namespace DranemexComp
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The interface derives only from IUnknown, so its vtable is the members in declaration order;
    /// inserting, removing or reordering any member, including a property accessor, shifts every
    /// later slot and calls the wrong native function.
    /// </summary>
    [ComImport, Guid("DBDC1F60-DB1E-4349-9546-FED090427749"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexClient
    {
        /// <summary>
        /// Both string arguments here cross as BSTRs. The sync mode enum crosses as its underlying
        /// integer, so its numeric values must match the native definition.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Connect([In, MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber, [In] DranemexSynchronizationMode syncMode);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StartTracking();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StopTracking();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadCalibrationFromFile([In, MarshalAs(UnmanagedType.BStr)] string bstrFile);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveCalibrationToFile([In, MarshalAs(UnmanagedType.BStr)] string bstrFile);
        /// <summary>
        /// The returned interface pointer is wrapped in a runtime callable wrapper typed as
        /// DranemexCalibAnalyzeDataArray. The input BSTR is built for the call and freed by the
        /// marshaler afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DranemexCalibAnalyzeDataArray GetCalibrationResult([In, MarshalAs(UnmanagedType.BStr)] string bstrFile);
        /// <summary>
        /// In COM interop a bool without MarshalAs crosses as a two-byte VARIANT_BOOL, so block
        /// reaches the native side as -1 for true and 0 for false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddCalibrationPoint([In] float x, [In] float y, [In] int numGoodSamples, [In] bool block);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void CalculateAndSetCalibration();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearCalibration();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoveCalibrationPoints([In] DranemexEye eye, [In] float x, [In] float y, [In] float radius);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void InterruptAddCalibrationPoint();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetNumPendingPostGazeData();
        /// <summary>
        /// Both BSTRs come back as out parameters. The marshaler turns each into a managed string
        /// and frees the native copy, so the caller holds no native memory.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetSerialNumber([MarshalAs(UnmanagedType.BStr)] out string pSerialDiodeController, [MarshalAs(UnmanagedType.BStr)] out string pSerialCamera);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void PerformSystemCheck();
        /// <summary>
        /// The struct is filled through the hidden retval pointer and copied into the managed
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        DranemexTimeStamp GetTimeStamp();

        /// <summary>
        /// A property takes one vtable slot per accessor, in declaration order, so get sits before
        /// set here.
        /// </summary>
        DranemexGazeDataDelivery GazeDataDelivery
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] set;
        }

        /// <summary>
        /// Read-only, so only a get slot exists; adding a setter would add a slot in the middle of
        /// the vtable.
        /// </summary>
        bool IsConnected
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get;
        }
    }

    /// <summary>
    /// Reached by casting a client object to this type; if the object does not answer
    /// QueryInterface for this IID, the cast throws InvalidCastException.
    /// </summary>
    [ComImport, Guid("556F9890-2EE6-4F57-9FE7-3C8C5327D502"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexClient2
    {
        /// <summary>
        /// The struct is copied to native memory before the call and copied back afterwards because
        /// of [In, Out], so native changes to pExtensions become visible in the caller's variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void EnableProtocolExtensions([In, Out] ref DranemexProtocolExtension pExtensions);
    }

    [ComImport, Guid("5F576D9D-0CBE-47EA-9A66-3AE6C0C1CF3C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexClient3
    {
        /// <summary>
        /// realm crosses as an unsigned 32-bit value; IDranemexClient4 takes the same bits as a
        /// signed int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Authorize([In] uint realm, [In, MarshalAs(UnmanagedType.BStr)] string key);
        /// <summary>
        /// Returns PPUInfo by value through the hidden retval; compare PPUInfoVB6 for the signed
        /// layout.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        PPUInfo GetPPUInfo();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        uint GetLastUnauthorizedRealm();
    }

    /// <summary>
    /// Signed-integer twins of the IDranemexClient3 members, for callers that cannot use unsigned types;
    /// the bit patterns are shared, so 0x80000000 reads as -2147483648 here.
    /// </summary>
    [ComImport, Guid("A0D64A9E-9B6D-4C46-9C79-7EE61BBB546E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexClient4
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AuthorizeVB6([In] int realm, [In, MarshalAs(UnmanagedType.BStr)] string key);
        /// <summary>
        /// PPUInfoVB6 has the same 16-byte layout as PPUInfo, so only the reading of the sign bit
        /// differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        PPUInfoVB6 GetPPUInfoVB6();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetLastUnauthorizedRealmVB6();
    }

    [ComImport, Guid("46468066-62A6-4D0C-9B3F-7127A0D233AC"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexClient5
    {
        /// <summary>
        /// The getter returns a copy of CalibPlane, so changing it has no effect until it is passed
        /// back through SetCalibPlane.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        CalibPlane GetCalibPlane();
        /// <summary>
        /// Passed by reference with [In] only: native code receives a pointer, but no changes are
        /// copied back to the caller's struct.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetCalibPlane([In] ref CalibPlane plane);
    }


    /// <summary>
    /// A single-method extension reached by casting, like the other numbered client interfaces; its
    /// slot layout is independent of IDranemexClient.
    /// </summary>
    [ComImport, Guid("A01D6FC5-3B3C-4EF1-A415-B01A33109228"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexClient6
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int GetTimeStamp2();
    }

    /// <summary>
    /// Start and Stop take no arguments, so any configuration has to reach the object through other
    /// means.
    /// </summary>
    [ComImport, Guid("0F758D0E-249C-44AE-83C0-13E7F1AB0E96"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexServiceBrowser
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Start();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stop();
    }

    /// <summary>
    /// Every timestamp argument is passed by reference with [In] only, so native code reads through
    /// a pointer and the caller's structs stay unchanged; each result is a new struct returned by
    /// value.
    /// </summary>
    [ComImport, Guid("0FEF2CF9-2989-46F0-9578-422F97D3B7F1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexTimeUtilities
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        DranemexTimeStamp ElapsedTime([In] ref DranemexTimeStamp pStart, [In] ref DranemexTimeStamp pStop);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        DranemexTimeStamp AddTime([In] ref DranemexTimeStamp pTime1, [In] ref DranemexTimeStamp pTime2);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        DranemexTimeStamp AverageTime([In] ref DranemexTimeStamp pTime1, [In] ref DranemexTimeStamp pTime2);
        /// <summary>
        /// Compare returns a plain int; its meaning for ordering is defined natively and not by
        /// this declaration.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int Compare([In] ref DranemexTimeStamp pTime1, [In] ref DranemexTimeStamp pTime2);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        DranemexTime GetCurrentTime();
    }

    /// <summary>
    /// Its Connect takes only address and port, unlike IDranemexClient.Connect, which also takes a
    /// synchronization mode. The two are separate vtables and cannot be swapped.
    /// </summary>
    [ComImport, Guid("90CB1F17-3093-41BC-A56C-864BF0E81761"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexCalibManager
    {
        /// <summary>
        /// Each getter returns a new runtime callable wrapper around a native point array;
        /// releasing it early with Marshal.ReleaseComObject invalidates any other managed reference
        /// to the same wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DranemexPointDArray GetCalibPoints();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DranemexPointDArray GetIdealCalibPoints();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DranemexPointDArray GetRecalibPoints();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetRecalibPoints([In, MarshalAs(UnmanagedType.Interface)] DranemexPointDArray pPoints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetNumRecalibPoints([In] int NumPoints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDefaultRecalibPoints();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DranemexPointDArray GetRemovePoints();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetRemovePoints([In, MarshalAs(UnmanagedType.Interface)] DranemexPointDArray pPoints);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDefaultRemovePoints();
        /// <summary>
        /// Both end points are passed by reference with [In], so they are read but not written
        /// back; meanNumPixelsPerStep crosses as a 64-bit double.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DranemexPointDArray GetAnimationPoints([In] ref DranemexPointD pPoint0, [In] ref DranemexPointD pPoint1, [In] double meanNumPixelsPerStep);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Connect([In, MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoveCalibrationPoints();
        /// <summary>
        /// Both bool arguments cross as VARIANT_BOOL, as for every other bool on these IUnknown
        /// interfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void BeginCalibrationProcess([In] DranemexCalibType type, [In] bool randomizePointOrder, [In] bool recomputeForEachPoint);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ProcessPoint();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        DranemexPointD GetCalibrationProcessPoint();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void InterruptCalibrationProcess();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LoadCalibrationFromFile([In, MarshalAs(UnmanagedType.BStr)] string bstrFilePath);
        /// <summary>
        /// saveManagerFile crosses as VARIANT_BOOL. The file path is converted to a BSTR that lives
        /// only for the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SaveCalibrationToFile([In, MarshalAs(UnmanagedType.BStr)] string bstrFilePath, [In] bool saveManagerFile);
        /// <summary>
        /// The returned BSTR is converted to a managed string and freed by the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetManagerFilePath([In, MarshalAs(UnmanagedType.BStr)] string bstrCalibrationFilePath);
    }

    /// <summary>
    /// Points go in by value: each call copies the DranemexPointD struct onto the call stack, so
    /// later changes to the caller's point do not affect the array.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("5614D94C-BA83-4EB1-A4DE-1B5CDC2BCEA5")]
    public interface IDranemexPointDArray
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Add([In] DranemexPointD point);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Remove([In] DranemexPointD point);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Clear();
        /// <summary>
        /// Returns a copy of the element at index; the declaration puts no bound on index, so
        /// out-of-range handling is left to the native side and shows up as a COMException if it
        /// fails.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        DranemexPointD GetAt([In] int index);
        /// <summary>
        /// Takes another array's interface pointer, so arrays returned by IDranemexCalibManager can
        /// be passed straight in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddArray([In, MarshalAs(UnmanagedType.Interface)] DranemexPointDArray pArray);
    }

    /// <summary>
    /// Its StartCalibration takes only the type and the randomize flag, unlike
    /// BeginCalibrationProcess, which also takes recomputeForEachPoint.
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("E8CB589B-507C-4F1A-A83D-EE99DBA23EF7")]
    public interface IDranemexCalibProc
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Connect([In, MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StartCalibration([In] DranemexCalibType calibType, [In] bool randomizePointOrder);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ContinueCalibration();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void InterruptCalibration();
    }

    /// <summary>
    /// Connect and Disconnect have the same shape as on IDranemexCalibProc and
    /// IDranemexTrackStatus, but each sits in its own vtable under its own IID.
    /// </summary>
    [ComImport, Guid("6785373F-85C6-4B77-94D4-B4681049A40F"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexCalibPlot
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Connect([In, MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetData([In, MarshalAs(UnmanagedType.BStr)] string bstrFilePath);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void UpdateData();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearData();
    }

    /// <summary>
    /// Start and Stop follow Connect in the vtable, so the slot order is Connect, Disconnect,
    /// Start, Stop after the three IUnknown slots.
    /// </summary>
    [ComImport, Guid("567F2C42-2BEC-4504-B2BE-1710B0D87B9A"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDranemexTrackStatus
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Connect([In, MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In] int portNumber);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Disconnect();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Start();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stop();
    }

    /// <summary>
    /// With no InterfaceType attribute the interface defaults to dual, so IDispatch's four methods
    /// come before these members in the vtable. The DispIds serve late-bound callers.
    /// </summary>
    [ComImport, Guid("505918D0-DBE5-48B7-8A59-9EAF717E1CB5"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IDranemexGazeDataHolder
    {
        /// <summary>
        /// The gaze data struct crosses by reference with [In], so native code reads it but no
        /// changes are copied back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void SetGazeData([In] ref DranemexGazeData pGazeData);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        DranemexGazeData GetGazeData();
    }

    /// <summary>
    /// With Pack=4 and ten four-byte fields there is no padding, giving 40 bytes per element. The
    /// field order must match the native struct exactly, or values land in the wrong members.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct DranemexCalibAnalyzeData
    {
        public float truePointX;
        public float truePointY;
        public float leftMapX;
        public float leftMapY;
        /// <summary>
        /// The validity fields are 32-bit ints among the floats; changing either to another width
        /// would shift the offset of every later field.
        /// </summary>
        public int leftValidity;
        public float leftQuality;
        public float rightMapX;
        public float rightMapY;
        public int rightValidity;
        public float rightQuality;
    }

    /// <summary>
    /// Four uint fields give 16 bytes with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PPUInfo
    {
        public uint version;
        public uint isEnabled;
        public uint realmId;
        public uint isAuthorized;
    }

    /// <summary>
    /// Three doubles at Pack=8 give 24 bytes with each field on an 8-byte boundary.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct Dranemex3DVectorDouble
    {
        public double x;
        public double y;
        public double z;
    }

    /// <summary>
    /// Same 16-byte layout as PPUInfo read as signed values, so for example a realmId of 0xFFFFFFFF
    /// shows here as -1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct PPUInfoVB6
    {
        public int version;
        public int isEnabled;
        public int realmId;
        public int isAuthorized;
    }

    /// <summary>
    /// Constructing this class with new creates the COM object from its class GUID, which
    /// FCanCreate permits. ClassInterfaceType.None means calls go only through the listed
    /// interfaces.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("3E41CBA6-6D66-49AB-BD50-2794E2628B47"), ClassInterface(ClassInterfaceType.None)]
    public class DranemexCalibAnalyzeDataArrayClass : IDranemexCalibAnalyzeDataArray, DranemexCalibAnalyzeDataArray
    {
        /// <summary>
        /// pData crosses as a pointer to a single struct alongside len; the declaration itself does
        /// not say how many elements lie behind that pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Set([In] ref DranemexCalibAnalyzeData pData, [In] int len);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern DranemexCalibAnalyzeData GetAt([In] int index);
        /// <summary>
        /// Size is a read-only property with one getter slot; its value comes from the native
        /// object on each read and is not cached.
        /// </summary>
        public virtual extern int Size { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
    }
}
