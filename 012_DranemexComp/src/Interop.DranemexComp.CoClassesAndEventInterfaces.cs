/*
 * Declares the managed side of a COM type library. It has three creatable classes whose extern
 * members the runtime forwards to native objects, plus the structs and enums passed across that
 * boundary, the event delegates, and the IUnknown-based source interfaces that native code calls
 * back through. A caller creates DranemexServiceBrowserClass, subscribes to its service events and
 * calls Start. Each DranemexServiceEntry it delivers carries a hostname and int port that go into
 * DranemexTrackStatusClass.Connect. DranemexTimeUtilitiesClass does arithmetic on
 * DranemexTimeStamp values. Struct layouts and interface member orders must match the native
 * definitions exactly, because these declarations cannot detect a mismatch themselves.
 */
#pragma warning disable CS1591

namespace DranemexComp
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    ///DranemexComp.DranemexServiceBrowserClass
    ///</summary>
    [ComSourceInterfacesAttribute("DranemexComp._IDranemexServiceBrowserEvents\0\0")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [GuidAttribute("B45D052F-65D5-4AA7-AB07-4EB19029E617")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImport()]
    public class DranemexServiceBrowserClass : DranemexServiceBrowser, IDranemexServiceBrowser, _IDranemexServiceBrowserEvents_Event
    {
        
        // Methods
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Start();
        
        /// <summary>
        /// ClassInterfaceType.None gives the class no interface of its own, so a call here is
        /// dispatched through the implemented IDranemexServiceBrowser. That interface's slot order,
        /// not the order of declarations in this class, decides which native method runs.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Stop();

        /// <summary>
        /// The event has no managed backing field. Adding a handler goes through the source
        /// interface named in ComSourceInterfacesAttribute, which hooks a sink onto the native
        /// object, so the handler runs when native code calls
        /// _IDranemexServiceBrowserEvents.OnServiceAdded.
        /// </summary>
        public virtual extern event _IDranemexServiceBrowserEvents_OnServiceAddedEventHandler OnServiceAdded;

        /// <summary>
        /// Updated delivers a complete DranemexServiceEntry, just as Added does, so a handler can
        /// replace its stored copy rather than merge fields.
        /// </summary>
        public virtual extern event _IDranemexServiceBrowserEvents_OnServiceUpdatedEventHandler OnServiceUpdated;

        /// <summary>
        /// Unlike the other two events, its handler type takes only a BSTR-marshalled service name.
        /// </summary>
        public virtual extern event _IDranemexServiceBrowserEvents_OnServiceRemovedEventHandler OnServiceRemoved;
    }

    /// <summary>
    /// Pack=4 caps field alignment at four bytes. In a 64-bit process, hostname occupies offsets 0
    /// to 7 and port 8 to 11, and model starts at 12 instead of being padded to 16. The native
    /// struct must use the same packing.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
    public struct DranemexServiceEntry
    {
        
        // Fields
        [MarshalAsAttribute(UnmanagedType.BStr)]
        public string hostname;
        
        /// <summary>
        /// Plain 32-bit port number, suitable for passing straight to DranemexTrackStatusClass.Connect.
        /// </summary>
        public int port;
        
        /// <summary>
        /// Each BStr field is converted from a native BSTR into a managed string when an entry is
        /// marshalled in. A null BSTR arrives as null, so a handler should check before using the
        /// field.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.BStr)]
        public string model;
        
        [MarshalAsAttribute(UnmanagedType.BStr)]
        public string name;
        
        [MarshalAsAttribute(UnmanagedType.BStr)]
        public string pid;

        [MarshalAsAttribute(UnmanagedType.BStr)]
        public string version;

        /// <summary>
        /// This is the one value that OnServiceRemoved later delivers on its own, so it is the
        /// field to index stored entries by.
        /// </summary>
        [MarshalAsAttribute(UnmanagedType.BStr)]
        public string servicename;
        
        /// <summary>
        /// An enum field marshals as a 4-byte int. A zero-initialised entry reads as
        /// DranemexServiceEntryStatus_UNKNOWN, and any unnamed integer from the native side is kept
        /// as it is, not rejected.
        /// </summary>
        public DranemexServiceEntryStatus status;
    }


    ///DranemexComp.DranemexServiceEntryStatus
    public enum DranemexServiceEntryStatus
    {
        
        ///DranemexServiceEntryStatus_UNKNOWN -> 0
        DranemexServiceEntryStatus_UNKNOWN = 0,
        
        ///DranemexServiceEntryStatus_RUNNING -> 1
        DranemexServiceEntryStatus_RUNNING = 1,
        
        ///DranemexServiceEntryStatus_LOCKED -> 2
        DranemexServiceEntryStatus_LOCKED = 2,
        
        ///DranemexServiceEntryStatus_NOTRUNNING -> 3
        DranemexServiceEntryStatus_NOTRUNNING = 3,
    }


    ///DranemexComp.DranemexTimeUtilitiesClass
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [GuidAttribute("CE86F308-19A7-47BF-82C7-59295E3DB598")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImport()]
    public class DranemexTimeUtilitiesClass : DranemexTimeUtilities, IDranemexTimeUtilities
    {
        
        // Methods
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern DranemexTimeStamp ElapsedTime([In()] ref DranemexTimeStamp pStart, [In()] ref DranemexTimeStamp pStop);
        
        /// <summary>
        /// PreserveSig is not set, so a failing HRESULT from any of these calls is thrown as a
        /// COMException, and the returned struct is the native out value. Both operands are passed
        /// as [In] ref, so callers must hold them in variables; a property or literal cannot be
        /// passed directly.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern DranemexTimeStamp AddTime([In()] ref DranemexTimeStamp pTime1, [In()] ref DranemexTimeStamp pTime2);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern DranemexTimeStamp AverageTime([In()] ref DranemexTimeStamp pTime1, [In()] ref DranemexTimeStamp pTime2);
        
        /// <summary>
        /// Returns a plain int. Its meaning for ordering is defined by the native method, not by
        /// anything declared here.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern int Compare([In()] ref DranemexTimeStamp pTime1, [In()] ref DranemexTimeStamp pTime2);
        
        /// <summary>
        /// Returns wall-clock date and time as a DranemexTime, not a DranemexTimeStamp, so it cannot be
        /// passed straight to ElapsedTime.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern DranemexTime GetCurrentTime();
    }

    /// <summary>
    /// Two 4-byte ints make an 8-byte struct with no padding. A time such as 1.5 seconds is held as
    /// second = 1 and microsecond = 500000. The struct itself enforces no range on either field.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
    public struct DranemexTimeStamp
    {
        
        // Fields
        public int second;
        
        public int microsecond;
    }

    ///DranemexComp.DranemexTrackStatusClass
    [ComSourceInterfacesAttribute("DranemexComp.DDranemexTrackStatusEvents\0DranemexComp._IDranemexTrackStatusEvents\0\0" +
        "")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [GuidAttribute("91E65E16-4922-4C45-B082-824CA78E4D10")]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImport()]
    public class DranemexTrackStatusClass : DranemexTrackStatus, IDranemexTrackStatus, IDispDranemexTrackStatus,
        DDranemexTrackStatusEvents_Event, _IDranemexClientEvents, _IDranemexTrackStatusEvents_Event
    {
        
        // Methods
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Connect([In()] [MarshalAs(UnmanagedType.BStr)] string bstrServerAddress, [In()] int portNumber);
        
        /// <summary>
        /// Disconnect ends the link opened by Connect, whose address is a string and whose port is
        /// an int such as DranemexServiceEntry.port.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Disconnect();
        
        /// <summary>
        /// Start, Stop, Connect and Disconnect all dispatch through an implemented interface. A
        /// failing HRESULT from them surfaces as a COMException, not as a return value.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Start();
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
        
        /// <summary>
        /// These On methods come from _IDranemexClientEvents, which this class implements, and
        /// carry TypeLibFuncFlags.FSource. Calling one from managed code forwards it to the native
        /// object through that interface; it does not notify managed subscribers.
        /// </summary>
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void OnGazeData([In()] ref DranemexGazeData gazeData);
        
        /// <summary>
        /// The DranemexGazeData argument is passed by reference and marked In, the same way as for
        /// OnGazeData.
        /// </summary>
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void OnCalibrationGazeData([In()] ref DranemexGazeData gazeData);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void OnPostGazeData([In()] ref DranemexGazeData gazeData);
        
        /// <summary>
        /// The Post variants take the same DranemexGazeData parameter as their plain counterparts,
        /// so one handler body can serve both.
        /// </summary>
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void OnPostCalibrationGazeData([In()] ref DranemexGazeData gazeData);
        
        /// <summary>
        /// Takes no arguments, while OnTrackingStopped carries an HRESULT, so only the stop side
        /// reports a status code.
        /// </summary>
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void OnTrackingStarted();

        /// <summary>
        /// MarshalAs(UnmanagedType.Error) passes the HRESULT through as a raw int instead of
        /// throwing. A negative value has the failure bit set; for example, 0x80004005 arrives as
        /// -2147467259, and 0 means success.
        /// </summary>
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void OnTrackingStopped([In()] [MarshalAs(UnmanagedType.Error)] int hr);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void OnAddCalibrationPointStarted();
        
        /// <summary>
        /// Uses the same raw-HRESULT convention as OnTrackingStopped. Test hr &lt; 0 for failure
        /// rather than expecting an exception.
        /// </summary>
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void OnAddCalibrationPointEnded([In()] [MarshalAs(UnmanagedType.Error)] int hr);
    }

    ///DranemexComp.DranemexProtocolExtension
    public enum DranemexProtocolExtension
    {
        
        ///DranemexProtocolExtension_None -> 0
        DranemexProtocolExtension_None = 0,
        
        ///DranemexProtocolExtension_PowerState -> 1
        DranemexProtocolExtension_PowerState = 1,
        
        ///DranemexProtocolExtension_HotPlug -> 2
        DranemexProtocolExtension_HotPlug = 2,
        
        ///DranemexProtocolExtension_Configuration -> 4
        DranemexProtocolExtension_Configuration = 4,
        
        ///DranemexProtocolExtension_Logging -> 8
        DranemexProtocolExtension_Logging = 8,
        
        ///DranemexProtocolExtension_Experimental -> 16
        DranemexProtocolExtension_Experimental = 16,
        
        ///DranemexProtocolExtension_Authorize -> 32
        DranemexProtocolExtension_Authorize = 32,
        
        ///DranemexProtocolExtension_Naming -> 64
        DranemexProtocolExtension_Naming = 64,
        
        ///DranemexProtocolExtension_FrameRate -> 128
        DranemexProtocolExtension_FrameRate = 128,
        
        ///DranemexProtocolExtension_PayPerUse -> 256
        DranemexProtocolExtension_PayPerUse = 256,
        
        ///DranemexProtocolExtension_CalibPlane -> 1024
        DranemexProtocolExtension_CalibPlane = 1024,
        
        ///DranemexProtocolExtension_All -> 65535
        DranemexProtocolExtension_All = 65535,
    }


    /// <summary>
    /// Four 4-byte floats sit at offsets 0, 4, 8 and 12, for 16 bytes in all, so Pack=4 adds no
    /// padding. The field order must match the native struct.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack=4)]
    public struct DranemexRectF
    {
        
        // Fields
        public float left;
        
        public float top;
        
        public float right;
        
        public float bottom;
    }

    ///DranemexComp.DranemexSynchronizationMode
    public enum DranemexSynchronizationMode
    {
        
        ///DranemexSynchronizationMode_None -> 1
        DranemexSynchronizationMode_None = 1,
        
        ///DranemexSynchronizationMode_Server -> 2
        DranemexSynchronizationMode_Server = 2,
        
        ///DranemexSynchronizationMode_Local -> 3
        DranemexSynchronizationMode_Local = 3,
    }

    /// <summary>
    /// Eight 2-byte shorts with Pack=2 give 16 bytes at even offsets, with no padding. dayofweek
    /// sits between month and day, so code that fills the struct by position must follow that
    /// order.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack=2)]
    public struct DranemexTime
    {
        
        // Fields
        public short year;
        
        public short month;
        
        /// <summary>
        /// Nothing here derives dayofweek from year, month and day. It holds whatever the native
        /// side or the caller puts in it.
        /// </summary>
        public short dayofweek;
        
        public short day;
        
        public short hour;
        
        public short minute;
        
        public short second;

        /// <summary>
        /// Milliseconds, unlike the microseconds in DranemexTimeStamp.
        /// </summary>
        public short milliseconds;
    }

    #region EventHandlers
    /// <summary>
    /// ComVisible(false) keeps these handler types out of any type library exported from this
    /// assembly, so they exist only as managed event signatures.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IDranemexServiceBrowserEvents_OnServiceAddedEventHandler([In()] ref DranemexComp.DranemexServiceEntry serviceEntry);

    /// <summary>
    /// Takes a string rather than a DranemexServiceEntry. That is why Removed has its own delegate
    /// type, while Added and Updated share a signature.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IDranemexServiceBrowserEvents_OnServiceRemovedEventHandler([In()] [MarshalAs(UnmanagedType.BStr)] string servicename);

    [ComVisible(false)]
    public delegate void _IDranemexServiceBrowserEvents_OnServiceUpdatedEventHandler([In()] ref DranemexComp.DranemexServiceEntry serviceEntry);

    [ComVisible(false)]
    public delegate void _IDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler();

    /// <summary>
    /// Every delegate here with an int hr parameter marshals it with UnmanagedType.Error. The
    /// handler therefore receives the raw HRESULT and must test it itself.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler([In()] [MarshalAs(UnmanagedType.Error)] int hr);

    [ComVisible(false)]
    public delegate void _IDranemexCalibManagerEvents_OnCalibrationSetEventHandler();

    [ComVisible(false)]
    public delegate void _IDranemexCalibManagerEvents_OnPointProcessedEventHandler([In()] [MarshalAs(UnmanagedType.Error)] int hr);

    [ComVisible(false)]
    public delegate void _IDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler();

    [ComVisible(false)]
    public delegate void _IDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler();

    /// <summary>
    /// The plot arrives as an interface pointer wrapped in a runtime callable wrapper, which the
    /// handler can call back into directly.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IDranemexCalibPlotEvents_OnSelectedPointsChangedEventHandler([In()] [MarshalAs(UnmanagedType.Interface)] IDranemexCalibPlot pDranemexCalibPlot);

    [ComVisible(false)]
    public delegate void _IDranemexCalibProcEvents_OnCalibrationEndEventHandler([In()] [MarshalAs(UnmanagedType.Error)] int hr);

    /// <summary>
    /// virtualKeyCode has no marshalling attribute and passes through unchanged as a 4-byte int.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IDranemexCalibProcEvents_OnKeyDownEventHandler([In()] int virtualKeyCode);

    [ComVisible(false)]
    public delegate void _IDranemexClientEvents_OnAddCalibrationPointEndedEventHandler([In()] [MarshalAs(UnmanagedType.Error)] int hr);

    [ComVisible(false)]
    public delegate void _IDranemexClientEvents_OnAddCalibrationPointStartedEventHandler();

    /// <summary>
    /// The four gaze-data delegates share one signature, matching the four gaze methods of
    /// _IDranemexClientEvents.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IDranemexClientEvents_OnCalibrationGazeDataEventHandler([In()] ref DranemexGazeData gazeData);

    [ComVisible(false)]
    public delegate void _IDranemexClientEvents_OnGazeDataEventHandler([In()] ref DranemexGazeData gazeData);

    [ComVisible(false)]
    public delegate void _IDranemexClientEvents_OnPostCalibrationGazeDataEventHandler([In()] ref DranemexGazeData gazeData);

    [ComVisible(false)]
    public delegate void _IDranemexClientEvents_OnPostGazeDataEventHandler([In()] ref DranemexGazeData gazeData);

    [ComVisible(false)]
    public delegate void _IDranemexClientEvents_OnTrackingStartedEventHandler();

    [ComVisible(false)]
    public delegate void _IDranemexClientEvents_OnTrackingStoppedEventHandler([In()] [MarshalAs(UnmanagedType.Error)] int hr);

    /// <summary>
    /// Receives the HRESULT from _IDranemexTrackStatusEvents.OnStopped.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IDranemexTrackStatusEvents_OnStoppedEventHandler([In()] [MarshalAs(UnmanagedType.Error)] int hr);
    #endregion

    #region Interfaces
    /// <summary>
    /// InterfaceIsIUnknown means native code calls these members by vtable position after the three
    /// IUnknown slots. OnServiceAdded is slot 3, OnServiceUpdated slot 4 and OnServiceRemoved slot
    /// 5, so reordering or inserting a member would send callbacks to the wrong method.
    /// </summary>
    [GuidAttribute("21005210-BBAB-4C76-AB17-3D871E7DE14B")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComImport()]
    public interface _IDranemexServiceBrowserEvents
    {
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnServiceAdded([In()] ref DranemexServiceEntry serviceEntry);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnServiceUpdated([In()] ref DranemexServiceEntry serviceEntry);
        
        /// <summary>
        /// Removal carries only the service name, not a full entry. Callers match it against
        /// DranemexServiceEntry.servicename from earlier Added or Updated events.
        /// </summary>
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnServiceRemoved([In()] [MarshalAs(UnmanagedType.BStr)] string servicename);
    }

    /// <summary>
    /// Its six members take vtable slots 3 to 8 in declaration order. The two with an hr argument
    /// report status as a raw int; the other four carry no data.
    /// </summary>
    [GuidAttribute("476DA189-BB09-4624-B4F3-3928671A35D0")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComImport()]
    public interface _IDranemexCalibManagerEvents
    {
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnPointProcessed([In()] [MarshalAs(UnmanagedType.Error)] int hr);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnCalibrationProcessEnded([In()] [MarshalAs(UnmanagedType.Error)] int hr);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnCalibrationSet();
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnCalibPointsChanged();
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnRecalibPointsChanged();
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnRemovePointsChanged();
    }

    /// <summary>
    /// Has one member, in slot 3. FHidden only hides the interface from type-library browsers and
    /// does not change how calls are made.
    /// </summary>
    [GuidAttribute("B8A00C79-53A4-44AD-A9B5-A7FA203FE1CD")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComImport()]
    public interface _IDranemexCalibPlotEvents
    {
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnSelectedPointsChanged([In()] [MarshalAs(UnmanagedType.Interface)] IDranemexCalibPlot pDranemexCalibPlot);
    }

    /// <summary>
    /// OnCalibrationEnd is slot 3 and OnKeyDown is slot 4.
    /// </summary>
    [GuidAttribute("A5312E27-0D3B-436C-8A86-9E138018D9E5")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComImport()]
    public interface _IDranemexCalibProcEvents
    {
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnCalibrationEnd([In()] [MarshalAs(UnmanagedType.Error)] int hr);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnKeyDown([In()] int virtualKeyCode);
    }

    /// <summary>
    /// Slot order matters here as in the other event interfaces. DranemexTrackStatusClass declares the
    /// same members, and both lists must stay in step.
    /// </summary>
    [GuidAttribute("22AC4C12-F2E4-47DA-8767-F390EBB67905")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComImport()]
    public interface _IDranemexClientEvents
    {
        
        /// <summary>
        /// OnGazeData takes slot 3, and the other seven members follow in order up to
        /// OnAddCalibrationPointEnded at slot 10.
        /// </summary>
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnGazeData([In()] ref DranemexGazeData gazeData);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnCalibrationGazeData([In()] ref DranemexGazeData gazeData);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnPostGazeData([In()] ref DranemexGazeData gazeData);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnPostCalibrationGazeData([In()] ref DranemexGazeData gazeData);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnTrackingStarted();
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnTrackingStopped([In()] [MarshalAs(UnmanagedType.Error)] int hr);
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnAddCalibrationPointStarted();
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnAddCalibrationPointEnded([In()] [MarshalAs(UnmanagedType.Error)] int hr);
    }

    /// <summary>
    /// Listed second in DranemexTrackStatusClass's ComSourceInterfacesAttribute, after
    /// DDranemexTrackStatusEvents. Its one member sits in vtable slot 3.
    /// </summary>
    [GuidAttribute("2C703C7C-C6A5-4CCE-84F5-86600654A56F")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FHidden)]
    [ComImport()]
    public interface _IDranemexTrackStatusEvents
    {
        
        [TypeLibFuncAttribute(TypeLibFuncFlags.FSource)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnStopped([In()] [MarshalAs(UnmanagedType.Error)] int hr);
    }
    #endregion

}
#pragma warning restore CS1591
