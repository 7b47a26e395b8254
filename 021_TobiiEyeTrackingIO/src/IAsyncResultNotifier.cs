/*
 * Lets the code running an asynchronous operation mark its IAsyncResult complete, with or without
 * an exception.
 */
using System;

using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	internal interface IAsyncResultNotifier : IAsyncResult
	{
		void SignalCompleted();

		void SignalCompleted(Exception exception);
        
	}
}
