using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace Tobii.EyeTracking.IO.Glue
{
	/// <summary>
	/// Communicates with other processes using messages.
	/// Handles the unmanaged message passer instance. The message passer is
	/// disposed of by calling Dispose().
	/// </summary>
	/// <status>Complete</status>
	internal class MessagePasserWrapper : IDisposable
	{
		/// <summary>
		/// Delegate that is used for the error callbacks.
		/// </summary>
		/// <param name="errorCode"> Code for error that occured. </param>
		public delegate void ErrorHandler(uint errorCode);

		/// <summary>
		/// The delegate method used for receiving the responses after
		/// an execute request.
		/// </summary>
		/// <param name="opcode"> An application defined opcode. </param>
		/// <param name="errorCode"> Tobii error code returned from the service.
		/// A value of 0 represents success. 
		/// </param>
		/// <param name="param"> The response paramstack containing data returned, or
		/// null on errors.
		/// </param>
		/// <param name="userData">The user data that was passed when
		/// ExecuteRequest was called. </param>
		public delegate void CallbackHandler(int opcode,
		                                     uint errorCode,
		                                     ParamStackWrapper param,
		                                     object userData);


		/// <summary>
		/// Callback for error events.
		/// The event data is the corresponding error code.
		/// </summary>
		public event ErrorHandler MessagePasserError;

		/// <summary>
		/// Pointer to the native message passer instance.
		/// </summary>
		private        IntPtr _mpi    = IntPtr.Zero;
		
		/// <summary>
		/// Keep track of all the trampolines we create, so that we can free them all when this object is disposed of.
		/// </summary>
		private readonly Dictionary<CallbackTrampoline, CallbackTrampoline> _registeredCallbacks = new Dictionary<CallbackTrampoline, CallbackTrampoline>();

		/// <summary>
		/// Keep track of all the DataHandlerConnections that were attached to this messagepasser.
		/// If RemoveDataHandler(connection) is called, then the trampoline will be disposed automatically.
		/// </summary>
		private readonly Dictionary<DataHandlerConnection, CallbackTrampoline> _dataHandlerConnections = new Dictionary<DataHandlerConnection, CallbackTrampoline>();

		/// <summary>
		/// The middleman between C# and the C interface.
		/// </summary>
		private CoreExternals.tobii_sdk_error_handler_t _errorHandler;

		/// <summary>
		/// Allocated for the error handler, must be kept so it can be disposed when this object is destroyed.
		/// </summary>
		private DataHandlerConnection _errorHandlerConnection;


		/// <summary>
		/// Construct a MessagePasserWrapper with an existing native
		/// message passer.
		/// <para> Subscribes to error events from the native message passer. </para>
		/// </summary>
		/// <param name="nativeMessagePasser"> A non-null pointer to the native message passer. </param>
		internal MessagePasserWrapper(IntPtr nativeMessagePasser)
		{
			// Zero is the marker that ThrowIfDisposed treats as disposed, so it cannot be accepted
			// as a live passer.
			if (nativeMessagePasser == IntPtr.Zero)
			{
				throw new ArgumentNullException("nativeMessagePasser");
			}

			this._mpi = nativeMessagePasser;
			// This must come after _mpi is set, because RawMessagePasser throws while the pointer
			// is still zero.
			this.AddErrorHandler();
		}

		/// <summary>
		/// Destructor, handles disposal of managed and unmanaged resources.
		/// </summary>
		~MessagePasserWrapper()
		{
			this.Dispose(false);
		}


		/// <summary>
		/// Get a handle to this class.
		/// </summary>
		internal HandleRef RawMessagePasser
		{
			get
			{
				this.ThrowIfDisposed();
				return new HandleRef(this, this._mpi);
			}
		}


		/// <summary>
		/// Send a request. The caller gets all responses until the responseHandler
		/// gets a response with errorCode. Multiple responses are handled
		/// concurrently, so responseHandler must be prepared for that.
		/// Requires user data for keeping track of multiple concurrent requests.
		/// </summary>
		/// <param name="opcode"> An application defined opcode. </param>
		/// <param name="param"> A paramstack. May be empty. </param>
		/// <param name="responseHandler"> The callback to call when there is a response. </param>
		/// <param name="responseUserData"> Allows multiple concurrent requests. </param>
		/// <exception cref="EyeTracker.EyeTrackerException">
		/// Contains the native Tobii error type if an error occured.
		/// </exception>
		public void ExecuteRequest(int opcode, ParamStackWrapper param, CallbackHandler responseHandler, object responseUserData)
		{
			this.ThrowIfDisposed();

			// The trampoline holds responseUserData and responseHandler. For that reason
			// IntPtr.Zero is passed as the native user data below.
			ExecuteCallbackHandlerTrampoline trampoline = new ExecuteCallbackHandlerTrampoline(this, responseHandler, responseUserData);
	
			IntPtr error = IntPtr.Zero;
			// Only the trampoline's HandleResponses delegate reaches native code. Responses may
			// arrive concurrently on other threads.
			CoreExternals.tobii_sdk_message_passer_execute_request(this.RawMessagePasser, opcode, param.RawParamStack, trampoline.HandleResponses, IntPtr.Zero, ref error);
			EyeTrackerException.ThrowOnError(error);
		}


		/// <summary>
		/// Adds a callback for a certain message which is received from the
		/// tracker service.
		/// </summary>
		/// <param name="opcode"> The kind of data handled. Only data with this opcode will arrive via this connection. </param>
		/// <param name="dataHandler"> The callback method to invoke when data is received. </param>
		/// <param name="userData"> Optional user data that is passed to the callback. </param>
		/// <returns> The callback handler, which is used to remove the callback. </returns>
		public DataHandlerConnection AddDataHandler(int opcode, CallbackHandler dataHandler, object userData)
		{
			this.ThrowIfDisposed();

			DataCallbackHandlerTrampoline trampoline = new DataCallbackHandlerTrampoline(this, dataHandler, userData);

			IntPtr error = IntPtr.Zero;
			IntPtr connection = CoreExternals.tobii_sdk_message_passer_add_data_handler(this.RawMessagePasser, opcode, trampoline.HandleData, IntPtr.Zero, ref error);
			EyeTrackerException.ThrowOnError(error);
			// The connection is wrapped only after ThrowOnError, so a failed registration leaves
			// no entry in the map.
			DataHandlerConnection con = new DataHandlerConnection(connection);
			// Keyed by connection so that RemoveDataHandler can find and dispose the matching
			// trampoline. Dictionary.Add throws if the same connection is added twice.
			_dataHandlerConnections.Add(con, trampoline);
			return con;
		}

		/// <summary>
		/// Removes a data handler.
		/// </summary>
		/// <param name="connection"> The connection identifier. </param>
		public void RemoveDataHandler(DataHandlerConnection connection)
		{
			this.ThrowIfDisposed();

			// the native wrapper ignores unknown handles, but we can't return an error so must check first
			if (_dataHandlerConnections.ContainsKey(connection))
			{
				// Grab the trampoline so we can dispose it...
				CallbackTrampoline trampoline = _dataHandlerConnections[connection];
				// The entry is removed before the trampoline is disposed, so the map never holds a
				// disposed trampoline.
				_dataHandlerConnections.Remove(connection);
				trampoline.Dispose();

				// also dispose the connection itself...
				connection.Dispose();
			}
		}

		/// <summary>
		/// Destroys the message passer at the native side.
		/// </summary>
		/// <param name="disposing"> If false, the destruction was not requested by the user and only the unmanaged resources are released. </param>
		protected virtual void Dispose(bool disposing)
		{
			if (this._mpi == IntPtr.Zero)
			{
				return;
			}

			// The error handler connection is disposed only on an explicit Dispose. The native
			// passer is destroyed on both paths.
			if (disposing)
			{
				// Only dispose of the connection if we are explicitly disposing
				// this object. Otherwise we can't guarantee that the connection
				// object is still around (i.e. that the native object has not
				// been removed).
				if (_errorHandlerConnection != null)
				{
					this._errorHandlerConnection.Dispose();
				}
			}

			// After this call, every member that goes through ThrowIfDisposed throws
			// ObjectDisposedException.
			CoreExternals.tobii_sdk_message_passer_destroy(this._mpi);

			// The message passer object must only be destroyed once, so
			// just to be on the safe side nullify the pointer also (i.e.
			// this message passer has been invalidated).
			this._mpi = IntPtr.Zero;
		}

		private void AddErrorHandler()
		{
			// The delegate is stored in a field so the GC cannot collect it while native code
			// still holds its function pointer. A local would become collectable once the add call
			// returns.
			_errorHandler = this.HandleError;
			IntPtr error = IntPtr.Zero;
			IntPtr connection = CoreExternals.tobii_sdk_message_passer_add_error_handler(this.RawMessagePasser, _errorHandler, IntPtr.Zero, ref error);
			EyeTrackerException.ThrowOnError(error);

			this._errorHandlerConnection = new DataHandlerConnection(connection);
		}

		/// <summary>
		/// Invoked from native code. The native user data argument is not used.
		/// </summary>
		private void HandleError(uint errorCode, IntPtr userData)
		{
			// Copying to a local means an unsubscribe on another thread between the null check and
			// the call cannot make the call hit null.
			ErrorHandler handler = this.MessagePasserError;
			if (handler != null)
			{
				handler(errorCode);
			}
		}


		/// <summary>
		/// Utility method to check if the object has been disposed of.
		/// </summary>
		/// <exception cref="ObjectDisposedException">
		/// If the object has been disposed of.
		/// </exception>
		private void ThrowIfDisposed()
		{
			if (this._mpi == IntPtr.Zero)
			{
				throw new ObjectDisposedException("MessagePasserWrapper", "Internal mpi pointer has been released");
			}
		}


		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public virtual void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}



		/// <summary>
		/// Store an object which contains callbacks we call,
		/// so that the GC doesn't cleanup a delegate we need later.
		/// </summary>
		/// <param name="callbackTrampoline"></param>
		public void RegisterCallbackHandler(CallbackTrampoline callbackTrampoline)
		{
			// Locked because callbacks can register and unregister from the concurrent response
			// threads.
			lock (_registeredCallbacks)
			{
				// The dictionary is used as a set, so the value is always null. Registering the
				// same trampoline twice throws ArgumentException.
				_registeredCallbacks.Add(callbackTrampoline, null);
			}
		}

		/// <summary>
		/// Indicate that the given objects callbacks are no longer used,
		/// and we don't need to keep a reference to them.
		/// </summary>
		/// <param name="callbackTrampoline"></param>
		public void UnregisterCallbackHandler(CallbackTrampoline callbackTrampoline)
		{
			lock (_registeredCallbacks)
			{
				// Removing a trampoline that is not registered returns false and does not throw.
				_registeredCallbacks.Remove(callbackTrampoline);
			}
		}

	}
}
