/*
 * Runs a background thread through a small state machine: while paused it blocks on an auto-reset
 * event, on start it calls OnStart once and switches to running, and while running it calls
 * OnCycle about every 100 ms. IsEnabled moves the state between Paused and Starting under a shared
 * lock and signals the event to wake the thread. Dispose sets Exiting, wakes the thread and waits
 * up to 200 ms for it to end. Any exception from the loop or the subclass hooks ends the thread
 * and is reported through InternalError.
 */
using System;
using System.Threading;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
	/// <summary>
	/// Thread for background worker threads that execute a regular update cycle.
	/// </summary>
	public abstract class ScrollableScannerWorkerThread : IDisposable
	{
		private enum State
		{
			Paused,
			Starting,
			Running,
			Exiting,
			Disposed
		};

		private const int _scanCycleLengthMillis = 100;

		private readonly object _lockObject = new object();
		private readonly Thread _thread;
		/// <summary>
		/// Auto-reset, so each Set releases one wait, and a Set made before the thread waits is
		/// kept until it does.
		/// </summary>
		private readonly AutoResetEvent _pauseHandle = new AutoResetEvent(false);
		/// <summary>
		/// Starts as Paused, the enum's zero value, so the thread blocks until IsEnabled is set to
		/// true.
		/// </summary>
		private State _state;

		protected abstract void OnStart();
		protected abstract void OnCycle();

		public ScrollableScannerWorkerThread()
		{
			_thread = new Thread(ThreadProc) {IsBackground = true};
			_thread.SetApartmentState(ApartmentState.MTA);
			_thread.Priority = ThreadPriority.Normal;
			_thread.Name = "ScrollableScannerWorker";
			_thread.Start();
		}

		~ScrollableScannerWorkerThread()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				lock (_lockObject)
				{
					if (_state == State.Disposed)
						// Ok, we're already disposed
						return;
					_state = State.Exiting;
				}

				// Wakes a paused thread so it can see Exiting and return; the join waits at most
				// 200 ms.
				_pauseHandle.Set();
				_thread.Join(System.TimeSpan.FromMilliseconds(200));

				_state = State.Disposed;

				// Free up OS resources.
				_pauseHandle.Dispose();
			}
		}

		public bool IsEnabled
		{
			get
			{
				lock (_lockObject)
				{
					return (_state == State.Starting || _state == State.Running);
				}
			}
			set
			{
				bool oldValue;
				lock (_lockObject)
				{
					if (_state == State.Exiting || _state == State.Disposed)
						// Too late
						return;
					oldValue = (_state == State.Starting || _state == State.Running);
				}

				// Only a change from disabled to enabled sets Starting, so OnStart runs once per
				// enable; setting true while already running does nothing.
				if (value && !oldValue)
				{
					lock (_lockObject)
					{
						_state = State.Starting;
					}
					_pauseHandle.Set();
				}
				else if (!value && oldValue)
				{
					lock (_lockObject)
					{
						_state = State.Paused;
					}
				}
			}
		}

		public event EventHandler<ScrollableScannerWorkerErrorEventArgs> InternalError;

		//
		//	Background thread function
		//
		private void ThreadProc()
		{
			try
			{
				while (true)
				{
					// Take a thead local snapshot of the state.
					State state;
					lock (_lockObject)
					{
						state = _state;
					}

					switch (state)
					{
						case State.Exiting:
						case State.Disposed:
							return;
						case State.Paused:
							_pauseHandle.WaitOne(); // Wait until we get a signal to active mode
							break;
						case State.Starting:
							OnStart();
							lock (_lockObject)
							{
								if (_state == State.Starting)
									_state = State.Running;
							}
							break;
						case State.Running:
							// Scan on this thread.
							OnCycle();
							WaitForNextScanCycle();
							break;
						default:
							throw new InvalidOperationException();
					}
				}

			}
			catch (Exception ex)
			{
				// Copied to a local so an unsubscribe after the null check cannot cause a null
				// call; the handler runs on the worker thread.
				var handler = InternalError;
				if (handler != null)
				{
					handler(this, new ScrollableScannerWorkerErrorEventArgs(ex));
				}
			}
		}

		private static void WaitForNextScanCycle()
		{
			Thread.Sleep(_scanCycleLengthMillis);
		}
	}
}
