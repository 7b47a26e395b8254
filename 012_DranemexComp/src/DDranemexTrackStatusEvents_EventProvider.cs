using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DranemexComp
{
	// **************************************************************************
	// DISPID EVENT PROVIDER TO HANDLE DDranemexTrackStatusEvents EVENTS
	// **************************************************************************

	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class DDranemexTrackStatusEvents_SinkHelper : DDranemexTrackStatusEvents
	{
		/// <summary>
		/// Null until the add method sets it after Advise, so an early OnStopped is ignored.
		/// </summary>
		public DDranemexTrackStatusEvents_OnStoppedEventHandler m_OnStoppedDelegate;

		/// <summary>
		/// Holds the Advise cookie, 0 until set. Remove needs it for Unadvise.
		/// </summary>
		public int m_dwCookie;
		public void OnStopped(int st)
		{
			if (m_OnStoppedDelegate != null)
				m_OnStoppedDelegate(st);
		}
		internal DDranemexTrackStatusEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnStoppedDelegate = null;
		}

	}


	internal sealed partial class DDranemexTrackStatusEvents_EventProvider : DDranemexTrackStatusEvents_Event, IDisposable
	{
		private IConnectionPointContainer m_ConnectionPointContainer;
		private System.Collections.ArrayList m_aEventSinkHelpers;
		private IConnectionPoint m_ConnectionPoint;
		/// <summary>
		/// This method will Init the Sink Interface of the connectable
		/// object
		/// </summary>
		private void Init()
		{
			IConnectionPoint tmp = null;            //The interface guid is the default interface specified in the Coclass Event sourceinterface )
			// IID for the connection point lookup. It must match DDranemexTrackStatusEvents, which the
			// sink helper implements.
			Guid tmpGuid = new Guid(0x4531d9cb, 0x6c56, 0x4975, 171, 137, 12, 174, 181, 57, 194, 117);
			m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out tmp);
			this.m_ConnectionPoint = (IConnectionPoint)tmp;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}
		/// <summary>
		/// This is the method that clients can use to attach delegates to 
		/// our event source.
		/// </summary>
		/// <param name="d"> DDranemexTrackStatusEvents_OnStoppedEventHandler delegate</param>
		/// <example>DDranemexTrackStatusEvents_Event e = (DDranemexTrackStatusEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnStopped(new 
		///	DDranemexTrackStatusEvents_OnStoppedEventHandler(this.handler));  </example>
		public void add_OnStopped(DDranemexTrackStatusEvents_OnStoppedEventHandler d)
		{
			// One sink and one Advise per handler, so adding the same delegate twice means it runs
			// twice per event and needs two removes.
			lock (this)        //Assure thread safetyS
			{
				if (m_ConnectionPoint == null)
					this.Init();
				DDranemexTrackStatusEvents_SinkHelper sh = new DDranemexTrackStatusEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(sh, out cookie);
				sh.m_dwCookie = cookie;
				sh.m_OnStoppedDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">DDranemexTrackStatusEvents_OnStoppedEventHandler delegate</param>
		///  <example>DDranemexTrackStatusEvents_Event e = (DDranemexTrackStatusEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnStopped(new 
		///	DDranemexTrackStatusEvents_OnStoppedEventHandler(this.handler));  </example>
		public void remove_OnStopped(DDranemexTrackStatusEvents_OnStoppedEventHandler d)
		{
			// Nothing happens if the list is null or no sink's m_OnStoppedDelegate equals d.
			// Delegate equality lets a new delegate over the same handler match.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						DDranemexTrackStatusEvents_SinkHelper tsh = (DDranemexTrackStatusEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tsh.m_OnStoppedDelegate != null)
						{
							if (tsh.m_OnStoppedDelegate.Equals(d))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								this.m_ConnectionPoint.Unadvise(tsh.m_dwCookie);
								// A count of 1 read before RemoveAt means the list is now empty.
								// Nulling both fields makes the next add run Init again.
								if (count <= 1) //We are removing the last delegate, so release the connection point
								{
									Marshal.ReleaseComObject((object)m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}//if
						}//if
					}
				}
			}
		}

		/// <summary>
		/// Constructor for the provider this is taking the sourceobject as parameter
		/// </summary>
		public DDranemexTrackStatusEvents_EventProvider(object sourceObject)
		{
			// The cast throws InvalidCastException if sourceObject is not an
			// IConnectionPointContainer.
			m_ConnectionPointContainer = (IConnectionPointContainer)sourceObject;
		}
		/// <summary>
		/// This will release any connection point we are holding which
		/// means we will unadvise the client sinks.
		/// </summary>
		public void Dispose()
		{
			// Runs Finalize through reflection, since C# cannot call it directly, then suppresses
			// the collector's own run.
			this.GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
			GC.SuppressFinalize(this);
		}
	}
}
