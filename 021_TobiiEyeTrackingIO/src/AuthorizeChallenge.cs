/*
 * Holds a challenge (realm, algorithm number, data) and answers it by computing a keyed HMAC
 * through the native SDK, which returns the digest in a native blob that is then copied into a
 * managed byte array.
 */
using System;
using System.Runtime.InteropServices;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
	public class AuthorizeChallenge
	{
		public int RealmId
		{
			get;
			set;
		}

		public int Algorithm
		{
			get;
			set;
		}

		public byte[] ChallengeData
		{
			get;
			set;
		}

		public AuthorizeChallenge()
		{
		}

		public AuthorizeChallenge(int realmId, int algorithm, byte[] challengeData)
		{
			RealmId = realmId;
			Algorithm = algorithm;
			ChallengeData = challengeData;
		}

		public byte[] ComputeHmacHash(byte[] key)
		{
			return ComputeHmacHash(Algorithm, key, ChallengeData);
		}

		public static byte[] ComputeHmacHash(int algorithm, byte[] key, byte[] data)
		{
			ThrowIf.ArgumentIsNull(key, "key");
			ThrowIf.ArgumentIsNull(data, "data");
			// Both arrays are pinned so their addresses stay fixed while the native call reads
			// them; the handles are released as soon as that call returns.
			GCHandle gCHandle = GCHandle.Alloc(key, GCHandleType.Pinned);
			GCHandle gCHandle2 = GCHandle.Alloc(data, GCHandleType.Pinned);
			IntPtr intPtr = IntPtr.Zero;
			IntPtr intPtr2 = IntPtr.Zero;
			byte[] array;
			try
			{
				intPtr = CoreExternals.tobii_sdk_hmac_perform((uint)algorithm, gCHandle.AddrOfPinnedObject(), (uint)key.Length, gCHandle2.AddrOfPinnedObject(), (uint)data.Length, ref intPtr2);
				gCHandle.Free();
				gCHandle2.Free();
				EyeTrackerException.ThrowOnError(intPtr2);
				uint num = CoreExternals.tobii_sdk_blob_get_size(intPtr, ref intPtr2);
				EyeTrackerException.ThrowOnError(intPtr2);
				IntPtr src = CoreExternals.tobii_sdk_blob_get_data(intPtr, ref intPtr2);
				EyeTrackerException.ThrowOnError(intPtr2);
				array = new byte[num];
				Marshal.Copy(src, array, 0, (int)num);
			}
			finally
			{
				// Runs whether or not the size query, the data query or the copy throws, so the
				// native result blob is released either way.
				CoreExternals.tobii_sdk_blob_destroy(intPtr);
			}
			return array;
		}
	}
}
