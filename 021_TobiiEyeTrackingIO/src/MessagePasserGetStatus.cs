/*
 * Shared state of one pending message passer request. The callback fills in either the native
 * passer or an exception and then sets the manual-reset handle, which starts unset.
 */
using System;
using System.Threading;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	internal class MessagePasserGetStatus
	{
		public CoreExternals.tobii_sdk_message_passer_get_handler_t CreationCallback
		{
			get;
			private set;
		}

		public IntPtr NativeMessagePasser
		{
			get;
			set;
		}

		public Exception Exception
		{
			get;
			set;
		}

		public ManualResetEvent WaitHandle
		{
			get;
			private set;
		}

		public MessagePasserGetStatus(CoreExternals.tobii_sdk_message_passer_get_handler_t creationCallback)
		{
			WaitHandle = new ManualResetEvent(initialState: false);
			CreationCallback = creationCallback;
		}
	}
}
