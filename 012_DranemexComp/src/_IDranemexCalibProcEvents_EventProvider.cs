using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DranemexComp
{
	// **************************************************************************
	// DISPID EVENT PROVIDER TO HANDLE _IDranemexCalibProcEvents EVENTS
	// **************************************************************************

	[ClassInterface(ClassInterfaceType.None)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IDranemexCalibProcEvents_SinkHelper : _IDranemexCalibProcEvents
	{
		/// <summary>
		/// Each sink carries one delegate and leaves the other null, so it ignores the event it was
		/// not added for.
		/// </summary>
		public _IDranemexCalibProcEvents_OnCalibrationEndEventHandler m_OnCalibrationEndDelegate;
		public _IDranemexCalibProcEvents_OnKeyDownEventHandler m_OnKeyDownDelegate;

		/// <summary>
		/// Holds the cookie from Advise, 0 until the add method sets it. Remove passes it to
		/// Unadvise.
		/// </summary>
		public int m_dwCookie;
		/// <summary>
		/// Called by the COM source. The null check covers an event that arrives between Advise and
		/// the add method assigning the delegate.
		/// </summary>
		public void OnCalibrationEnd(int st)
		{
			if (m_OnCalibrationEndDelegate != null)
				m_OnCalibrationEndDelegate(st);
		}
		public void OnKeyDown(int st)
		{
			if (m_OnKeyDownDelegate != null)
				m_OnKeyDownDelegate(st);
		}
		/// <summary>
		/// Both delegates start null, so a new sink forwards nothing until one is set.
		/// </summary>
		internal _IDranemexCalibProcEvents_SinkHelper()
		{
			m_dwCookie = 0;
			m_OnCalibrationEndDelegate = null;
			m_OnKeyDownDelegate = null;
		}

	}


	internal sealed partial class _IDranemexCalibProcEvents_EventProvider : _IDranemexCalibProcEvents_Event, IDisposable
	{
		/// <summary>
		/// Kept for the provider's lifetime so Init can look the connection point up again after
		/// the last handler was removed.
		/// </summary>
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
			// IID for the connection point lookup. It has to match _IDranemexCalibProcEvents, which the
			// sink helper implements.
			Guid tmpGuid = new Guid(0xa5312e27, 0x0d3b, 0x436c, 138, 134, 158, 19, 128, 24, 217, 229);
			m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out tmp);
			this.m_ConnectionPoint = (IConnectionPoint)tmp;
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}
		/// <summary>
		/// This is the method that clients can use to attach delegates to 
		/// our event source.
		/// </summary>
		/// <param name="d"> _IDranemexCalibProcEvents_OnCalibrationEndEventHandler delegate</param>
		/// <example>_IDranemexCalibProcEvents_Event e = (_IDranemexCalibProcEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnCalibrationEnd(new 
		///	_IDranemexCalibProcEvents_OnCalibrationEndEventHandler(this.handler));  </example>
		public void add_OnCalibrationEnd(_IDranemexCalibProcEvents_OnCalibrationEndEventHandler d)
		{
			// Connects lazily, then advises a new sink per handler. The cookie is stored before
			// the sink enters the list because remove unadvises with it.
			lock (this)        //Assure thread safetyS
			{
				if (m_ConnectionPoint == null)
					this.Init();
				_IDranemexCalibProcEvents_SinkHelper sh = new _IDranemexCalibProcEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(sh, out cookie);
				sh.m_dwCookie = cookie;
				sh.m_OnCalibrationEndDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">_IDranemexCalibProcEvents_OnCalibrationEndEventHandler delegate</param>
		///  <example>_IDranemexCalibProcEvents_Event e = (_IDranemexCalibProcEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnCalibrationEnd(new 
		///	_IDranemexCalibProcEvents_OnCalibrationEndEventHandler(this.handler));  </example>
		public void remove_OnCalibrationEnd(_IDranemexCalibProcEvents_OnCalibrationEndEventHandler d)
		{
			// Takes the same lock as add. Nothing happens when the list is null or no sink's
			// m_OnCalibrationEndDelegate equals d; otherwise only the first match is removed.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						_IDranemexCalibProcEvents_SinkHelper tsh = (_IDranemexCalibProcEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tsh.m_OnCalibrationEndDelegate != null)
						{
							if (tsh.m_OnCalibrationEndDelegate.Equals(d))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								this.m_ConnectionPoint.Unadvise(tsh.m_dwCookie);
								// count was read before RemoveAt, so 1 means the list is now
								// empty. The connection is released and both fields nulled so the
								// next add runs Init again.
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
		/// This is the method that clients can use to attach delegates to 
		/// our event source.
		/// </summary>
		/// <param name="d"> _IDranemexCalibProcEvents_OnKeyDownEventHandler delegate</param>
		/// <example>_IDranemexCalibProcEvents_Event e = (_IDranemexCalibProcEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnKeyDown(new 
		///	_IDranemexCalibProcEvents_OnKeyDownEventHandler(this.handler));  </example>
		public void add_OnKeyDown(_IDranemexCalibProcEvents_OnKeyDownEventHandler d)
		{
			// Same steps as add_OnCalibrationEnd, filling m_OnKeyDownDelegate.
			lock (this)        //Assure thread safetyS
			{
				if (m_ConnectionPoint == null)
					this.Init();
				_IDranemexCalibProcEvents_SinkHelper sh = new _IDranemexCalibProcEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(sh, out cookie);
				sh.m_dwCookie = cookie;
				sh.m_OnKeyDownDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">_IDranemexCalibProcEvents_OnKeyDownEventHandler delegate</param>
		///  <example>_IDranemexCalibProcEvents_Event e = (_IDranemexCalibProcEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnKeyDown(new 
		///	_IDranemexCalibProcEvents_OnKeyDownEventHandler(this.handler));  </example>
		public void remove_OnKeyDown(_IDranemexCalibProcEvents_OnKeyDownEventHandler d)
		{
			// Same steps as remove_OnCalibrationEnd, matching on m_OnKeyDownDelegate.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						_IDranemexCalibProcEvents_SinkHelper tsh = (_IDranemexCalibProcEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tsh.m_OnKeyDownDelegate != null)
						{
							if (tsh.m_OnKeyDownDelegate.Equals(d))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								this.m_ConnectionPoint.Unadvise(tsh.m_dwCookie);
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
		public _IDranemexCalibProcEvents_EventProvider(object sourceObject)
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
			// Runs Finalize through reflection, and the next line keeps the garbage collector from
			// running it again.
			this.GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
			GC.SuppressFinalize(this);
		}
	}
}
