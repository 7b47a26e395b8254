/*
 * Exposes the client event interface as .NET events by connecting COM sinks to one connection
 * point on the container object given at construction. Init creates the connection point and the
 * shared sink list lazily on the first add, and both are torn down when the last sink is removed
 * or when Dispose runs. Each add creates its own sink helper with one delegate set, advises it,
 * and stores it with its cookie. Each remove finds the first sink whose delegate equals the
 * handler and unadvises it by that cookie. A monitor on the instance serializes add, remove and
 * Dispose.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
namespace DranemexComp
{
	internal sealed class _IDranemexClientEvents_EventProvider : DranemexComp._IDranemexClientEvents_Event, IDisposable
	{
		/// <summary>
		/// Kept from construction and used only by Init to look up the connection point.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// Holds one sink helper per live subscription across all eight events; Init, the last
		/// remove and Dispose set or clear it together with m_ConnectionPoint.
		/// </summary>
		private ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;

		/// <summary>
		/// Runs under the monitor only while m_ConnectionPoint is null; it replaces the sink list
		/// with an empty one, so calling it while sinks are live would lose their cookies.
		/// </summary>
		private void Init()
		{
		    IConnectionPoint tempConnectionPoint = null;
			Guid IID_TobiiEvents = new Guid(new byte[]{0x12,0x4c,0xac,0x22,0xe4,0xf2,0xda,0x47,0x87,0x67,0xf3,0x90,0xeb,0xb6,0x79,0x5});
			m_ConnectionPointContainer.FindConnectionPoint(ref IID_TobiiEvents, out tempConnectionPoint);
		    m_ConnectionPoint = (IConnectionPoint)tempConnectionPoint;			m_aEventSinkHelpers = new ArrayList();
		}
		
		/// <summary>
		/// Every add creates a separate sink and COM connection, so subscribing the same handler
		/// twice gives two sinks, two cookies and two calls per event.
		/// </summary>
		public event DranemexComp._IDranemexClientEvents_OnGazeDataEventHandler OnGazeData
		{
			add
			{
				System.Threading.Monitor.Enter(this);
				try
				{
					// Null on the first subscription and again after the last sink is removed or
					// Dispose runs, so the connection point is looked up anew each time.
					if(m_ConnectionPoint == null)
					{
						Init();
					}
					// Only this event's delegate is set on the new sink, so its other callbacks
					// from the shared connection point do nothing.
					_IDranemexClientEvents_SinkHelper d = new _IDranemexClientEvents_SinkHelper();
					int ptrCookie = 0;
					// Advise comes before the delegate is assigned, so a callback that arrives in
					// between finds a null delegate and is dropped. If Advise throws, the sink
					// never reaches the list, and finally still releases the monitor.
					m_ConnectionPoint.Advise(d,out ptrCookie);
					// The cookie is the only handle that remove and Dispose have for disconnecting
					// this sink.
					d.m_dwCookie = ptrCookie;
					d.m_OnGazeDataDelegate = value;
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
					// A null list means nothing is subscribed, so removing any handler is then a
					// no-op.
					if(m_aEventSinkHelpers != null)
					{
						// The count is read before RemoveAt, and the loop always breaks right
						// after a removal, so the stale bound is never used past that point.
						int aEventSinkHelpersLength = m_aEventSinkHelpers.Count;
						
						for(int i = 0;i < aEventSinkHelpersLength;i++)
						{
							_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							// Sinks made for other events hold null here and are skipped. Only the
							// first sink whose delegate equals the handler is removed, so a
							// handler added twice needs two removes, and an unknown handler
							// changes nothing.
							if(d.m_OnGazeDataDelegate != null && d.m_OnGazeDataDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
								// A count of 1 before removal means the list is now empty across
								// all events. For example, with one OnGazeData sink and one
								// OnTrackingStopped sink the count is 2, so removing the gaze
								// handler keeps the connection point. Removing the other handler
								// then sees 1 and releases it, and the next add calls Init again.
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
		
		/// <summary>
		/// Same scheme as OnGazeData, but driving m_OnCalibrationGazeDataDelegate; these sinks
		/// share one list with every other event, so the last-sink check counts all of them.
		/// </summary>
		public event DranemexComp._IDranemexClientEvents_OnCalibrationGazeDataEventHandler OnCalibrationGazeData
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
					_IDranemexClientEvents_SinkHelper d = new _IDranemexClientEvents_SinkHelper();
					int ptrCookie = 0;
					m_ConnectionPoint.Advise(d,out ptrCookie);
					d.m_dwCookie = ptrCookie;
					d.m_OnCalibrationGazeDataDelegate = value;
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
							_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							if(d.m_OnCalibrationGazeDataDelegate != null && d.m_OnCalibrationGazeDataDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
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
		
		/// <summary>
		/// A handler subscribed both here and to OnGazeData occupies two sinks, and removing it
		/// from one event leaves the other connected, because the match tests only this event's
		/// field.
		/// </summary>
		public event DranemexComp._IDranemexClientEvents_OnPostGazeDataEventHandler OnPostGazeData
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
					_IDranemexClientEvents_SinkHelper d = new _IDranemexClientEvents_SinkHelper();
					int ptrCookie = 0;
					m_ConnectionPoint.Advise(d,out ptrCookie);
					d.m_dwCookie = ptrCookie;
					d.m_OnPostGazeDataDelegate = value;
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
							_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							if(d.m_OnPostGazeDataDelegate != null && d.m_OnPostGazeDataDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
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
		
		public event DranemexComp._IDranemexClientEvents_OnPostCalibrationGazeDataEventHandler OnPostCalibrationGazeData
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
					_IDranemexClientEvents_SinkHelper d = new _IDranemexClientEvents_SinkHelper();
					int ptrCookie = 0;
					m_ConnectionPoint.Advise(d,out ptrCookie);
					d.m_dwCookie = ptrCookie;
					d.m_OnPostCalibrationGazeDataDelegate = value;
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
							_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							if(d.m_OnPostCalibrationGazeDataDelegate != null && d.m_OnPostCalibrationGazeDataDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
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
		
		/// <summary>
		/// Adding here after every other handler was removed runs Init again, because the
		/// connection point was released.
		/// </summary>
		public event DranemexComp._IDranemexClientEvents_OnTrackingStartedEventHandler OnTrackingStarted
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
					_IDranemexClientEvents_SinkHelper d = new _IDranemexClientEvents_SinkHelper();
					int ptrCookie = 0;
					m_ConnectionPoint.Advise(d,out ptrCookie);
					d.m_dwCookie = ptrCookie;
					d.m_OnTrackingStartedDelegate = value;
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
							_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							if(d.m_OnTrackingStartedDelegate != null && d.m_OnTrackingStartedDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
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
		
		/// <summary>
		/// Removing a tracking-stop handler releases the shared connection point only if its sink
		/// was the last one of any event.
		/// </summary>
		public event DranemexComp._IDranemexClientEvents_OnTrackingStoppedEventHandler OnTrackingStopped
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
					_IDranemexClientEvents_SinkHelper d = new _IDranemexClientEvents_SinkHelper();
					int ptrCookie = 0;
					m_ConnectionPoint.Advise(d,out ptrCookie);
					d.m_dwCookie = ptrCookie;
					d.m_OnTrackingStoppedDelegate = value;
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
							_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							if(d.m_OnTrackingStoppedDelegate != null && d.m_OnTrackingStoppedDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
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
		
		/// <summary>
		/// Each add here yields a sink whose only live callback is the point-started one.
		/// </summary>
		public event DranemexComp._IDranemexClientEvents_OnAddCalibrationPointStartedEventHandler OnAddCalibrationPointStarted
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
					_IDranemexClientEvents_SinkHelper d = new _IDranemexClientEvents_SinkHelper();
					int ptrCookie = 0;
					m_ConnectionPoint.Advise(d,out ptrCookie);
					d.m_dwCookie = ptrCookie;
					d.m_OnAddCalibrationPointStartedDelegate = value;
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
							_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							if(d.m_OnAddCalibrationPointStartedDelegate != null && d.m_OnAddCalibrationPointStartedDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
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
		
		/// <summary>
		/// Apart from the sink field it sets and tests, this event's accessors match the ones above
		/// step for step.
		/// </summary>
		public event DranemexComp._IDranemexClientEvents_OnAddCalibrationPointEndedEventHandler OnAddCalibrationPointEnded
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
					_IDranemexClientEvents_SinkHelper d = new _IDranemexClientEvents_SinkHelper();
					int ptrCookie = 0;
					m_ConnectionPoint.Advise(d,out ptrCookie);
					d.m_dwCookie = ptrCookie;
					d.m_OnAddCalibrationPointEndedDelegate = value;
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
							_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
							
							if(d.m_OnAddCalibrationPointEndedDelegate != null && d.m_OnAddCalibrationPointEndedDelegate.Equals(value) == true)
							{
								m_aEventSinkHelpers.RemoveAt(i);
								m_ConnectionPoint.Unadvise(d.m_dwCookie);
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
		
		/// <summary>
		/// Only stores the container; the cast throws InvalidCastException if the object does not
		/// implement IConnectionPointContainer, and no COM connection is made until the first add.
		/// </summary>
		public _IDranemexClientEvents_EventProvider(System.Object container)
		{
			m_ConnectionPointContainer = (IConnectionPointContainer)container;
		}
		
		/// <summary>
		/// Unadvises every remaining subscription, releases the connection point and suppresses
		/// finalization.
		/// </summary>
		public void Dispose()
		{
			System.Threading.Monitor.Enter(this);
			try
			{
				// Null here means no subscription is live, so there is nothing to unadvise or
				// release.
				if(m_ConnectionPoint != null)
				{
					int aEventSinkHelpersLength = m_aEventSinkHelpers.Count;
					// Every listed sink is unadvised by its cookie before the connection point is
					// released once.
					for(int i = 0;i < aEventSinkHelpersLength;i++)
					{
						_IDranemexClientEvents_SinkHelper d = (_IDranemexClientEvents_SinkHelper)m_aEventSinkHelpers[i];
						m_ConnectionPoint.Unadvise(d.m_dwCookie);
					}
					Marshal.ReleaseComObject(m_ConnectionPoint);
					m_ConnectionPoint = null;
					// Clearing both fields lets a later add start over through Init, just as after
					// the last remove.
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
