using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace DranemexComp
{
	// **************************************************************************
	// DISPID EVENT PROVIDER TO HANDLE _IDranemexCalibManagerEvents EVENTS
	// **************************************************************************

	internal sealed partial class _IDranemexCalibManagerEvents_EventProvider : _IDranemexCalibManagerEvents_Event, IDisposable
	{
		/// <summary>
		/// Kept for the provider's lifetime. Init looks the connection point up through it again
		/// when a handler is added after the last one was removed.
		/// </summary>
		private IConnectionPointContainer m_ConnectionPointContainer;
		/// <summary>
		/// Holds one sink helper per added handler, each with its own Advise cookie. It is null
		/// before the first add and again after the last remove.
		/// </summary>
		private System.Collections.ArrayList m_aEventSinkHelpers;
		/// <summary>
		/// Null means no connection is held, and every add method calls Init when it finds it null.
		/// </summary>
		private IConnectionPoint m_ConnectionPoint;
		/// <summary>
		/// This method will Init the Sink Interface of the connectable
		/// object
		/// </summary>
		private void Init()
		{
			IConnectionPoint tmp = null;            //The interface guid is the default interface specified in the Coclass Event sourceinterface )
			// IID of the source interface whose connection point is requested. It has to match the
			// interface the sink helpers implement.
			Guid tmpGuid = new Guid(0x476da189, 0xBB09, 0x4624, 180, 243, 57, 40, 103, 26, 53, 208);
			// A failing HRESULT, such as no connection point for this IID, surfaces through
			// interop as a COMException, and m_ConnectionPoint stays null.
			m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out tmp);
			this.m_ConnectionPoint = (IConnectionPoint)tmp;
			// A fresh list each time, because the last remove sets the old one to null.
			m_aEventSinkHelpers = new System.Collections.ArrayList();
		}
		/// <summary>
		/// This is the method that clients can use to attach delegates to 
		/// our event source.
		/// </summary>
		/// <param name="d"> _IDranemexCalibManagerEvents_OnPointProcessedEventHandler delegate</param>
		/// <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnPointProcessed(new 
		///	_IDranemexCalibManagerEvents_OnPointProcessedEventHandler(this.handler));  </example>
		public void add_OnPointProcessed(_IDranemexCalibManagerEvents_OnPointProcessedEventHandler d)
		{
			// All add and remove methods lock the same instance, so the sink list and the
			// connection point change together.
			lock (this)        //Assure thread safetyS
			{
				// The connection is made lazily on the first add, and again on the first add after
				// it was released.
				if (m_ConnectionPoint == null)
					this.Init();
				// Each handler gets its own sink and its own Advise. Adding the same delegate
				// twice makes two sinks, so it runs twice per event and needs two removes.
				_IDranemexCalibManagerEvents_SinkHelper sh = new _IDranemexCalibManagerEvents_SinkHelper();
				int cookie = 0;
				// If Advise throws, the sink never reaches the list, so the list holds only sinks
				// the source accepted.
				m_ConnectionPoint.Advise(sh, out cookie);
				// Remove passes this cookie to Unadvise; without it the sink could not be
				// disconnected.
				sh.m_dwCookie = cookie;
				sh.m_OnPointProcessedDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">_IDranemexCalibManagerEvents_OnPointProcessedEventHandler delegate</param>
		///  <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnPointProcessed(new 
		///	_IDranemexCalibManagerEvents_OnPointProcessedEventHandler(this.handler));  </example>
		public void remove_OnPointProcessed(_IDranemexCalibManagerEvents_OnPointProcessedEventHandler d)
		{
			// Takes the same lock as the add methods. If the list is null, because nothing was
			// added or everything was removed, or if no sink matches, nothing happens.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					// Read before the loop and used only for the last-handler test, because the
					// loop stops right after the one removal.
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						_IDranemexCalibManagerEvents_SinkHelper tsh = (_IDranemexCalibManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						// Sinks created for other events have this field null and are skipped.
						if (tsh.m_OnPointProcessedDelegate != null)
						{
							// Delegate equality compares target and method, so a new delegate over
							// the same handler matches the one added. Only the first match is
							// removed.
							if (tsh.m_OnPointProcessedDelegate.Equals(d))
							{
								m_aEventSinkHelpers.RemoveAt(i);
								// Unadvise uses the cookie returned by the matching Advise.
								this.m_ConnectionPoint.Unadvise(tsh.m_dwCookie);
								// A count of 1 taken before RemoveAt means the list is now empty.
								if (count <= 1) //We are removing the last delegate, so release the connection point
								{
									// Drops the runtime wrapper's reference to the connection
									// point.
									Marshal.ReleaseComObject((object)m_ConnectionPoint);
									m_ConnectionPoint = null;
									// Both fields are nulled so the next add runs Init again and
									// gets a new connection point and list.
									m_aEventSinkHelpers = null;
								}
								// Stops after one removal, because indexes based on count no
								// longer fit the shrunk list.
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
		/// <param name="d"> _IDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler delegate</param>
		/// <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnCalibrationProcessEnded(new 
		///	_IDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler(this.handler));  </example>
		public void add_OnCalibrationProcessEnded(_IDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler d)
		{
			// Same steps as add_OnPointProcessed, but the delegate goes into
			// m_OnCalibrationProcessEndedDelegate, so only that event reaches it.
			lock (this)        //Assure thread safetyS
			{
				if (m_ConnectionPoint == null)
					this.Init();
				_IDranemexCalibManagerEvents_SinkHelper sh = new _IDranemexCalibManagerEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(sh, out cookie);
				sh.m_dwCookie = cookie;
				sh.m_OnCalibrationProcessEndedDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">_IDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler delegate</param>
		///  <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnCalibrationProcessEnded(new 
		///	_IDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler(this.handler));  </example>
		public void remove_OnCalibrationProcessEnded(_IDranemexCalibManagerEvents_OnCalibrationProcessEndedEventHandler d)
		{
			// Same steps as remove_OnPointProcessed, matching on
			// m_OnCalibrationProcessEndedDelegate.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						_IDranemexCalibManagerEvents_SinkHelper tsh = (_IDranemexCalibManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tsh.m_OnCalibrationProcessEndedDelegate != null)
						{
							if (tsh.m_OnCalibrationProcessEndedDelegate.Equals(d))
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
		/// This is the method that clients can use to attach delegates to 
		/// our event source.
		/// </summary>
		/// <param name="d"> _IDranemexCalibManagerEvents_OnCalibrationSetEventHandler delegate</param>
		/// <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnCalibrationSet(new 
		///	_IDranemexCalibManagerEvents_OnCalibrationSetEventHandler(this.handler));  </example>
		public void add_OnCalibrationSet(_IDranemexCalibManagerEvents_OnCalibrationSetEventHandler d)
		{
			// Same steps as add_OnPointProcessed, filling m_OnCalibrationSetDelegate.
			lock (this)        //Assure thread safetyS
			{
				if (m_ConnectionPoint == null)
					this.Init();
				_IDranemexCalibManagerEvents_SinkHelper sh = new _IDranemexCalibManagerEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(sh, out cookie);
				sh.m_dwCookie = cookie;
				sh.m_OnCalibrationSetDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">_IDranemexCalibManagerEvents_OnCalibrationSetEventHandler delegate</param>
		///  <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnCalibrationSet(new 
		///	_IDranemexCalibManagerEvents_OnCalibrationSetEventHandler(this.handler));  </example>
		public void remove_OnCalibrationSet(_IDranemexCalibManagerEvents_OnCalibrationSetEventHandler d)
		{
			// Same steps as remove_OnPointProcessed, matching on m_OnCalibrationSetDelegate.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						_IDranemexCalibManagerEvents_SinkHelper tsh = (_IDranemexCalibManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tsh.m_OnCalibrationSetDelegate != null)
						{
							if (tsh.m_OnCalibrationSetDelegate.Equals(d))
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
		/// This is the method that clients can use to attach delegates to 
		/// our event source.
		/// </summary>
		/// <param name="d"> _IDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler delegate</param>
		/// <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnCalibPointsChanged(new 
		///	_IDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler(this.handler));  </example>
		public void add_OnCalibPointsChanged(_IDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler d)
		{
			// Same steps as add_OnPointProcessed, filling m_OnCalibPointsChangedDelegate.
			lock (this)        //Assure thread safetyS
			{
				if (m_ConnectionPoint == null)
					this.Init();
				_IDranemexCalibManagerEvents_SinkHelper sh = new _IDranemexCalibManagerEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(sh, out cookie);
				sh.m_dwCookie = cookie;
				sh.m_OnCalibPointsChangedDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">_IDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler delegate</param>
		///  <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnCalibPointsChanged(new 
		///	_IDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler(this.handler));  </example>
		public void remove_OnCalibPointsChanged(_IDranemexCalibManagerEvents_OnCalibPointsChangedEventHandler d)
		{
			// Same steps as remove_OnPointProcessed, matching on m_OnCalibPointsChangedDelegate.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						_IDranemexCalibManagerEvents_SinkHelper tsh = (_IDranemexCalibManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tsh.m_OnCalibPointsChangedDelegate != null)
						{
							if (tsh.m_OnCalibPointsChangedDelegate.Equals(d))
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
		/// This is the method that clients can use to attach delegates to 
		/// our event source.
		/// </summary>
		/// <param name="d"> _IDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler delegate</param>
		/// <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnRecalibPointsChanged(new 
		///	_IDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler(this.handler));  </example>
		public void add_OnRecalibPointsChanged(_IDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler d)
		{
			// Same steps as add_OnPointProcessed, filling m_OnRecalibPointsChangedDelegate.
			lock (this)        //Assure thread safetyS
			{
				if (m_ConnectionPoint == null)
					this.Init();
				_IDranemexCalibManagerEvents_SinkHelper sh = new _IDranemexCalibManagerEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(sh, out cookie);
				sh.m_dwCookie = cookie;
				sh.m_OnRecalibPointsChangedDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">_IDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler delegate</param>
		///  <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnRecalibPointsChanged(new 
		///	_IDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler(this.handler));  </example>
		public void remove_OnRecalibPointsChanged(_IDranemexCalibManagerEvents_OnRecalibPointsChangedEventHandler d)
		{
			// Same steps as remove_OnPointProcessed, matching on m_OnRecalibPointsChangedDelegate.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						_IDranemexCalibManagerEvents_SinkHelper tsh = (_IDranemexCalibManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tsh.m_OnRecalibPointsChangedDelegate != null)
						{
							if (tsh.m_OnRecalibPointsChangedDelegate.Equals(d))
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
		/// This is the method that clients can use to attach delegates to 
		/// our event source.
		/// </summary>
		/// <param name="d"> _IDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler delegate</param>
		/// <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.add_OnRemovePointsChanged(new 
		///	_IDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler(this.handler));  </example>
		public void add_OnRemovePointsChanged(_IDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler d)
		{
			// Same steps as add_OnPointProcessed, filling m_OnRemovePointsChangedDelegate.
			lock (this)        //Assure thread safetyS
			{
				if (m_ConnectionPoint == null)
					this.Init();
				_IDranemexCalibManagerEvents_SinkHelper sh = new _IDranemexCalibManagerEvents_SinkHelper();
				int cookie = 0;
				m_ConnectionPoint.Advise(sh, out cookie);
				sh.m_dwCookie = cookie;
				sh.m_OnRemovePointsChangedDelegate = d;
				m_aEventSinkHelpers.Add(sh);
			}
		}

		/// <summary>
		/// This is the method that clients can use to remove delegates
		/// from our event source
		/// </summary>
		/// <param name="d">_IDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler delegate</param>
		///  <example>_IDranemexCalibManagerEvents_Event e = (_IDranemexCalibManagerEvents_Event)Control;  //where Control is the activex control instance
		/// e.remove_OnRemovePointsChanged(new 
		///	_IDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler(this.handler));  </example>
		public void remove_OnRemovePointsChanged(_IDranemexCalibManagerEvents_OnRemovePointsChangedEventHandler d)
		{
			// Same steps as remove_OnPointProcessed, matching on m_OnRemovePointsChangedDelegate.
			lock (this)
			{
				//We are assuming that m_EventSinkHelpers has 1 to 1 correspondence to the connectionpoint objects
				if (m_aEventSinkHelpers != null)
				{
					int count = m_aEventSinkHelpers.Count;
					for (int i = 0; i < count; i++)
					{
						_IDranemexCalibManagerEvents_SinkHelper tsh = (_IDranemexCalibManagerEvents_SinkHelper)m_aEventSinkHelpers[i];
						if (tsh.m_OnRemovePointsChangedDelegate != null)
						{
							if (tsh.m_OnRemovePointsChangedDelegate.Equals(d))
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
		public _IDranemexCalibManagerEvents_EventProvider(object sourceObject)
		{
			// The cast throws InvalidCastException if sourceObject does not implement
			// IConnectionPointContainer. Nothing is connected until the first add.
			m_ConnectionPointContainer = (IConnectionPointContainer)sourceObject;
		}
		/// <summary>
		/// This will release any connection point we are holding which
		/// means we will unadvise the client sinks.
		/// </summary>
		public void Dispose()
		{
			// Runs this instance's Finalize through reflection, since C# code cannot call Finalize
			// directly.
			this.GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, null);
			// Keeps the garbage collector from running finalization a second time.
			GC.SuppressFinalize(this);
		}
	}
}
