/*
 * Keeps a registry of connected client applications, indexed both by process id and by callback
 * channel, with one ReaderWriterLockSlim guarding both dictionaries. AddClient and RemoveClient
 * change the two maps together under the write lock and clear the cached read-only views, which
 * ClientByPid and ClientByChannel rebuild on their next access. The lookup methods turn a window
 * handle or screen point into its owning process id through User32, then find the registered
 * client with that id. ClientApplicationEventArgs carries a single client application through an
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Tobii.QuavaRia.Common.ServiceContracts;
using Tobii.QuavaRia.PlatformServices.Win32;
using Tobii.QuavaRia.PlatformServices.Win32.Win32Types;
using Tobii.QuavaRia.Utilities;

namespace Tobii.QuavaRia.Server.Interaction
{
    internal class ClientApplicationCache
    {
        /// <summary>
        /// Keyed by ProcessId, so only one client per process can be registered; most queries go
        /// through this map.
        /// </summary>
        private readonly Dictionary<int, IClientApplication> _clientByPid = new Dictionary<int, IClientApplication>();
        /// <summary>
        /// Holds the same clients as the pid map, keyed by their callback channel; both maps are
        /// changed together under the write lock.
        /// </summary>
        private readonly Dictionary<IEyeControlServiceCallback, IClientApplication> _clientByChannel = new Dictionary<IEyeControlServiceCallback, IClientApplication>();
        /// <summary>
        /// Cached read-only views of the two maps; null means a change has happened since the last
        /// view, and the getters rebuild it lazily.
        /// </summary>
        private ReadOnlyDictionary<int, IClientApplication> _readOnlyClientByPid;
        private ReadOnlyDictionary<IEyeControlServiceCallback, IClientApplication> _readOnlyClientByChannel; 
        /// <summary>
        /// A ReaderWriterLockSlim created this way does not allow recursion, which is why
        /// RemoveClient releases a held read lock before taking the write lock.
        /// </summary>
        private readonly ReaderWriterLockSlim _clientCollectionLock = new ReaderWriterLockSlim();


        public bool HasRemoteClients
        {
            get
            {
                _clientCollectionLock.EnterReadLock();
                try
                {
                    // Yields false when no clients are registered.
                    return _clientByPid.Any(kvp => kvp.Value.IsRemote);
                }
                finally
                {
                    _clientCollectionLock.ExitReadLock();
                }
            }
        }

        public IClientApplication InprocClient
        {
            get
            {
                _clientCollectionLock.EnterReadLock();
                try
                {
                    // Enumerable.First throws InvalidOperationException when no client is
                    // registered or when every registered client is remote.
                    var kvp = _clientByChannel.First(k => !k.Value.IsRemote);
                    return kvp.Value;
                }
                finally
                {
                    _clientCollectionLock.ExitReadLock();
                }
            }
        }

        public void AddClient(IClientApplication app)
        {
            _clientCollectionLock.EnterWriteLock();
            try
            {
                // Dictionary.Add throws ArgumentException when the pid or the channel is already
                // present.
                _clientByPid.Add(app.ProcessId, app);
                _readOnlyClientByPid = null;
                _clientByChannel.Add(app.Channel, app);
                _readOnlyClientByChannel = null;
            }
            finally
            {
                _clientCollectionLock.ExitWriteLock();
            }
        }

        public void RemoveClient(IClientApplication app)
        {
            // Taking the write lock while holding the read lock would throw
            // LockRecursionException, so a caller's read lock is released first and re-entered in
            // the finally block. Other writers can run in that gap, so a caller that was reading
            // under the lock may find the maps changed after this returns.
            var inReadLock = _clientCollectionLock.IsReadLockHeld;
            if (inReadLock)
            {
                _clientCollectionLock.ExitReadLock();
            }
            _clientCollectionLock.EnterWriteLock();
            try
            {
                _clientByPid.Remove(app.ProcessId);
                _readOnlyClientByPid = null;
                _clientByChannel.Remove(app.Channel);
                _readOnlyClientByChannel = null;
            }
            finally
            {
                _clientCollectionLock.ExitWriteLock();
                if (inReadLock)
                {
                    _clientCollectionLock.EnterReadLock();
                }
            }
        }

        public ReadOnlyDictionary<IEyeControlServiceCallback, IClientApplication> ClientByChannel
        {
            get
            {
                // The field is read once into a local; a concurrent add or remove may clear the
                // field, which only makes the next read build a fresh view.
                var view = _readOnlyClientByChannel;
                if (view == null)
                {
                    _clientCollectionLock.EnterReadLock();
                    try
                    {
                        view = new ReadOnlyDictionary<IEyeControlServiceCallback, IClientApplication>(_clientByChannel);
                        _readOnlyClientByChannel = view;
                    }
                    finally
                    {
                        _clientCollectionLock.ExitReadLock();
                    }
                }
                return view;
            }    
        }

        public ReadOnlyDictionary<int, IClientApplication> ClientByPid
        {
            get
            {
                // Same pattern as ClientByChannel: read the field once, and rebuild and store the
                // view only when it is null.
                var view = _readOnlyClientByPid;
                if (view == null)
                {
                    _clientCollectionLock.EnterReadLock();
                    try
                    {
                        view = new ReadOnlyDictionary<int, IClientApplication>(_clientByPid);
                        _readOnlyClientByPid = view;
                    }
                    finally
                    {
                        _clientCollectionLock.ExitReadLock();
                    }
                }
                return view;
            }
        }

        public IClientApplication ClientApplicationFromWindow(IntPtr windowHandle)
        {
            uint windowPid;
            // The Win32 call writes the owning process id to the out parameter; its thread id
            // return value is ignored.
            User32.GetWindowThreadProcessId(windowHandle, out windowPid);
            _clientCollectionLock.EnterReadLock();
            try
            {
                IClientApplication clientApplication;
                // The unsigned pid is cast to int to match the map's keys; a window owned by an
                // unregistered process yields null.
                return _clientByPid.TryGetValue((int) windowPid, out clientApplication) ? clientApplication : null;
            }
            finally
            {
                _clientCollectionLock.ExitReadLock();
            }
        }

        public IClientApplication ClientApplicationFromPoint(System.Windows.Point point)
        {
            // The double coordinates are truncated toward zero, e.g. (10.7, 20.2) becomes (10,
            // 20), before the topmost window at that point is found.
            IntPtr hWnd = User32.WindowFromPoint(new POINT((int)point.X, (int)point.Y));
            return ClientApplicationFromWindow(hWnd);
        }

        public bool IsClientRegistered(IClientApplication client)
        {
            _clientCollectionLock.EnterReadLock();
            try
            {
                // ContainsValue scans every entry, so the cost grows with the number of clients; a
                // client counts as registered only if it is in the pid map.
                return _clientByPid.ContainsValue(client);
            }
            finally
            {
                _clientCollectionLock.ExitReadLock();   
            }
        }
    }

    /// <summary>
    /// Event payload naming one client application; the property is set only by the constructor.
    /// </summary>
    public sealed class ClientApplicationEventArgs : EventArgs
    {
        public IClientApplication ClientApp { get; private set; }

        public ClientApplicationEventArgs(IClientApplication clientApp)
        {
            ClientApp = clientApp;
        }
    }
}
