using System;
using System.Threading;

namespace Tobii.EyeTracking.IO.Glue
{
	/// <summary>
	/// MainLoopWrapper class with private thread.
	/// The thread is automatically spawned when the object is instantiated,
	/// therefore no Run method is required.
	/// </summary>
	public class MainLoopWrapperThread : IDisposable
	{
		/// <summary>
		/// Wrapped mainloop instance.
		/// </summary>
		private readonly MainLoopWrapper _mainloop;

		/// <summary>
		/// One-time thread that starts the main loop and dies when the main loop
		/// terminates.
		/// </summary>
		private readonly Thread       _thread;


		/// <summary>
		/// Spawns and starts a mainloop thread.
		/// </summary>
		public MainLoopWrapperThread()
		{
			// We have to create the mainloop in this thread,
			// becuase we're going to access it in our other threads.
			// The GC-created thread doesn't like that.
			this._mainloop = new MainLoopWrapper();
			
			this._thread = new Thread(this.MainloopRunner);
			this._thread.Name = "Glue Mainloop thread";
			// As a background thread, a main loop that is still running does not keep the process
			// alive at exit.
			_thread.IsBackground = true;
			this._thread.Start();
		}


		/// <summary>
		/// Destructor, handles disposal of managed and unmanaged resources.
		/// </summary>
		~MainLoopWrapperThread()
		{
			this.Dispose(false);
		}

		/// <summary>
		/// Terminates the main loop object and the thread it contains, blocking
		/// until the thread is finished dying.
		/// </summary>
		public void Stop()
		{
			// Quit only ends a Run that is already active, so it is repeated until the
			// thread has entered Run, been told to quit and finished.
			SpinWait spin = new SpinWait();
			this._mainloop.Quit();
			while (!this._thread.Join(0))
			{
				this._mainloop.Quit();
				spin.SpinOnce();
			}
		}


		/// <summary>
		/// Gets the wrapper of the main loop contained in this object.
		/// </summary>
		public MainLoopWrapper MainLoopWrapper
		{
			get
			{
				return this._mainloop;
			}
		}

		/// <summary>
		/// Starts the main loop.
		/// </summary>
		private void MainloopRunner()
		{
			// Blocks this thread until Quit is called. An exception from Run ends the thread.
			this._mainloop.Run();
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// The finalizer path does nothing here, because the wrapped MainLoopWrapper has its
			// own finalizer for the native loop.
			if (disposing)
			{
				this._mainloop.Dispose();
			}
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
