/*
 * Tracks one asynchronous operation. The operation's code stores a result and then calls
 * SignalCompleted, with or without an error. That call records the error, marks completion, hands
 * the outcome to an optional CompletionHandler and finally sets a manual-reset wait handle.
 * Callers either wait on that handle through the IAsyncResult view or read Result, which rethrows
 * any stored error. The IAsyncResult members expose the same fields read-only, while the internal
 * setters let the owning code fill them in.
 */
using System;
using System.Reflection;
using System.Threading;

namespace Tobii.EyeTracking.IO
{
	internal class AsyncResultNotifier<T> : IAsyncResultNotifier, IAsyncResult
	{
		private bool _isCompleted;

		private bool _completedSynchronously;

		private T _result;

		private object _asyncState;

		private Exception _exception;

		private ManualResetEvent _asyncWaitHandle;

		private readonly CompletionHandler _completionHandler;

		public AsyncResultNotifier()
			: this((CompletionHandler)null)
		{
		}

		public AsyncResultNotifier(CompletionHandler completionHandler)
		{
			_isCompleted = false;
			_completedSynchronously = false;
			_result = default(T);
			_asyncWaitHandle = new ManualResetEvent(initialState: false);
			_completionHandler = completionHandler;
		}

		internal bool IsCompleted
		{
			get
			{
				return _isCompleted;
			}
			set
			{
				_isCompleted = value;
			}
		}

		internal ManualResetEvent AsyncWaitHandle
		{
			get
			{
				return _asyncWaitHandle;
			}
			set
			{
				_asyncWaitHandle = value;
			}
		}

		internal object AsyncState
		{
			get
			{
				return _asyncState;
			}
			set
			{
				_asyncState = value;
			}
		}

		internal bool CompletedSynchronously
		{
			get
			{
				return _completedSynchronously;
			}
			set
			{
				_completedSynchronously = value;
			}
		}

		internal T Result
		{
			get
			{
				RaiseExceptionIfNecessary();
				return _result;
			}
			set
			{
				_result = value;
			}
		}

		internal Exception Exception
		{
			get
			{
				return _exception;
			}
			set
			{
				_exception = value;
			}
		}

		bool IAsyncResult.IsCompleted
		{
			get
			{
				return _isCompleted;
			}
		}

		WaitHandle IAsyncResult.AsyncWaitHandle
		{
			get
			{
				return _asyncWaitHandle;
			}
		}

		object IAsyncResult.AsyncState
		{
			get
			{
				return _asyncState;
			}
		}

		bool IAsyncResult.CompletedSynchronously
		{
			get
			{
				return _completedSynchronously;
			}
		}

		public void SignalCompleted()
		{
			SignalCompleted((Exception)null);
		}

		/// <summary>
		/// Completion is flagged and the handler notified before the wait handle is set, so a
		/// thread released by the handle already sees IsCompleted true and the stored exception.
		/// </summary>
		public void SignalCompleted(Exception exception)
		{
			Exception = exception;
			IsCompleted = true;
			if (_completionHandler != null)
			{
				if (exception == null)
				{
					_completionHandler.Complete();
				}
				else
				{
					_completionHandler.Complete(Exception);
				}
			}
			AsyncWaitHandle.Set();
		}

		/// <summary>
		/// An EyeTrackerException is rethrown as a new EyeTrackerException with the same error code
		/// and the original as its inner exception; any other stored exception is wrapped in a
		/// TargetInvocationException.
		/// </summary>
		public void RaiseExceptionIfNecessary()
		{
			if (_exception != null)
			{
				if (_exception is EyeTrackerException)
				{
					EyeTrackerException ex = _exception as EyeTrackerException;
					throw new EyeTrackerException(ex.ErrorCode, string.Empty, ex);
				}
				throw new TargetInvocationException("Async exception occured", _exception);
			}
		}
	}
}
