/*
 * Reports whether the app switcher setting is on by reading the BackstackEnabled value under the
 * current user's ImmersiveShell\Switcher registry key. On Windows 8.1 a RegistryListenerHelper
 * watches that key, and each change is forwarded as SwitcherSettingsChanged, raised through the
 * dispatcher given to the constructor. On other versions no listening is started, and the setting
 * always reads as enabled.
 */
using System;
using System.Windows.Threading;
using Microsoft.Win32;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.Models
{
    public class WindowsSwitcherModel : DisposableBase
    {
        private const string SwitcherEnabledRegistryValueName = "BackstackEnabled";
        private const string SwitcherRegistryKeyPath = @"Software\Microsoft\Windows\CurrentVersion\ImmersiveShell\Switcher";
        private const RegistryHive Hive = RegistryHive.CurrentUser;

        private readonly Dispatcher _dispatcher;
        private readonly RegistryListenerHelper _registryListenerHelper;

        public WindowsSwitcherModel(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _registryListenerHelper = new RegistryListenerHelper(RegistryHive.CurrentUser, SwitcherRegistryKeyPath);
            _registryListenerHelper.ValueChanged += _registryListenerHelper_ValueChanged;

            // Listening starts only on Windows 8.1; on other versions StartListening is never
            // called.
            if (IsWindows81)
                _registryListenerHelper.StartListening();
        }

        public event EventHandler<EventArgs> SwitcherSettingsChanged;

        public bool IsSwitcherEnabled
        {
            get
            {
                // Outside Windows 8.1 the registry is not read, and the switcher counts as
                // enabled.
                if (!IsWindows81)
                    return true;

                var keyValue = _registryListenerHelper.ReadKey(SwitcherEnabledRegistryValueName);
                // Only an int value equal to 1 means enabled; a null result, another number or a
                // non-int type such as a string gives false.
                return keyValue is int && (int)keyValue == 1;
            }
        }

        private static bool IsWindows81
        {
            get { return Environment.OSVersion.IsWindows81(); }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                // Unsubscribe before disposing the helper, so that no further ValueChanged reaches
                // this model.
                if (_registryListenerHelper != null)
                {
                    _registryListenerHelper.ValueChanged -= _registryListenerHelper_ValueChanged;
                    _registryListenerHelper.Dispose();
                }
            }

            base.Dispose(disposeManaged);
        }

        private void _registryListenerHelper_ValueChanged(object sender, EventArgs e)
        {
            OnSwitcherSettingsChanged();
        }

        private void OnSwitcherSettingsChanged()
        {
            // BeginInvoke queues the raise onto the dispatcher thread without blocking the caller.
            // The handler is read inside the queued action, so subscribers added or removed in the
            // meantime are honoured.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                var handler = SwitcherSettingsChanged;

                if (handler != null)
                    handler(this, EventArgs.Empty);
            }));
        }
    }
}
