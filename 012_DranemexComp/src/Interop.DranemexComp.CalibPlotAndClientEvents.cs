/*
 * Bridges COM connection-point events to .NET delegates for two event sources and supplies the
 * sink class for a third. Each event provider keeps the IConnectionPointContainer passed to its
 * constructor and looks up its connection point lazily in Init on the first add. It then advises
 * one new sink helper per added handler and records the cookie the connection point returns.
 * Remove methods find the first sink whose delegate for that event equals the handler, unadvise
 * it, and release the connection point once the last sink is gone; Dispose unadvises whatever
 * remains. Sink helpers forward each incoming COM callback to their stored delegate and ignore
 * callbacks whose delegate is null.
 */
using System;
using System.Runtime.InteropServices;

namespace DranemexComp {
    
    
    /// <summary>
    /// Exposes the DDranemexCalibManagerEvents events as .NET events. Each added handler gets its own
    /// sink, and every sink is advised on one connection point that is looked up on first use.
    /// Every add and remove method holds the monitor on this instance, so subscription changes
    /// never interleave.
    /// </summary>
    internal sealed class DDranemexCalibManagerEvents_EventProvider : DDranemexCalibManagerEvents_Event, IDisposable {
        /// <summary>
        /// Set once by the constructor from the source object; Init queries it each time the
        /// connection point has to be found again.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink per added handler across all six events, in add order. It is null before
        /// the first add and again after the last remove or Dispose, which is why the remove
        /// methods check it for null.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Non-null while connected; the add methods treat a null value as the signal to call Init,
        /// and remove and Dispose set it back to null together with the sink list.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Finds the connection point for the event interface identified by the GUID built below
        /// and starts a fresh, empty sink list. Callers hold the monitor. If FindConnectionPoint
        /// throws, m_ConnectionPoint stays null, so the next add calls Init again.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            System.Guid _g1 = new System.Guid(new byte[16] {
                    142,
                    237,
                    208,
                    156,
                    208,
                    234,
                    152,
                    65,
                    158,
                    230,
                    181,
                    158,
                    1,
                    69,
                    191,
                    29});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref _g1, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            // The list is created only after the connection point is stored, so a connected
            // provider has a non-null list for remove and Dispose to walk.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Adds one sink per call. Adding the same handler twice advises two sinks, so the handler
        /// runs twice per event until it has been removed twice.
        /// </summary>
        public void add_OnPointProcessed(DDranemexCalibManagerEvents_OnPointProcessedEventHandler handler) {
            // Locks on the instance itself, the same object that every add, remove and Dispose
            // here locks, so they run one at a time; outside code that locks the provider also
            // blocks them.
            System.Threading.Monitor.Enter(this);
            try {
                // Connects lazily; the first add of any of the six events performs the lookup and
                // later adds reuse it.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = new DDranemexCalibManagerEvents_SinkHelper();
                int cookie = 0;
                // Advise runs before the delegate is stored. If Advise throws, the new sink is
                // neither recorded nor given the handler, and the list is unchanged.
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                // The cookie is kept so remove and Dispose can pass it back to Unadvise for
                // exactly this sink.
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnPointProcessedDelegate = handler;
                // The sink joins the shared list only after Advise succeeded, so every listed sink
                // has a valid cookie.
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removes at most one subscription: the first sink, in add order, whose OnPointProcessed
        /// delegate equals handler. If no sink matches, or nothing was added yet, the call changes
        /// nothing.
        /// </summary>
        public void remove_OnPointProcessed(DDranemexCalibManagerEvents_OnPointProcessedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int index = 0;
                    // count is read before RemoveAt and covers sinks for all six events, so count
                    // <= 1 below means the list just became empty. Example: with sinks
                    // [OnPointProcessed A, OnCalibrationSet B], removing A sees count 2 and keeps
                    // the connection point; removing B afterwards sees count 1 and releases it.
                    int count = this.m_aEventSinkHelpers.Count;
                    if ((0 < count)) {
                        for (
                         ; (index < count); 
                         index = (index + 1)) {
                            DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = ((DDranemexCalibManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // The null check skips sinks made for the other events, whose
                            // OnPointProcessed field was never set, before Equals is called.
                            if (((eventSinkHelper.m_OnPointProcessedDelegate != null) 
                                        && eventSinkHelper.m_OnPointProcessedDelegate.Equals(handler))) {
                                // The loop breaks right after RemoveAt, so the indexes shifted by
                                // the removal are never read.
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                // Unadvise with the stored cookie detaches this one sink from the
                                // source; the other sinks stay advised.
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                if ((count <= 1)) {
                                    // Releasing and nulling both fields returns the provider to
                                    // its unconnected state, so a later add calls Init again.
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Same steps as add_OnPointProcessed; only the delegate field set on the new sink differs,
        /// and that field is what the matching remove compares.
        /// </summary>
        public void add_OnCalibrationProcessEnded(DDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = new DDranemexCalibManagerEvents_SinkHelper();
                int cookie = 0;
                // This sink gets its own cookie even when sinks for other events are already
                // advised on the same connection point.
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnCalibrationProcessEndedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Compares handler against m_OnCalibrationProcessEndedDelegate. Equals is delegate
        /// equality, so a handler built from the same target and method as the added one matches
        /// even when it is a different delegate instance.
        /// </summary>
        public void remove_OnCalibrationProcessEnded(DDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int index = 0;
                    int count = this.m_aEventSinkHelpers.Count;
                    if ((0 < count)) {
                        for (
                         ; (index < count); 
                         index = (index + 1)) {
                            DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = ((DDranemexCalibManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnCalibrationProcessEndedDelegate != null) 
                                        && eventSinkHelper.m_OnCalibrationProcessEndedDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // Here too count was taken before RemoveAt, so the release happens
                                // only when this was the one sink left for any event.
                                if ((count <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Joins the same sink list and connection point as the other five events; one Init serves
        /// them all.
        /// </summary>
        public void add_OnCalibrationSet(DDranemexCalibManagerEvents_OnCalibrationSetEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // A fresh sink per handler keeps each subscription's cookie separate, so removing
                // one never unadvises another.
                DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = new DDranemexCalibManagerEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnCalibrationSetDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Only sinks whose m_OnCalibrationSetDelegate is set can match; handlers added for other
        /// events are left alone even if they are the same method.
        /// </summary>
        public void remove_OnCalibrationSet(DDranemexCalibManagerEvents_OnCalibrationSetEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int index = 0;
                    int count = this.m_aEventSinkHelpers.Count;
                    if ((0 < count)) {
                        for (
                         ; (index < count); 
                         index = (index + 1)) {
                            DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = ((DDranemexCalibManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnCalibrationSetDelegate != null) 
                                        && eventSinkHelper.m_OnCalibrationSetDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // Example: a single add followed by this remove sees count 1, so
                                // the connection point is released and both fields become null.
                                if ((count <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Calls Init first if a previous remove or Dispose left the provider unconnected.
        /// </summary>
        public void add_OnCalibPointsChanged(DDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = new DDranemexCalibManagerEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                // The handler is stored after Advise returns; until then the sink holds no handler
                // for this event.
                eventSinkHelper.m_OnCalibPointsChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removing a handler that was never added, or one already removed, finds no match and
        /// leaves the sinks and connection point untouched.
        /// </summary>
        public void remove_OnCalibPointsChanged(DDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int index = 0;
                    int count = this.m_aEventSinkHelpers.Count;
                    if ((0 < count)) {
                        for (
                         ; (index < count); 
                         index = (index + 1)) {
                            DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = ((DDranemexCalibManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnCalibPointsChangedDelegate != null) 
                                        && eventSinkHelper.m_OnCalibPointsChangedDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // The list becomes empty only when count was 1 before RemoveAt;
                                // the release and both nulls happen in that case alone.
                                if ((count <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Same lazy connect, Advise, record pattern as the other add methods, holding the monitor
        /// for the whole sequence.
        /// </summary>
        public void add_OnRecalibPointsChanged(DDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = new DDranemexCalibManagerEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnRecalibPointsChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Matches on m_OnRecalibPointsChangedDelegate; one call removes one sink, so a handler
        /// added twice needs two removes.
        /// </summary>
        public void remove_OnRecalibPointsChanged(DDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int index = 0;
                    int count = this.m_aEventSinkHelpers.Count;
                    if ((0 < count)) {
                        for (
                         ; (index < count); 
                         index = (index + 1)) {
                            DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = ((DDranemexCalibManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnRecalibPointsChangedDelegate != null) 
                                        && eventSinkHelper.m_OnRecalibPointsChangedDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                // Sinks for other events still in the list keep the connection
                                // point alive.
                                if ((count <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// The last of the six add methods; all of them share one lazily found connection point and
        /// one list.
        /// </summary>
        public void add_OnRemovePointsChanged(DDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = new DDranemexCalibManagerEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnRemovePointsChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Finds the first sink whose m_OnRemovePointsChangedDelegate equals handler, unadvises it,
        /// and disconnects if it was the only sink.
        /// </summary>
        public void remove_OnRemovePointsChanged(DDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int index = 0;
                    int count = this.m_aEventSinkHelpers.Count;
                    if ((0 < count)) {
                        for (
                         ; (index < count); 
                         index = (index + 1)) {
                            DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = ((DDranemexCalibManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnRemovePointsChangedDelegate != null) 
                                        && eventSinkHelper.m_OnRemovePointsChangedDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                if ((count <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// The cast throws InvalidCastException if obj does not implement
        /// IConnectionPointContainer. No connection is made here; the first add does that.
        /// </summary>
        public DDranemexCalibManagerEvents_EventProvider(object obj) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj));
        }
        
        /// <summary>
        /// Unadvises every sink that is still advised and releases the connection point, then
        /// suppresses finalization. A later add connects again through Init.
        /// </summary>
        public void Dispose() {
            // Holding the monitor keeps Dispose from running between an add's Advise and its list
            // insertion.
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint != null)) {
                    // Reached only while connected, so the list is non-null; it may hold sinks for
                    // any mix of the six events.
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        DDranemexCalibManagerEvents_SinkHelper eventSinkHelper = ((DDranemexCalibManagerEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// Sink object that the plot event provider advises, one per added handler.
    /// ClassInterfaceType.None exposes only the implemented event interface to COM, and FHidden
    /// hides the type in type libraries.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class _IDranemexCalibPlotEvents_SinkHelper : _IDranemexCalibPlotEvents {
        
        /// <summary>
        /// Set by the provider after Advise; null until then, so a callback that arrives earlier
        /// does nothing.
        /// </summary>
        public _IDranemexCalibPlotEvents_OnSelectedPointsChangedEventHandler m_OnSelectedPointsChangedDelegate;
        
        /// <summary>
        /// Cookie returned by Advise, used by remove and Dispose to Unadvise this sink; 0 until it
        /// is assigned.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// Forwards the plot passed by the source to the handler on the calling thread; with no
        /// handler set the call is ignored.
        /// </summary>
        public void OnSelectedPointsChanged(IDranemexCalibPlot dranemexCalibPlot) {
            if ((this.m_OnSelectedPointsChangedDelegate != null)) {
                this.m_OnSelectedPointsChangedDelegate(dranemexCalibPlot);
                return;
            }
        }
        
        internal _IDranemexCalibPlotEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnSelectedPointsChangedDelegate = null;
        }
    }
    
    /// <summary>
    /// Same connection-point pattern as the calibration manager provider, for an interface with a
    /// single event: its own lazy Init, one sink per added handler, and a lock on the instance for
    /// every change.
    /// </summary>
    internal sealed class _IDranemexCalibPlotEvents_EventProvider : _IDranemexCalibPlotEvents_Event, IDisposable {
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        /// <summary>
        /// Looks up the plot event connection point from the GUID bytes below and starts an empty
        /// sink list; called only with the monitor held and while m_ConnectionPoint is null.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            System.Guid _g1 = new 
                System.Guid(new byte[16] {
                        121,
                        12,
                        160,
                        184,
                        164,
                        83,
                        173,
                        68,
                        169,
                        181,
                        167,
                        250,
                        32,
                        63,
                        225,
                        205});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref _g1, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// With one event here, the list holds only sinks added by this method, so its count is the
        /// number of live subscriptions.
        /// </summary>
        public void add_OnSelectedPointsChanged(_IDranemexCalibPlotEvents_OnSelectedPointsChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IDranemexCalibPlotEvents_SinkHelper eventSinkHelper = 
                    new _IDranemexCalibPlotEvents_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(eventSinkHelper, out cookie);
                eventSinkHelper.m_dwCookie = cookie;
                eventSinkHelper.m_OnSelectedPointsChangedDelegate = handler;
                this.m_aEventSinkHelpers.Add(eventSinkHelper);
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Removes the first sink whose delegate equals handler. When it was the only one (count 1
        /// before RemoveAt), the connection point is released and both fields nulled, so the next
        /// add reconnects.
        /// </summary>
        public void remove_OnSelectedPointsChanged(_IDranemexCalibPlotEvents_OnSelectedPointsChangedEventHandler handler) {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_aEventSinkHelpers != null)) {
                    int index = 0;
                    int count = this.m_aEventSinkHelpers.Count;
                    if ((0 < count)) {
                        for (
                         ; (index < count); 
                         index = (index + 1)) {
                            _IDranemexCalibPlotEvents_SinkHelper eventSinkHelper = ((_IDranemexCalibPlotEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((eventSinkHelper.m_OnSelectedPointsChangedDelegate != null) 
                                        && eventSinkHelper.m_OnSelectedPointsChangedDelegate.Equals(handler))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                                if ((count <= 1)) {
                                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                    this.m_ConnectionPoint = null;
                                    this.m_aEventSinkHelpers = null;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Stores the source as its container interface; the cast fails at once if the source lacks
        /// one.
        /// </summary>
        public _IDranemexCalibPlotEvents_EventProvider(object obj) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(obj));
        }
        
        /// <summary>
        /// Unadvises each remaining sink by its cookie, releases the connection point and clears
        /// both fields under the lock. Calling it again, or before any add, finds m_ConnectionPoint
        /// null and only suppresses finalization.
        /// </summary>
        public void Dispose() {
            System.Threading.Monitor.Enter(this);
            try {
                if ((this.m_ConnectionPoint != null)) {
                    int count = this.m_aEventSinkHelpers.Count;
                    for (int index = 0; (index < count); index = (index + 1)) {
                        _IDranemexCalibPlotEvents_SinkHelper eventSinkHelper = ((_IDranemexCalibPlotEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                        this.m_ConnectionPoint.Unadvise(eventSinkHelper.m_dwCookie);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(this.m_ConnectionPoint);
                    this.m_ConnectionPoint = null;
                    this.m_aEventSinkHelpers = null;
                }
            }
            finally {
                System.Threading.Monitor.Exit(this);
            }
            System.GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// Sink for the client event interface with eight callbacks. Each callback forwards its
    /// arguments to the matching delegate field and returns without effect when that field is null,
    /// so an instance with only one delegate set responds to that event alone.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class DDranemexClientEvents_SinkHelper : DDranemexClientEvents {
        
        /// <summary>
        /// One public delegate field per callback, assigned from outside this class; the
        /// constructor starts every one at null.
        /// </summary>
        public DDranemexClientEvents_OnGazeDataEventHandler m_OnGazeDataDelegate;
        
        public DDranemexClientEvents_OnCalibrationGazeDataEventHandler m_OnCalibrationGazeDataDelegate;
        
        public DDranemexClientEvents_OnPostGazeDataEventHandler m_OnPostGazeDataDelegate;
        
        public DDranemexClientEvents_OnPostCalibrationGazeDataEventHandler m_OnPostCalibrationGazeDataDelegate;
        
        public DDranemexClientEvents_OnTrackingStartedEventHandler m_OnTrackingStartedDelegate;
        
        public DDranemexClientEvents_OnTrackingStoppedEventHandler m_OnTrackingStoppedDelegate;
        
        public DDranemexClientEvents_OnAddCalibrationPointStartedEventHandler m_OnAddCalibrationPointStartedDelegate;
        
        public DDranemexClientEvents_OnAddCalibrationPointEndedEventHandler m_OnAddCalibrationPointEndedDelegate;
        
        /// <summary>
        /// Cookie for this sink's connection; starts at 0 until assigned.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// The gaze data arrives as object and is handed to the handler unchanged; nothing here
        /// casts or inspects it.
        /// </summary>
        public void OnGazeData(object gazeData) {
            if ((this.m_OnGazeDataDelegate != null)) {
                this.m_OnGazeDataDelegate(gazeData);
                return;
            }
        }
        
        public void OnCalibrationGazeData(object calibrationGazeData) {
            if ((this.m_OnCalibrationGazeDataDelegate != null)) {
                this.m_OnCalibrationGazeDataDelegate(calibrationGazeData);
                return;
            }
        }
        
        /// <summary>
        /// Uses its own delegate field, separate from OnGazeData, so a handler for one does not
        /// receive the other even though both carry gaze data as object.
        /// </summary>
        public void OnPostGazeData(object gazeData) {
            if ((this.m_OnPostGazeDataDelegate != null)) {
                this.m_OnPostGazeDataDelegate(gazeData);
                return;
            }
        }
        
        public void OnPostCalibrationGazeData(object calibrationGazeData) {
            if ((this.m_OnPostCalibrationGazeDataDelegate != null)) {
                this.m_OnPostCalibrationGazeDataDelegate(calibrationGazeData);
                return;
            }
        }
        
        public void OnTrackingStarted() {
            if ((this.m_OnTrackingStartedDelegate != null)) {
                this.m_OnTrackingStartedDelegate();
                return;
            }
        }
        
        /// <summary>
        /// errorCode is passed through as received; no value is interpreted here.
        /// </summary>
        public void OnTrackingStopped(int errorCode) {
            if ((this.m_OnTrackingStoppedDelegate != null)) {
                this.m_OnTrackingStoppedDelegate(errorCode);
                return;
            }
        }
        
        public void OnAddCalibrationPointStarted() {
            if ((this.m_OnAddCalibrationPointStartedDelegate != null)) {
                this.m_OnAddCalibrationPointStartedDelegate();
                return;
            }
        }
        
        /// <summary>
        /// Like OnTrackingStopped, the error code goes to the handler unchanged, and the call is a
        /// no-op when no handler is set.
        /// </summary>
        public void OnAddCalibrationPointEnded(int errorCode) {
            if ((this.m_OnAddCalibrationPointEndedDelegate != null)) {
                this.m_OnAddCalibrationPointEndedDelegate(errorCode);
                return;
            }
        }
        
        /// <summary>
        /// Internal, so instances are created only within this assembly; every delegate starts null
        /// and the cookie starts at 0.
        /// </summary>
        internal DDranemexClientEvents_SinkHelper() {
            this.m_dwCookie = 0;
            this.m_OnGazeDataDelegate = null;
            this.m_OnCalibrationGazeDataDelegate = null;
            this.m_OnPostGazeDataDelegate = null;
            this.m_OnPostCalibrationGazeDataDelegate = null;
            this.m_OnTrackingStartedDelegate = null;
            this.m_OnTrackingStoppedDelegate = null;
            this.m_OnAddCalibrationPointStartedDelegate = null;
            this.m_OnAddCalibrationPointEndedDelegate = null;
        }
    }
}
