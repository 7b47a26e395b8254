/*
 * Managed wrappers around the native device browser and the device info it reports.
 * DeviceBrowserWrapper creates the browser on a main loop and forwards native found, updated and
 * removed events through a trampoline to a managed callback, while enumerating it snapshots the
 * native device list into DeviceInfoListWrapper, which yields DeviceInfoWrapper objects. Each
 * DeviceInfoWrapper clones the native info it is given, so it owns its own copy, and enumerating
 * it walks key/value pairs through DeviceInfoIteratorWrapper, which looks each value up by key on
 * its parent. Each wrapper releases its native pointer on Dispose or finalization.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO.Glue
{
    public class DeviceBrowserWrapper : IDisposable, IEnumerable<DeviceInfoWrapper>
    {
        public enum DeviceEventType
        {
            Found = 0,
            Updated = 1,
            Removed = 2
        }

        public delegate void OnDeviceEvent
                             (
                             DeviceEventType eventType,
                             DeviceInfoWrapper device
                             );

        public DeviceBrowserWrapper(MainLoopWrapper mainLoop, OnDeviceEvent callback)
        {
            // The trampoline delegate is kept in a field so it stays reachable while the native
            // browser may call it; the user data argument is zero because the delegate is already
            // bound to this instance.
            _callback = callback;
            _trampoline = OnDeviceCallbackTrampoline;

            var error = IntPtr.Zero;
            _device_browser = CoreExternals.tobii_sdk_device_browser_create(mainLoop.RawMainLoop, _trampoline, IntPtr.Zero, ref error);
            EyeTrackerException.ThrowOnError(error);
        }

        /// <summary>
        /// The raw device info is cloned into a DeviceInfoWrapper before the event type is mapped,
        /// so the callback receives a copy that stays valid after the native call returns. Codes 0,
        /// 1 and 2 map to Found, Updated and Removed; any other code returns without invoking the
        /// callback.
        /// </summary>
        private void OnDeviceCallbackTrampoline(uint event_type, IntPtr device_info, IntPtr user_data)
        {
            var info = new DeviceInfoWrapper(device_info);
            DeviceEventType eventType;
            switch (event_type)
            {
                case 0:
                    eventType = DeviceEventType.Found;
                    break;
                case 1:
                    eventType = DeviceEventType.Updated;
                    break;
                case 2:
                    eventType = DeviceEventType.Removed;
                    break;
                default:
                    // no event for unknown types
                    return;
            }
            _callback(eventType, info);
        }

        ~DeviceBrowserWrapper()
        {
            Dispose(false);
        }

        protected void ThrowIfDisposed()
        {
            if (_device_browser == IntPtr.Zero)
            {
                throw new ObjectDisposedException("DeviceBrowserWrapper");
            }
        }

        public IEnumerator<DeviceInfoWrapper> GetEnumerator()
        {
            ThrowIfDisposed();

            // HandleRef keeps the browser wrapper reachable for the duration of the native call.
            var deviceBrowser = new HandleRef(this, _device_browser);
            var error = IntPtr.Zero;
            var rawDeviceInfoList = CoreExternals.tobii_sdk_device_browser_get_device_list(deviceBrowser, ref error);
            EyeTrackerException.ThrowOnError(error);

            // The returned enumerator owns the native list and destroys it when disposed, so a
            // foreach loop releases it when it ends.
            return new DeviceInfoListWrapper(rawDeviceInfoList);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_device_browser != IntPtr.Zero)
            {
                CoreExternals.tobii_sdk_device_browser_destroy(_device_browser);
                _device_browser = IntPtr.Zero;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private IntPtr _device_browser;
        private readonly CoreExternals.DeviceBrowserCallback _trampoline;
        private readonly OnDeviceEvent _callback;
    }

    /// <summary>
    /// Enumerates a device info's key/value pairs; the native iterator supplies only key names, and
    /// each value is fetched through the parent DeviceInfoWrapper's indexer.
    /// </summary>
    internal class DeviceInfoIteratorWrapper : IEnumerator<KeyValuePair<string, string>>
    {
        public DeviceInfoIteratorWrapper(DeviceInfoWrapper device_info, IntPtr device_info_iterator)
        {
            _deviceInfo = device_info;
            _deviceInfoIterator = device_info_iterator;
        }

        ~DeviceInfoIteratorWrapper()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            CoreExternals.tobii_sdk_device_info_iterator_destroy(_deviceInfoIterator);
            _deviceInfoIterator = IntPtr.Zero;
        }

        public void Dispose()
        {
            // Returning early on a zero pointer keeps a second explicit Dispose from reaching the
            // native destroy call.
            if (_deviceInfoIterator == IntPtr.Zero)
            {
                return;
            }
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool MoveNext()
        {
            var iteratorHandle = new HandleRef(this, _deviceInfoIterator);
            var error = IntPtr.Zero;
            var result = CoreExternals.tobii_sdk_device_info_iterator_move_next(iteratorHandle, ref error);
            EyeTrackerException.ThrowOnError(error);

            // Native move-next reports zero once the iterator has passed its last entry.
            if (result == 0)
            {
                return false;
            }
            return true;
        }

        public void Reset()
        {
            // Only forward iteration is available; a fresh enumerator has to be requested from
            // DeviceInfoWrapper instead.
            throw new NotSupportedException();
        }

        public KeyValuePair<string, string> Current
        {
            get
            {
                var iteratorHandle = new HandleRef(this, _deviceInfoIterator);
                var error = IntPtr.Zero;

                var rawKeyPtr = CoreExternals.tobii_sdk_device_info_iterator_get_key_name(iteratorHandle, ref error);
                EyeTrackerException.ThrowOnError(error);

                if (rawKeyPtr == IntPtr.Zero)
                {
                    return new KeyValuePair<string, string>("", "");
                }

                // The key is copied into a managed string before the native buffer is freed, so
                // these two calls must stay in this order.
                string key = Marshal.PtrToStringAnsi(rawKeyPtr);
                CoreExternals.tobii_sdk_free_string(rawKeyPtr);
                // If the parent no longer reports the key, the KeyNotFoundException from its
                // indexer is swallowed and an empty pair is returned, the same result as a zero
                // native key pointer.
                try
                {
                    return new KeyValuePair<string, string>(key, _deviceInfo[key]);
                }
                catch (KeyNotFoundException)
                {
                }

                return new KeyValuePair<string, string>("", "");
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        private readonly DeviceInfoWrapper _deviceInfo;
        private IntPtr _deviceInfoIterator;
    }

    /// <summary>
    /// Enumerator over a native device info list by position; it owns the list pointer and destroys
    /// it on Dispose.
    /// </summary>
    internal class DeviceInfoListWrapper : IEnumerator<DeviceInfoWrapper>
    {
        public DeviceInfoListWrapper(IntPtr device_info_list)
        {
            _device_info_list = device_info_list;
            _current_index = 0;
        }

        ~DeviceInfoListWrapper()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            CoreExternals.tobii_sdk_device_info_list_destroy(_device_info_list);
            _device_info_list = IntPtr.Zero;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public bool MoveNext()
        {
            var handle = new HandleRef(this, _device_info_list);
            var error = IntPtr.Zero;
            // The size is read from native on every call rather than cached.
            var size = CoreExternals.tobii_sdk_device_info_list_get_size(handle, ref error);
            EyeTrackerException.ThrowOnError(error);

            // _started separates the first call, which tries index 0, from later calls that
            // advance by one. With size 2: the first call picks 0 and returns true, the second
            // picks 1 and returns true, the third computes 2, which is not below 2, and returns
            // false without moving. An empty list returns false on the first call.
            uint next = _started ? _current_index + 1 : 0;
            if (next < size)
            {
                _current_index = next;
                _started = true;
                return true;
            }
            return false;
        }

        public void Reset()
        {
            // Only the managed index is rewound; the same native list is reused.
            _current_index = 0;
            _started = false;
        }

        public DeviceInfoWrapper Current
        {
            get
            {
                var handle = new HandleRef(this, _device_info_list);
                var error = IntPtr.Zero;
                // Uses _current_index as it stands, which is 0 before the first MoveNext.
                var rawDeviceInfo = CoreExternals.tobii_sdk_device_info_list_get_at_index(handle, _current_index, ref error);
                EyeTrackerException.ThrowOnError(error);

                if (rawDeviceInfo == IntPtr.Zero)
                {
                    return null;
                }

                // Each read builds a new wrapper that clones the native entry, so every returned
                // object owns its own copy.
                return new DeviceInfoWrapper(rawDeviceInfo);
            }
        }

        object IEnumerator.Current
        {
            get { return Current; }
        }

        private IntPtr _device_info_list;
        private uint _current_index;
        private bool _started;
    }

    public class DeviceInfoWrapper : IEnumerable<KeyValuePair<string, string>>, IDisposable
    {
        /// <summary>
        /// Cloning means the wrapper never depends on the lifetime of the pointer it was given,
        /// such as one passed into a browser callback.
        /// </summary>
        public DeviceInfoWrapper(IntPtr deviceInfo)
        {
            if (deviceInfo == IntPtr.Zero)
            {
                throw new ArgumentNullException("deviceInfo");
            }
            var error = IntPtr.Zero;
            _device_info = CoreExternals.tobii_sdk_device_info_clone(deviceInfo, ref error);
            EyeTrackerException.ThrowOnError(error);
        }
        ~DeviceInfoWrapper()
        {
            Dispose(false);
        }

        public HandleRef RawDeviceInfo
        {
            get { return new HandleRef(this, _device_info); }
        }

        public string this[string key]
        {
            get
            {
                ThrowIfDisposed();

                var error = IntPtr.Zero;
                // A zero result means the key is absent and raises KeyNotFoundException; otherwise
                // the native string is copied and then freed.
                var rawKey = CoreExternals.tobii_sdk_device_info_get(_device_info, key, ref error);
                EyeTrackerException.ThrowOnError(error);

                if (rawKey == IntPtr.Zero)
                {
                    throw new KeyNotFoundException("Key '" + key + "' not found in DeviceInfo");
                }

                string retVal = Marshal.PtrToStringAnsi(rawKey);
                CoreExternals.tobii_sdk_free_string(rawKey);
                return retVal;
            }
        }

        public string ProductId
        {
            get
            {
                ThrowIfDisposed();

                var error = IntPtr.Zero;

                var rawKey = CoreExternals.tobii_sdk_device_info_get_product_id(_device_info, ref error);
                EyeTrackerException.ThrowOnError(error);

                // Unlike the indexer, a missing product id yields an empty string rather than an
                // exception.
                if (rawKey == IntPtr.Zero)
                {
                    return "";
                }

                string retVal = Marshal.PtrToStringAnsi(rawKey);
                CoreExternals.tobii_sdk_free_string(rawKey);
                return retVal;
            }
        }

        public FactoryInfoWrapper FactoryInfo
        {
            get
            {
                ThrowIfDisposed();

                var error = IntPtr.Zero;
                // The new FactoryInfoWrapper takes ownership of the native factory info pointer
                // and destroys it when disposed.
                var retVal = new FactoryInfoWrapper(CoreExternals.tobii_sdk_device_info_get_factory_info(_device_info, ref error));
                EyeTrackerException.ThrowOnError(error);

                return retVal;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            ThrowIfDisposed();

            var error = IntPtr.Zero;

            var iterator = CoreExternals.tobii_sdk_device_info_get_iterator(_device_info, ref error);
            EyeTrackerException.ThrowOnError(error);

            // When native returns no iterator, null is returned rather than an empty enumerator.
            if (iterator == IntPtr.Zero)
            {
                return null;
            }

            return new DeviceInfoIteratorWrapper(this, iterator);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (_device_info != IntPtr.Zero)
            {
                CoreExternals.tobii_sdk_device_info_destroy(_device_info);
                _device_info = IntPtr.Zero;
            }
        }

        private void ThrowIfDisposed()
        {
            if (_device_info == IntPtr.Zero)
            {
                throw new ObjectDisposedException("The native device info pointer has been released");
            }
        }

        /// <summary>
        /// Owned clone of the native device info; zero after Dispose.
        /// </summary>
        private IntPtr _device_info;
    }
}
