using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using ZalreRia.SharedComponents.Extensions;

namespace ZalreRia.SharedComponents.Utilities
{
    /// <summary>
    /// Reads and writes the values of one registry key and, once StartListening is called, tells
    /// when any value of it changes (RegNotifyChangeKeyValue on a background thread).
    /// </summary>
    public class RegistryListenerHelper : DisposableBase
    {
        private const int REG_NOTIFY_CHANGE_LAST_SET = 0x00000004;

        private readonly RegistryHive _hive;
        private readonly string _keyPath;
        private readonly ManualResetEvent _stopSignal = new ManualResetEvent(false);
        private Thread _listeningThread;

        public RegistryListenerHelper(RegistryHive hive, string keyPath)
        {
            _hive = hive;
            _keyPath = keyPath;
        }

        public event EventHandler ValueChanged;

        /// <summary>
        /// The value, or null when it or the key does not exist.
        /// </summary>
        public object ReadKey(string valueName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            using (var key = baseKey.OpenSubKey(_keyPath))
            {
                return key == null ? null : key.GetValue(valueName);
            }
        }

        /// <summary>
        /// Writes the value, creating the key if needed.
        /// </summary>
        public void WriteKey(string valueName, object value)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            using (var key = baseKey.CreateSubKey(_keyPath))
            {
                key.SetValue(valueName, value);
            }
        }

        public void DeleteKey(string valueName)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
            using (var key = baseKey.OpenSubKey(_keyPath, true))
            {
                if (key != null)
                {
                    key.DeleteValue(valueName, false);
                }
            }
        }

        public void StartListening()
        {
            if (_listeningThread != null)
            {
                return;
            }

            _listeningThread = new Thread(Listen) { IsBackground = true, Name = "Registry listener " + _keyPath };
            _listeningThread.Start();
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _stopSignal.Set();
                if (_listeningThread != null)
                {
                    _listeningThread.Join(1000);
                }

                _stopSignal.Dispose();
            }
        }

        private void Listen()
        {
            try
            {
                using (var baseKey = RegistryKey.OpenBaseKey(_hive, RegistryView.Default))
                using (var key = baseKey.CreateSubKey(_keyPath))
                using (var changed = new AutoResetEvent(false))
                {
                    var waitHandles = new WaitHandle[] { changed, _stopSignal };
                    while (true)
                    {
                        if (RegNotifyChangeKeyValue(key.Handle.DangerousGetHandle(), false, REG_NOTIFY_CHANGE_LAST_SET, changed.SafeWaitHandle.DangerousGetHandle(), true) != 0
                            || WaitHandle.WaitAny(waitHandles) != 0)
                        {
                            return;
                        }

                        ValueChanged.Raise(this);
                    }
                }
            }
            catch (DllNotFoundException)
            {
                // No change notification where the Windows registry API is missing.
            }
            catch (EntryPointNotFoundException)
            {
            }
        }

        [DllImport("advapi32.dll")]
        private static extern int RegNotifyChangeKeyValue(IntPtr key, bool watchSubtree, int notifyFilter, IntPtr eventHandle, bool asynchronous);
    }
}
