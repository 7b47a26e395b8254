/*
 * Creates eye tracker objects by asking the native SDK for a message passer and blocking until its
 * callback answers. Each request gets a counter value as a cookie, which is stored with its
 * MessagePasserGetStatus in a shared dictionary under the dictionary's lock. The callback looks
 * the cookie up, removes it, records either the passer or an exception, and sets the status's wait
 * handle. Setting that handle releases the waiting creator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	public static class EyeTrackerFactory
	{
		/// <summary>
		/// Keeps each pending status, and the callback delegate it holds, reachable until the
		/// native callback arrives.
		/// </summary>
		private static readonly Dictionary<IntPtr, MessagePasserGetStatus> _outstandingRequests = new Dictionary<IntPtr, MessagePasserGetStatus>();

		private static int _counter;

		public static IEyeTrackerFactoryInfo CreateFactoryInfoByIpAddressOrHostname(string ipAddressOrHostname, int serverPort, int synchronizationPort)
		{
			ThrowIf.ArgumentIsNull(ipAddressOrHostname, "ipAddressOrHostname");
			return new EyeTrackerFactoryInfo(FactoryInfoWrapper.CreateForNetworkedEyeTracker(ipAddressOrHostname, serverPort, synchronizationPort));
		}

		internal static IEyeTracker CreateEyeTracker(EyeTrackerFactoryInfo factoryInfo)
		{
			ThrowIf.ArgumentIsNull(factoryInfo, "factoryInfo");
			return CreateEyeTracker(factoryInfo.FactoryInfoWrapper, EventThreadingOptions.CallingThread);
		}

		internal static IEyeTracker CreateEyeTracker(EyeTrackerFactoryInfo factoryInfo, EventThreadingOptions threadingOptions)
		{
			ThrowIf.ArgumentIsNull(factoryInfo, "factoryInfo");
			return CreateEyeTracker(factoryInfo.FactoryInfoWrapper, threadingOptions);
		}

		private static IEyeTracker CreateEyeTracker(FactoryInfoWrapper factoryInfo, EventThreadingOptions threadingOptions)
		{
			MessagePasserGetStatus messagePasserGetStatus = StartCreationRequest(factoryInfo);
			// Waits with no timeout, so creation blocks until the callback sets the handle.
			messagePasserGetStatus.WaitHandle.WaitOne();
			if (messagePasserGetStatus.Exception != null)
			{
				throw messagePasserGetStatus.Exception;
			}
			return new AsyncEyetracker(new MessagePasserWrapper(messagePasserGetStatus.NativeMessagePasser), threadingOptions);
		}

		private static MessagePasserGetStatus StartCreationRequest(FactoryInfoWrapper factoryInfo)
		{
			IntPtr error = IntPtr.Zero;
			MessagePasserGetStatus messagePasserGetStatus;
			lock (((ICollection)_outstandingRequests).SyncRoot)
			{
				// Post-increment gives cookies 0, 1, 2 and so on; the cookie is the only link the
				// callback has back to its request.
				IntPtr intPtr = new IntPtr(_counter++);
				messagePasserGetStatus = new MessagePasserGetStatus(CreationCallback);
				_outstandingRequests.Add(intPtr, messagePasserGetStatus);
				MainLoopWrapper mainLoopWrapper = MainLoop.Instance.MainLoopWrapper;
				CoreExternals.tobii_sdk_message_passer_get(factoryInfo.RawFactoryInfo, mainLoopWrapper.RawMainLoop, messagePasserGetStatus.CreationCallback, intPtr, ref error);
				// If the native call fails here the entry is removed before the error is thrown.
				if (error != IntPtr.Zero)
				{
					_outstandingRequests.Remove(intPtr);
				}
				EyeTrackerException.ThrowOnError(error);
				return messagePasserGetStatus;
			}
		}

		private static void CreationCallback(IntPtr error, IntPtr mpi, IntPtr cookie)
		{
			MessagePasserGetStatus value;
			lock (((ICollection)_outstandingRequests).SyncRoot)
			{
				if (_outstandingRequests.TryGetValue(cookie, out value))
				{
					_outstandingRequests.Remove(cookie);
				}
			}
			// A cookie with no pending entry is ignored.
			if (value != null)
			{
				if (error != IntPtr.Zero)
				{
					// On error the passer pointer is left unset, and the waiting creator throws
					// the stored exception.
					value.Exception = EyeTrackerException.CreateFromCoreError(error, false);
				}
				else
				{
					value.NativeMessagePasser = mpi;
				}
				value.WaitHandle.Set();
			}
		}
	}
}
