/*
 * Turns an operation's completion into an AsyncCompletedEventArgs event raised through the given
 * dispatcher, using the sender and user state captured at construction. When no event handler was
 * supplied, both Complete overloads do nothing.
 */
using System;
using System.ComponentModel;

namespace Tobii.EyeTracking.IO
{
	internal class CompletionHandler
	{
		private readonly AsyncEyetracker _sender;

		private readonly AsyncEyetracker.Dispatcher _dispatcher;

		private readonly EventHandler<AsyncCompletedEventArgs> _eventHandler;

		private readonly object _userState;

		public CompletionHandler(AsyncEyetracker sender, AsyncEyetracker.Dispatcher dispatcher, EventHandler<AsyncCompletedEventArgs> eventHandler, object userState)
		{
			_sender = sender;
			_userState = userState;
			_eventHandler = eventHandler;
			_dispatcher = dispatcher;
		}

		public void Complete()
		{
			if (_eventHandler != null)
			{
				_dispatcher.Invoke(delegate
				{
					_eventHandler(_sender, new AsyncCompletedEventArgs(null, cancelled: false, _userState));
				}, null);
			}
		}

		/// <summary>
		/// Same as Complete() but passes the error in the event args; Cancelled is false in both
		/// overloads.
		/// </summary>
		public void Complete(Exception error)
		{
			if (_eventHandler != null)
			{
				_dispatcher.Invoke(delegate
				{
					_eventHandler(_sender, new AsyncCompletedEventArgs(error, cancelled: false, _userState));
				}, null);
			}
		}
	}
}
