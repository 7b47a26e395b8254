/*
 * Bridges COM connection-point events from a service browser and from calibration objects to .NET
 * delegates. Each event provider wraps an object that must implement IConnectionPointContainer. On
 * the first handler added, the provider finds the connection point for its outgoing interface. For
 * every handler added after that, it creates a separate sink helper, advises it, and keeps it with
 * its cookie in a list. The COM source calls every advised sink, and a sink forwards a call only
 * to the one delegate it was built with. Removing a handler unadvises the first sink that holds an
 * equal delegate, and removing the last sink releases the connection point so that a later add
 * connects afresh.
 */
namespace DranemexComp
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;
    using System.Collections;
    using System.Reflection;
    using Microsoft.Win32;

    /// <summary>
    /// Sinks are handed to COM through Advise. With no class interface, COM sees a sink only
    /// through the event interface it implements, and the internal constructor lets only code in
    /// this assembly create sinks.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IDranemexServiceBrowserEvents_SinkHelper : _IDranemexServiceBrowserEvents
    {
        
    /// <summary>
    /// The provider that creates a sink sets at most one of these three delegates and leaves the
    /// others null, so a sink built for one event silently drops calls for the other two.
    /// </summary>
    public  _IDranemexServiceBrowserEvents_OnServiceAddedEventHandler m_OnServiceAddedDelegate;
    
    public  _IDranemexServiceBrowserEvents_OnServiceUpdatedEventHandler m_OnServiceUpdatedDelegate;
    
    public  _IDranemexServiceBrowserEvents_OnServiceRemovedEventHandler m_OnServiceRemovedDelegate;
    
    /// <summary>
    /// Holds the cookie that Advise returned for this sink, which is later passed to Unadvise. It
    /// stays 0 until the provider stores the cookie just after Advise succeeds.
    /// </summary>
    public  int m_dwCookie;

    /// <summary>
    /// The COM source calls this for each added service. The entry is handed to the handler by
    /// reference, exactly as received.
    /// </summary>
    public  void OnServiceAdded(ref DranemexServiceEntry a)
    {
     	if ((m_OnServiceAddedDelegate != null))
     	{
     		this.m_OnServiceAddedDelegate(ref a);
;
      	}
    }
    
    public  void OnServiceUpdated(ref DranemexServiceEntry a)
    {
     	if ((m_OnServiceUpdatedDelegate != null))
     	{
     		this.m_OnServiceUpdatedDelegate(ref a);
;
      	}
    }
    
    /// <summary>
    /// A removed service is reported by its string alone, not by a full entry.
    /// </summary>
    public  void OnServiceRemoved(string a)
    {
     	if ((m_OnServiceRemovedDelegate != null))
     	{
     		this.m_OnServiceRemovedDelegate(a);
;
      	}
    }

    /// <summary>
    /// The provider sets the cookie and one delegate right after construction. An event fired
    /// between Advise and the delegate assignment reaches this sink while its delegate is still
    /// null, so that event is dropped.
    /// </summary>
    internal _IDranemexServiceBrowserEvents_SinkHelper()
    {
		        m_dwCookie = 0;
		m_OnServiceAddedDelegate = null;
		m_OnServiceUpdatedDelegate = null;
		m_OnServiceRemovedDelegate = null;
    }
        
    }
    
    /// <summary>
    /// m_ConnectionPoint being null means the provider is not connected. The connection point and
    /// the sink list are set together in Init and cleared together by the last remove or by
    /// Dispose.
    /// </summary>
    internal sealed class _IDranemexServiceBrowserEvents_EventProvider : _IDranemexServiceBrowserEvents_Event, System.IDisposable
    {
        
    private IConnectionPointContainer m_ConnectionPointContainer;
    /// <summary>
    /// Holds one sink per added handler, in the order the handlers were added. The list is null
    /// before the first add and after the last removal.
    /// </summary>
    private ArrayList m_aEventSinkHelpers;
    private IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// Asks the container for the connection point of the outgoing interface that the Guid
    /// identifies; the bytes are read in the layout of the Guid(byte[]) constructor. If
    /// FindConnectionPoint throws, m_ConnectionPoint stays null and the next add tries again.
    /// </summary>
    private void Init()
    {
	IConnectionPoint RetVal = null;
	Guid tmp_guid = new System.Guid(new byte[] {
                        16, 
                        82, 
                        0, 
                        33, 
                        171, 
                        187, 
                        118, 
                        76, 
                        171, 
                        23, 
                        61, 
                        135, 
                        30, 
                        125, 
                        225, 
                        75});
	m_ConnectionPointContainer.FindConnectionPoint(ref tmp_guid, out RetVal);
	m_ConnectionPoint = ((IConnectionPoint)(RetVal));
	// A fresh list is needed on every connect because the last remove and Dispose set the list to
	// null.
	m_aEventSinkHelpers = new ArrayList();
    }
    
    public event _IDranemexServiceBrowserEvents_OnServiceAddedEventHandler OnServiceAdded
    {
    add
    {
	// Locking on the provider serializes add, remove and Dispose, so two threads cannot both see a
	// null connection point and run Init twice.
	lock(this)
	{
	    if ((m_ConnectionPoint == null))
	    {
		Init();
	    }
	    // Each add creates its own sink, even for the same delegate. Adding a handler twice
	    // advises two sinks, so it runs twice per event and needs two removes.
	    _IDranemexServiceBrowserEvents_SinkHelper tmp_sinkHelper = new _IDranemexServiceBrowserEvents_SinkHelper();
	    int tmp_cookie = 0;
	    // If Advise throws, the sink is never added to the list, so there is nothing to undo.
	    m_ConnectionPoint.Advise(tmp_sinkHelper, out tmp_cookie);
	    tmp_sinkHelper.m_dwCookie = tmp_cookie;
	    tmp_sinkHelper.m_OnServiceAddedDelegate = value;
	    m_aEventSinkHelpers.Add(tmp_sinkHelper);
	}
    }
    remove
    {
	// Remove does nothing when the list is null (no handler added yet, or all removed) or when no
	// sink holds an equal delegate.
	lock(this)
	{
	    if ((m_aEventSinkHelpers != null))
	    {
		// tmp_cnt is read before RemoveAt, so tmp_cnt == 1 below means the list has just become
		// empty.
		int tmp_cnt = m_aEventSinkHelpers.Count;
		int i = 0;
		if ((0 < tmp_cnt))
		{
		    do
		    {
			_IDranemexServiceBrowserEvents_SinkHelper tmp_sinkHelper = ((_IDranemexServiceBrowserEvents_SinkHelper)(m_aEventSinkHelpers[i]));
			// Delegate equality compares the target and method, or the invocation list for
			// multicast delegates, so a newly created delegate for the same method and object
			// still matches. Sinks built for other events have null here and are skipped.
			if (((tmp_sinkHelper.m_OnServiceAddedDelegate != null) 
				&& tmp_sinkHelper.m_OnServiceAddedDelegate.Equals(value)))
			{
			    // Example with sinks [A for Added h1, B for Updated h2, C for Added h1]: removing
			    // h1 from Added matches A at i = 0 and unadvises it. Because tmp_cnt is 3, the
			    // connection stays open, and C keeps delivering h1.
			    m_aEventSinkHelpers.RemoveAt(i);
			    m_ConnectionPoint.Unadvise(tmp_sinkHelper.m_dwCookie);
			    if ((tmp_cnt == 1))
			    {
				// With one sink left (tmp_cnt == 1), the connection point is released and both
				// fields are nulled, so the next add goes through Init again.
				System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			    }
			    // Only the first matching sink is removed per call.
			    break;
			}
			i = (i + 1);
		    }
		    while((i < tmp_cnt));
		}
	    }
	}
    }
    }
    
    /// <summary>
    /// Follows the same pattern as OnServiceAdded, but uses the m_OnServiceUpdatedDelegate slot of
    /// each sink.
    /// </summary>
    public event _IDranemexServiceBrowserEvents_OnServiceUpdatedEventHandler OnServiceUpdated
    {
    add
    {
	lock(this)
	{
	    if ((m_ConnectionPoint == null))
	    {
		Init();
	    }
	    _IDranemexServiceBrowserEvents_SinkHelper tmp_sinkHelper = new _IDranemexServiceBrowserEvents_SinkHelper();
	    int tmp_cookie = 0;
	    m_ConnectionPoint.Advise(tmp_sinkHelper, out tmp_cookie);
	    tmp_sinkHelper.m_dwCookie = tmp_cookie;
	    tmp_sinkHelper.m_OnServiceUpdatedDelegate = value;
	    m_aEventSinkHelpers.Add(tmp_sinkHelper);
	}
    }
    remove
    {
	lock(this)
	{
	    if ((m_aEventSinkHelpers != null))
	    {
		int tmp_cnt = m_aEventSinkHelpers.Count;
		int i = 0;
		if ((0 < tmp_cnt))
		{
		    do
		    {
			_IDranemexServiceBrowserEvents_SinkHelper tmp_sinkHelper = ((_IDranemexServiceBrowserEvents_SinkHelper)(m_aEventSinkHelpers[i]));
			if (((tmp_sinkHelper.m_OnServiceUpdatedDelegate != null) 
				&& tmp_sinkHelper.m_OnServiceUpdatedDelegate.Equals(value)))
			{
			    m_aEventSinkHelpers.RemoveAt(i);
			    m_ConnectionPoint.Unadvise(tmp_sinkHelper.m_dwCookie);
			    if ((tmp_cnt == 1))
			    {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			    }
			    break;
			}
			i = (i + 1);
		    }
		    while((i < tmp_cnt));
		}
	    }
	}
    }
    }
    
    /// <summary>
    /// Follows the same pattern again, matching on the m_OnServiceRemovedDelegate slot.
    /// </summary>
    public event _IDranemexServiceBrowserEvents_OnServiceRemovedEventHandler OnServiceRemoved
    {
    add
    {
	lock(this)
	{
	    if ((m_ConnectionPoint == null))
	    {
		Init();
	    }
	    _IDranemexServiceBrowserEvents_SinkHelper tmp_sinkHelper = new _IDranemexServiceBrowserEvents_SinkHelper();
	    int tmp_cookie = 0;
	    m_ConnectionPoint.Advise(tmp_sinkHelper, out tmp_cookie);
	    tmp_sinkHelper.m_dwCookie = tmp_cookie;
	    tmp_sinkHelper.m_OnServiceRemovedDelegate = value;
	    m_aEventSinkHelpers.Add(tmp_sinkHelper);
	}
    }
    remove
    {
	lock(this)
	{
	    if ((m_aEventSinkHelpers != null))
	    {
		int tmp_cnt = m_aEventSinkHelpers.Count;
		int i = 0;
		if ((0 < tmp_cnt))
		{
		    do
		    {
			_IDranemexServiceBrowserEvents_SinkHelper tmp_sinkHelper = ((_IDranemexServiceBrowserEvents_SinkHelper)(m_aEventSinkHelpers[i]));
			if (((tmp_sinkHelper.m_OnServiceRemovedDelegate != null) 
				&& tmp_sinkHelper.m_OnServiceRemovedDelegate.Equals(value)))
			{
			    m_aEventSinkHelpers.RemoveAt(i);
			    m_ConnectionPoint.Unadvise(tmp_sinkHelper.m_dwCookie);
			    if ((tmp_cnt == 1))
			    {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			    }
			    break;
			}
			i = (i + 1);
		    }
		    while((i < tmp_cnt));
		}
	    }
	}
    }
    }

    /// <summary>
    /// The cast queries the wrapped object for IConnectionPointContainer and throws
    /// InvalidCastException if the object does not support it. No connection is made until the
    /// first handler is added.
    /// </summary>
    public _IDranemexServiceBrowserEvents_EventProvider(object container)
    {
	m_ConnectionPointContainer = ((IConnectionPointContainer)(container));
    }

    public void Dispose()
    {
	// Every sink still advised is unadvised and the connection point released, as the last
	// remove does; a later add connects again through Init.
	lock(this)
	{
	    // A provider that was never connected, or was already disposed, finds null here and skips
	    // all cleanup.
	    if ((m_ConnectionPoint != null))
	    {
		// Each remaining sink is unadvised by its own cookie. The list itself is then dropped
		// whole rather than emptied entry by entry.
		for (int i = 0; (i < m_aEventSinkHelpers.Count); i = (i + 1))
		{
		    m_ConnectionPoint.Unadvise(((_IDranemexServiceBrowserEvents_SinkHelper)(m_aEventSinkHelpers[i])).m_dwCookie);
		}
		System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
		m_ConnectionPoint = null;
		m_aEventSinkHelpers = null;
	    }
	}
	System.GC.SuppressFinalize(this);
    }

    }
    
    /// <summary>
    /// A sink for calibration process events that carries two delegate slots. Only the one chosen
    /// by the creating provider is set; calls for the other event are ignored.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class DDranemexCalibProcEvents_SinkHelper : DDranemexCalibProcEvents
    {
        
    public  DDranemexCalibProcEvents_OnCalibrationEndEventHandler m_OnCalibrationEndDelegate;
    
    public  DDranemexCalibProcEvents_OnKeyDownEventHandler m_OnKeyDownDelegate;
    
    public  int m_dwCookie;

    /// <summary>
    /// Forwards the integer from the COM source to the handler unchanged.
    /// </summary>
    public  void OnCalibrationEnd(int a)
    {
     	if ((m_OnCalibrationEndDelegate != null))
     	{
     		this.m_OnCalibrationEndDelegate(a);
;
      	}
    }
    
    /// <summary>
    /// Forwards the integer to the key-down handler unchanged, and only when this sink was created
    /// for that event.
    /// </summary>
    public  void OnKeyDown(int a)
    {
     	if ((m_OnKeyDownDelegate != null))
     	{
     		this.m_OnKeyDownDelegate(a);
;
      	}
    }

    internal DDranemexCalibProcEvents_SinkHelper()
    {
		        m_dwCookie = 0;
		m_OnCalibrationEndDelegate = null;
		m_OnKeyDownDelegate = null;
    }
        
    }
    
    /// <summary>
    /// Works like the service browser provider, but against the calibration process event interface
    /// and its two events.
    /// </summary>
    internal sealed class DDranemexCalibProcEvents_EventProvider : DDranemexCalibProcEvents_Event, System.IDisposable
    {
        
    private IConnectionPointContainer m_ConnectionPointContainer;
    private ArrayList m_aEventSinkHelpers;
    private IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// Differs from the other Init methods only in the interface Guid it asks the container for.
    /// </summary>
    private void Init()
    {
	IConnectionPoint RetVal = null;
	Guid tmp_guid = new System.Guid(new byte[] {
                        180, 
                        235, 
                        137, 
                        46, 
                        122, 
                        124, 
                        83, 
                        74, 
                        165, 
                        215, 
                        125, 
                        151, 
                        73, 
                        26, 
                        72, 
                        33});
	m_ConnectionPointContainer.FindConnectionPoint(ref tmp_guid, out RetVal);
	m_ConnectionPoint = ((IConnectionPoint)(RetVal));
	m_aEventSinkHelpers = new ArrayList();
    }
    
    public event DDranemexCalibProcEvents_OnCalibrationEndEventHandler OnCalibrationEnd
    {
    add
    {
	lock(this)
	{
	    // The first handler added on either event connects to the source, and both events share
	    // that one connection point and sink list.
	    if ((m_ConnectionPoint == null))
	    {
		Init();
	    }
	    DDranemexCalibProcEvents_SinkHelper tmp_sinkHelper = new DDranemexCalibProcEvents_SinkHelper();
	    int tmp_cookie = 0;
	    m_ConnectionPoint.Advise(tmp_sinkHelper, out tmp_cookie);
	    tmp_sinkHelper.m_dwCookie = tmp_cookie;
	    tmp_sinkHelper.m_OnCalibrationEndDelegate = value;
	    m_aEventSinkHelpers.Add(tmp_sinkHelper);
	}
    }
    remove
    {
	lock(this)
	{
	    if ((m_aEventSinkHelpers != null))
	    {
		int tmp_cnt = m_aEventSinkHelpers.Count;
		int i = 0;
		if ((0 < tmp_cnt))
		{
		    do
		    {
			DDranemexCalibProcEvents_SinkHelper tmp_sinkHelper = ((DDranemexCalibProcEvents_SinkHelper)(m_aEventSinkHelpers[i]));
			if (((tmp_sinkHelper.m_OnCalibrationEndDelegate != null) 
				&& tmp_sinkHelper.m_OnCalibrationEndDelegate.Equals(value)))
			{
			    m_aEventSinkHelpers.RemoveAt(i);
			    m_ConnectionPoint.Unadvise(tmp_sinkHelper.m_dwCookie);
			    // The last sink removed, whichever event it served, releases the shared connection
			    // point.
			    if ((tmp_cnt == 1))
			    {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			    }
			    break;
			}
			i = (i + 1);
		    }
		    while((i < tmp_cnt));
		}
	    }
	}
    }
    }
    
    /// <summary>
    /// Follows the same add and remove pattern, matching on the m_OnKeyDownDelegate slot.
    /// </summary>
    public event DDranemexCalibProcEvents_OnKeyDownEventHandler OnKeyDown
    {
    add
    {
	lock(this)
	{
	    if ((m_ConnectionPoint == null))
	    {
		Init();
	    }
	    DDranemexCalibProcEvents_SinkHelper tmp_sinkHelper = new DDranemexCalibProcEvents_SinkHelper();
	    int tmp_cookie = 0;
	    m_ConnectionPoint.Advise(tmp_sinkHelper, out tmp_cookie);
	    tmp_sinkHelper.m_dwCookie = tmp_cookie;
	    tmp_sinkHelper.m_OnKeyDownDelegate = value;
	    m_aEventSinkHelpers.Add(tmp_sinkHelper);
	}
    }
    remove
    {
	lock(this)
	{
	    if ((m_aEventSinkHelpers != null))
	    {
		int tmp_cnt = m_aEventSinkHelpers.Count;
		int i = 0;
		if ((0 < tmp_cnt))
		{
		    do
		    {
			DDranemexCalibProcEvents_SinkHelper tmp_sinkHelper = ((DDranemexCalibProcEvents_SinkHelper)(m_aEventSinkHelpers[i]));
			if (((tmp_sinkHelper.m_OnKeyDownDelegate != null) 
				&& tmp_sinkHelper.m_OnKeyDownDelegate.Equals(value)))
			{
			    m_aEventSinkHelpers.RemoveAt(i);
			    m_ConnectionPoint.Unadvise(tmp_sinkHelper.m_dwCookie);
			    if ((tmp_cnt == 1))
			    {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			    }
			    break;
			}
			i = (i + 1);
		    }
		    while((i < tmp_cnt));
		}
	    }
	}
    }
    }

    /// <summary>
    /// Stores the container only; the connection point is looked up lazily by Init.
    /// </summary>
    public DDranemexCalibProcEvents_EventProvider(object container)
    {
	m_ConnectionPointContainer = ((IConnectionPointContainer)(container));
    }

    public void Dispose()
    {
	this.GetType().GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
	System.GC.SuppressFinalize(this);
    }

    }
    
    /// <summary>
    /// A sink for calibration plot events with a single delegate slot, so every call it receives
    /// goes to that delegate when it is set.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class DDranemexCalibPlotEvents_SinkHelper : DDranemexCalibPlotEvents
    {
        
    public  DDranemexCalibPlotEvents_OnSelectedPointsChangedEventHandler m_OnSelectedPointsChangedDelegate;
    
    public  int m_dwCookie;

    /// <summary>
    /// Passes the selected points on as the object received from COM, without converting it here.
    /// </summary>
    public  void OnSelectedPointsChanged(object a)
    {
     	if ((m_OnSelectedPointsChangedDelegate != null))
     	{
     		this.m_OnSelectedPointsChangedDelegate(a);
;
      	}
    }

    internal DDranemexCalibPlotEvents_SinkHelper()
    {
		        m_dwCookie = 0;
		m_OnSelectedPointsChangedDelegate = null;
    }
        
    }
    
    /// <summary>
    /// Follows the same lazy connect-on-first-add and release-on-last-remove pattern for the single
    /// plot event.
    /// </summary>
    internal sealed class DDranemexCalibPlotEvents_EventProvider : DDranemexCalibPlotEvents_Event, System.IDisposable
    {
        
    private IConnectionPointContainer m_ConnectionPointContainer;
    private ArrayList m_aEventSinkHelpers;
    private IConnectionPoint m_ConnectionPoint;

    /// <summary>
    /// Looks up the plot event interface's connection point and starts a new, empty sink list.
    /// </summary>
    private void Init()
    {
	IConnectionPoint RetVal = null;
	Guid tmp_guid = new System.Guid(new byte[] {
                        21, 
                        10, 
                        4, 
                        106, 
                        0, 
                        116, 
                        216, 
                        74, 
                        162, 
                        83, 
                        248, 
                        212, 
                        72, 
                        15, 
                        163, 
                        137});
	m_ConnectionPointContainer.FindConnectionPoint(ref tmp_guid, out RetVal);
	m_ConnectionPoint = ((IConnectionPoint)(RetVal));
	m_aEventSinkHelpers = new ArrayList();
    }
    
    public event DDranemexCalibPlotEvents_OnSelectedPointsChangedEventHandler OnSelectedPointsChanged
    {
    add
    {
	lock(this)
	{
	    if ((m_ConnectionPoint == null))
	    {
		Init();
	    }
	    // Every handler added gets its own advised sink and cookie, even when the same delegate is
	    // added again.
	    DDranemexCalibPlotEvents_SinkHelper tmp_sinkHelper = new DDranemexCalibPlotEvents_SinkHelper();
	    int tmp_cookie = 0;
	    m_ConnectionPoint.Advise(tmp_sinkHelper, out tmp_cookie);
	    tmp_sinkHelper.m_dwCookie = tmp_cookie;
	    tmp_sinkHelper.m_OnSelectedPointsChangedDelegate = value;
	    m_aEventSinkHelpers.Add(tmp_sinkHelper);
	}
    }
    remove
    {
	lock(this)
	{
	    // A null list means nothing is connected, so the remove returns without touching COM.
	    if ((m_aEventSinkHelpers != null))
	    {
		int tmp_cnt = m_aEventSinkHelpers.Count;
		int i = 0;
		if ((0 < tmp_cnt))
		{
		    do
		    {
			DDranemexCalibPlotEvents_SinkHelper tmp_sinkHelper = ((DDranemexCalibPlotEvents_SinkHelper)(m_aEventSinkHelpers[i]));
			if (((tmp_sinkHelper.m_OnSelectedPointsChangedDelegate != null) 
				&& tmp_sinkHelper.m_OnSelectedPointsChangedDelegate.Equals(value)))
			{
			    m_aEventSinkHelpers.RemoveAt(i);
			    m_ConnectionPoint.Unadvise(tmp_sinkHelper.m_dwCookie);
			    // Example: with two plot handlers added, the first remove sees tmp_cnt 2 and keeps
			    // the connection. The second remove sees tmp_cnt 1 and releases it.
			    if ((tmp_cnt == 1))
			    {
				System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
				m_ConnectionPoint = null;
				m_aEventSinkHelpers = null;
			    }
			    break;
			}
			i = (i + 1);
		    }
		    while((i < tmp_cnt));
		}
	    }
	}
    }
    }

    /// <summary>
    /// Queries the container interface at construction, so an unsuitable object fails here rather
    /// than on the first add.
    /// </summary>
    public DDranemexCalibPlotEvents_EventProvider(object container)
    {
	m_ConnectionPointContainer = ((IConnectionPointContainer)(container));
    }

    public void Dispose()
    {
	this.GetType().GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
	System.GC.SuppressFinalize(this);
    }

    }
    
    /// <summary>
    /// A sink for calibration manager events with six delegate slots. As with the other sinks, a
    /// call arriving for a slot left null is dropped.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IDranemexCalibManagerEvents_SinkHelper : _IDranemexCalibManagerEvents
    {
        
    public  _IDranemexCalibManagerEvents_OnPointProcessedEventHandler m_OnPointProcessedDelegate;
    
    public  _IDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler m_OnCalibrationProcessEndedDelegate;
    
    public  _IDranemexCalibManagerEvents_OnCalibrationSetEventHandler m_OnCalibrationSetDelegate;
    
    public  _IDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler m_OnCalibPointsChangedDelegate;
    
    public  _IDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler m_OnRecalibPointsChangedDelegate;
    
    public  _IDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler m_OnRemovePointsChangedDelegate;
    
    public  int m_dwCookie;

    /// <summary>
    /// Forwards the integer reported for a processed point unchanged.
    /// </summary>
    public  void OnPointProcessed(int a)
    {
     	if ((m_OnPointProcessedDelegate != null))
     	{
     		this.m_OnPointProcessedDelegate(a);
;
      	}
    }
    
    /// <summary>
    /// Forwards the integer reported when the calibration process ends unchanged.
    /// </summary>
    public  void OnCalibrationProcessEnded(int a)
    {
     	if ((m_OnCalibrationProcessEndedDelegate != null))
     	{
     		this.m_OnCalibrationProcessEndedDelegate(a);
;
      	}
    }
    
    /// <summary>
    /// This and the three events that follow carry no arguments, so the sink only signals that the
    /// event occurred.
    /// </summary>
    public  void OnCalibrationSet()
    {
     	if ((m_OnCalibrationSetDelegate != null))
     	{
     		this.m_OnCalibrationSetDelegate();
;
      	}
    }
    
    public  void OnCalibPointsChanged()
    {
     	if ((m_OnCalibPointsChangedDelegate != null))
     	{
     		this.m_OnCalibPointsChangedDelegate();
;
      	}
    }
    
    public  void OnRecalibPointsChanged()
    {
     	if ((m_OnRecalibPointsChangedDelegate != null))
     	{
     		this.m_OnRecalibPointsChangedDelegate();
;
      	}
    }
    
    public  void OnRemovePointsChanged()
    {
     	if ((m_OnRemovePointsChangedDelegate != null))
     	{
     		this.m_OnRemovePointsChangedDelegate();
;
      	}
    }

    /// <summary>
    /// Starts with every slot null and cookie 0, so the sink handles nothing until a creator
    /// assigns a delegate.
    /// </summary>
    internal _IDranemexCalibManagerEvents_SinkHelper()
    {
		        m_dwCookie = 0;
		m_OnPointProcessedDelegate = null;
		m_OnCalibrationProcessEndedDelegate = null;
		m_OnCalibrationSetDelegate = null;
		m_OnCalibPointsChangedDelegate = null;
		m_OnRecalibPointsChangedDelegate = null;
		m_OnRemovePointsChangedDelegate = null;
    }
        
    }
}
