using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;

namespace Tobii.EyeTracking.IO.Glue
{
	/// <summary>
	/// Wrapper for the native main loop.
	/// Handles disposal of the native object if not done explicitly. 
	/// </summary>
	/// <status>Complete</status>
	public class MainLoopWrapper : CriticalFinalizerObject, System.IDisposable
	{
		/// <summary>
		/// Pointer to the native main loop object.
		/// </summary>
		private IntPtr _mainLoop = IntPtr.Zero;

		/// <summary>
		/// Construct a wrapper of a new main loop.
		/// </summary>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured during object creation.
		/// </exception>
		public MainLoopWrapper()
		{
			IntPtr error = IntPtr.Zero;
			this._mainLoop = CoreExternals.tobii_sdk_mainloop_create(ref error);
			// ThrowOnError runs before the zero check, so a native error surfaces as
			// EyeTrackerException and not as the generic InvalidOperationException below.
			EyeTrackerException.ThrowOnError(error);

			// Covers a zero handle returned without any error being reported. Every other member
			// treats zero as the disposed state.
			if (this._mainLoop == IntPtr.Zero)
			{
				throw new InvalidOperationException("Main loop creation failed.");
			}
		}


		/// <summary>
		/// Destructor, handles disposal of managed and unmanaged resources.
		/// </summary>
		~MainLoopWrapper()
		{
			// Dispose(bool) only touches the native pointer, so the finalizer path and the
			// explicit path release the loop the same way.
			this.Dispose(false);
		}


		/// <summary>
		/// Run the main loop.
		/// Does not return until tobii_sdk_mainloop_quit() is called from another thread.
		/// </summary>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured during the main loop.
		/// </exception>
		public void Run()
		{
			this.ThrowIfDisposed();
			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_mainloop_run(this.RawMainLoop, ref error);
			EyeTrackerException.ThrowOnError(error);
		}


		/// <summary>
		/// Makes an active call to Run() terminate.
		/// Does not affect Run() that has not yet been called.
		/// </summary>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if the main loop is causing an error.
		/// </exception>
		public void Quit()
		{
			this.ThrowIfDisposed();
			IntPtr error = IntPtr.Zero;
			CoreExternals.tobii_sdk_mainloop_quit(this.RawMainLoop, ref error);
			EyeTrackerException.ThrowOnError(error);
		}


		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Attribute for pointer to native symbols.
		/// </summary>
		public HandleRef RawMainLoop
		{
			get
			{
				// HandleRef keeps this wrapper reachable for the length of the native call, so the
				// finalizer cannot destroy the loop while a call is using it.
				return new HandleRef(this, this._mainLoop);
			}
		}

		/// <summary>
		/// Destroys the main loop at the native side if not already done.
		/// </summary>
		/// <param name="disposing"> If false, the destruction was not requested by the user and only the unmanaged resources are released. </param>
		protected virtual void Dispose(bool disposing)
		{
			// Zero means the loop is already destroyed, so repeated Dispose calls and a later
			// finalizer do nothing.
			if (this._mainLoop == IntPtr.Zero)
			{
				return;
			}

			// Note: No error handling, because this method does not throw
			// exceptions.
			IntPtr error = IntPtr.Zero;
			// Quit comes before destroy so that a thread blocked in Run is told to return. The
			// error is ignored because this method must not throw.
			CoreExternals.tobii_sdk_mainloop_quit(this.RawMainLoop, ref error);
			CoreExternals.tobii_sdk_mainloop_destroy(this._mainLoop);

			// The main loop object must only be destroyed once, so just to be
			// on the safe side, nullify the pointer also (i.e. main loop object has
			// been invalidated).
			this._mainLoop = IntPtr.Zero;
		}


		/// <summary>
		/// Utility method to check if the object has been disposed of.
		/// </summary>
		/// <exception cref="ObjectDisposedException">
		/// If the object has been disposed of.
		/// </exception>
		private void ThrowIfDisposed()
		{
			if (this._mainLoop == IntPtr.Zero)
			{
				throw new ObjectDisposedException("MainLoopWrapper", "Mainloop pointer has been released");
			}
		}
	}
}
