/*
 * Carries a connection error code; ToString renders code 7 as "Connection Error 7".
 */
using System;

namespace Tobii.EyeTracking.IO
{
	public class ConnectionErrorEventArgs : EventArgs
	{
		public int ErrorCode { get; private set; }

		public ConnectionErrorEventArgs(int errorCode)
		{
			ErrorCode = errorCode;
		}

		public override string ToString()
		{
			return "Connection Error " + ErrorCode;
		}
	}
}
