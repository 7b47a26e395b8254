/*
 * Exposes the track-status OnStopped callback as a .NET event, using a lazy connection-point
 * scheme. Init looks up the connection point and creates the sink list on the first add, and each
 * add advises a new sink that holds one delegate. Remove unadvises the first sink whose delegate
 * equals the handler, and releases the connection point when that sink was the only one. Dispose
 * unadvises every remaining sink, and a monitor on the instance serializes the accessors and
 * Dispose.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
namespace DranemexComp
{
	internal sealed class _IDranemexTrackStatusEvents_EventProvider : DranemexComp._IDranemexTrackStatusEvents_Event, System.IDisposable
	{
		private IConnectionPointContainer m_ConnectionPointContainer;
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;

		private void Init()
		{
		    IConnectionPoint tempConnectionPoint = null;
			// Init runs only while m_ConnectionPoint is null, so the fresh list never discards
			// live sinks.
			Guid IID_TobiiEvents = new Guid(new byte[]{0x7c,0x3c,0x70,0x2c,0xa5,0xc6,0xce,0x4c,0x84,0xf5,0x86,0x60,0x6,0x54,0xa5,0x6f});
			m_ConnectionPointContainer.FindConnectionPoint(ref IID_TobiiEvents, out tempConnectionPoint);
		    m_ConnectionPoint = (IConnectionPoint)tempConnectionPoint;			m_aEventSinkHelpers = new ArrayList();
		}
		
		public event DranemexComp._IDranemexTrackStatusEvents_OnStoppedEventHandler OnStopped
		{
			add
			{
				System.Threading.Monitor.Enter(this);
				try
				{
					if(m_ConnectionPoint == null)
					{
						Init();
					}
					_IDranemexTrackStatusEvents_SinkHelper d = new _IDranemexTrackStatusEvents_SinkHelper();
					int ptrCookie = 0;
					m_ConnectionPoint.Advise(d,out ptrCookie);
					d.m_dwCookie = ptrCookie;
					d.m_OnStoppedDelegate = value;
					m_aEventSinkHelpers.Add(d);
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
			remove
			{
				System.Threading.Monitor.Enter(this);
				
				try
				{
					if(m_aEventSinkHelpers != null)
					{
						int aEventSinkHelpersLength = m_aEventSinkHelpers.Count;
						
						for(int i = 0;i < aEventSinkHelpersLength;i++)
						{
							_IDranemexTrackStatusEvents_SinkHelper d = (_IDranemexTrackStatusEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							if(d.m_OnStoppedDelegate != null && d.m_OnStoppedDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
								// The count was read before RemoveAt, so 1 here means the list
								// just became empty and the connection point can be released.
								if(aEventSinkHelpersLength == 1)
								{
									Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
									break;
								}
								break;
							}
						}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(this);
				}
			}
		}
		
		public _IDranemexTrackStatusEvents_EventProvider(System.Object container)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)container;
		}
		
		public void Dispose()
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				if(m_ConnectionPoint != null)
				{
					// Count is read on each pass, but nothing is removed inside this loop, so each
					// sink is visited exactly once.
					for(int i = 0;i < m_aEventSinkHelpers.Count;i++)
					{
						_IDranemexTrackStatusEvents_SinkHelper d = (_IDranemexTrackStatusEvents_SinkHelper)m_aEventSinkHelpers[i];
						m_ConnectionPoint.Unadvise(d.m_dwCookie);
					}
					Marshal.ReleaseComObject(m_ConnectionPoint);
					m_ConnectionPoint = null;
					m_aEventSinkHelpers = null;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
			System.GC.SuppressFinalize(this);
		}
	}
}
