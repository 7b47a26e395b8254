/*
 * Discovers eye trackers. StartBrowsing creates a native device browser on the shared main loop,
 * and the browser's callback posts each device event to a synchronization context chosen by the
 * threading options. On that context the event becomes a Found, Updated or Removed event carrying
 * an EyeTrackerInfo. Start and stop are guarded by one lock and are idempotent, and stopping
 * disposes both the browser and its context manager.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	public class EyeTrackerBrowser : IEyeTrackerBrowser
	{
		private readonly MainLoop _mainLoop;

		private readonly object _padlock;

		private DeviceBrowserWrapper _browser;

		private SynchronizationContextManager _contextManager;

		private EventThreadingOptions _eventThreadingOptions;

		public bool IsStarted
		{
			get
			{
				return !(_browser == null);
			}
		}

		public event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerFound;

		public event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerUpdated;

		public event EventHandler<EyeTrackerInfoEventArgs> EyeTrackerRemoved;

		public EyeTrackerBrowser()
			: this(EventThreadingOptions.CallingThread)
		{
		}

		public EyeTrackerBrowser(EventThreadingOptions threadingOptions)
		{
			Library.CheckInit();
			_padlock = new object();
			_mainLoop = MainLoop.Instance;
			_eventThreadingOptions = threadingOptions;
		}

		public void StartBrowsing()
		{
			lock (_padlock)
			{
				if (_browser == null)
				{
					// The context manager is created before the browser because the browser's
					// callback reads it to post events.
					_contextManager = new SynchronizationContextManager(_eventThreadingOptions);
					_browser = new DeviceBrowserWrapper(_mainLoop.MainLoopWrapper, HandleDeviceEvent);
				}
			}
		}

		public void StopBrowsing()
		{
			lock (_padlock)
			{
				if (_browser != null)
				{
					// The browser is disposed before the context manager it posts through.
					_browser.Dispose();
					_contextManager.Dispose();
					_contextManager = null;
					_browser = null;
				}
			}
		}

		/// <summary>
		/// Native events are not raised directly; posting through the current context lets handlers
		/// run on the thread that the threading options select.
		/// </summary>
		private void HandleDeviceEvent(DeviceBrowserWrapper.DeviceEventType eventType, DeviceInfoWrapper deviceInfo)
		{
			SynchronizationContext currentContext = _contextManager.GetCurrentContext();
			currentContext.Post(delegate
			{
				DispatchEvent(eventType, deviceInfo);
			}, null);
		}

		/// <summary>
		/// An event type outside the three known ones throws from within the posted delegate, on
		/// the context's thread.
		/// </summary>
		private void DispatchEvent(DeviceBrowserWrapper.DeviceEventType eventType, DeviceInfoWrapper deviceInfo)
		{
			EyeTrackerInfo eyeTrackerInfo = new EyeTrackerInfo(deviceInfo);
			EyeTrackerInfoEventArgs args = new EyeTrackerInfoEventArgs(eyeTrackerInfo);
			switch (eventType)
			{
			case DeviceBrowserWrapper.DeviceEventType.Found:
				OnEyeTrackerFound(args);
				break;
			case DeviceBrowserWrapper.DeviceEventType.Updated:
				OnEyeTrackerUpdated(args);
				break;
			case DeviceBrowserWrapper.DeviceEventType.Removed:
				OnEyeTrackerRemoved(args);
				break;
			default:
				throw new ArgumentOutOfRangeException("eventType", eventType, "Invalid browser event type");
			}
		}

		private void OnEyeTrackerFound(EyeTrackerInfoEventArgs args)
		{
			if (this.EyeTrackerFound != null)
			{
				this.EyeTrackerFound(this, args);
			}
		}

		private void OnEyeTrackerUpdated(EyeTrackerInfoEventArgs args)
		{
			if (this.EyeTrackerUpdated != null)
			{
				this.EyeTrackerUpdated(this, args);
			}
		}

		private void OnEyeTrackerRemoved(EyeTrackerInfoEventArgs args)
		{
			if (this.EyeTrackerRemoved != null)
			{
				this.EyeTrackerRemoved(this, args);
			}
		}
	}
}
