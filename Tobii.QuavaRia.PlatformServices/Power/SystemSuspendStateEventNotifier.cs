using System;
using System.Collections.Generic;
using Tobii.QuavaRia.PlatformServices.Win32;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.QuavaRia.PlatformServices.Power
{
    /// <summary>
    /// Tells its clients when the system suspends and resumes, from the WM_POWERBROADCAST messages
    /// of a message window.
    /// </summary>
    public sealed class SystemSuspendStateEventNotifier : IDisposable
    {
        private const int PBT_APMSUSPEND = 0x0004;
        private const int PBT_APMRESUMESUSPEND = 0x0007;
        private const int PBT_APMRESUMEAUTOMATIC = 0x0012;

        private readonly INativeMessageProvider _messageProvider;
        private readonly List<ISystemSuspendStateAware> _clients = new List<ISystemSuspendStateAware>();
        private bool _suspended;

        public SystemSuspendStateEventNotifier(INativeMessageProvider messageProvider)
        {
            if (messageProvider == null)
            {
                throw new ArgumentNullException("messageProvider");
            }

            _messageProvider = messageProvider;
            _messageProvider.MessageReceived += OnMessageReceived;
        }

        public void AddClient(ISystemSuspendStateAware client)
        {
            lock (_clients)
            {
                if (!_clients.Contains(client))
                {
                    _clients.Add(client);
                }
            }
        }

        public void Dispose()
        {
            _messageProvider.MessageReceived -= OnMessageReceived;
            lock (_clients)
            {
                _clients.Clear();
            }
        }

        private void OnMessageReceived(object sender, NativeMessageEventArgs e)
        {
            if (e.Message.Msg != (int)WindowsMessage.WM_POWERBROADCAST)
            {
                return;
            }

            switch (e.Message.WParam.ToInt32())
            {
                case PBT_APMSUSPEND:
                    _suspended = true;
                    foreach (var client in Clients())
                    {
                        client.SystemSuspend();
                    }

                    break;

                // Windows sends PBT_APMRESUMEAUTOMATIC on every resume, and PBT_APMRESUMESUSPEND
                // after it when the user resumed: clients are told once.
                case PBT_APMRESUMEAUTOMATIC:
                case PBT_APMRESUMESUSPEND:
                    if (_suspended)
                    {
                        _suspended = false;
                        var info = new ResumeInfo(e.Message.WParam.ToInt32() == PBT_APMRESUMESUSPEND);
                        foreach (var client in Clients())
                        {
                            client.SystemResume(info);
                        }
                    }

                    break;
            }
        }

        private ISystemSuspendStateAware[] Clients()
        {
            lock (_clients)
            {
                return _clients.ToArray();
            }
        }
    }
}
