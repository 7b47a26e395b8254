/*
 * Runs predefined shortcut actions, handling several gaze-selection actions itself and passing the
 * rest to the base PredefinedShortcutExecuter built with the injected keyboard. Execute tests the
 * action against each special case in turn: hiding the taskbar window, switching or forcing the
 * taskbar dock side after a delay, launching an application or a process, ignoring Cancel, and
 * moving the keyboard to the top and starting typing after a successful Cortana action. It returns
 * true unless a caught exception occurs or the base executer reports failure.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using ZalreRia.EyeAssist.Client.Applet;
using ZalreRia.SharedComponents.IO.Keyboard;
using ZalreRia.SharedComponents.Shortcuts.Executers.Predefined;
using ZalreRia.SharedComponents.Shortcuts.Predefined;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard;
using Tobii.GazeSelection.Tasks.PlatformServices;

namespace Tobii.GazeSelection.Tasks.Shortcuts.Model
{
    public class PredefinedGazeSelectionShortcutExecuter : PredefinedShortcutExecuter
    {
        /// <summary>
        /// Delay before the dock-side changes, used by both the SwitchSide and Charms branches.
        /// </summary>
        private const int SwitchSideDelayInMs = 1000;
        private readonly ISettingsStore _settingsStore;
        private readonly IGazeType _gazeType;
        
        internal PredefinedGazeSelectionShortcutExecuter(IKeyboard keyboard, ISettingsStore settingsStore, IGazeType gazeType) : base(keyboard)
        {
            _settingsStore = settingsStore;
            _gazeType = gazeType;
        }

        /// <summary>
        /// Only Win32Exception, ObjectDisposedException and FileNotFoundException become a false
        /// result; any other exception propagates. Work scheduled with Task.Delay runs after this
        /// method returns, so it lies outside the try and does not affect the returned value.
        /// </summary>
        public override bool Execute(IPredefinedAction action)
        {
            var executed = true;

            try
            {
                if (action.Equals(GazeSelectionPredefinedAction.HideTaskbar))
                {
                    var windowHandle = WindowExtensions.GetWindowHandle("TaskbarWindow");

                    // The message is sent only when GetWindowHandle found a window; otherwise the
                    // action still reports true.
                    if (windowHandle != IntPtr.Zero)
                    {
                        NativeMethods.SendMessage(windowHandle, 32769, IntPtr.Zero, IntPtr.Zero);
                    }
                }
                else if (action.Equals(GazeSelectionPredefinedAction.SwitchSide))
                {
                    //we need to wait for a possible transparent overlay on the untractor button to disappear
                    Task.Delay(SwitchSideDelayInMs).ContinueWith(
                        t => System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Toggles the stored dock side: Left becomes Right, and any other
                            // value becomes Left; this runs on the application dispatcher after
                            // the delay.
                            SettingsStore.Instance.StoreValue(GazeSelectionSettings.TaskbarDockSide, SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide) == TaskbarDockSide.Left ? TaskbarDockSide.Right : TaskbarDockSide.Left);
                        }));
                }
                else if (action.Equals(PredefinedAction.Charms)) 
                {
                    // When docked left, the side is forced to Right and the base action runs only
                    // after the delay, so executed stays true whatever base.Execute later returns;
                    // otherwise the base action runs at once and its result is returned.
                    if (SettingsStore.Instance.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide) == TaskbarDockSide.Left)
                    {
                        //we need to wait for a possible transparent overlay on the untractor button to disappear
                        Task.Delay(SwitchSideDelayInMs).ContinueWith(t =>
                        {
                            // This store runs on the delay's continuation, not through the
                            // dispatcher as in the SwitchSide branch.
                            SettingsStore.Instance.StoreValue(GazeSelectionSettings.TaskbarDockSide, TaskbarDockSide.Right); base.Execute(action);
                        });
                    }
                    else
                    {
                        executed = base.Execute(action);
                    }
                }
                else if (action.Equals(GazeSelectionPredefinedAction.LaunchVirtualRemote))
                {
                    // A null argument is passed and Launch(true) is called; no result from the
                    // launch is checked.
                    var definition = new VirtualRemoteApplication(null);
                    definition.Launch(true);
                }
                else if (action.Equals(GazeSelectionPredefinedAction.LaunchTrackStatus)) 
                {
                    // If starting the process throws one of the exception types caught below, the
                    // result is false.
                    System.Diagnostics.Process.Start("transparent.cur");
                }
                else if (!action.Equals(PredefinedAction.Cancel))
                {
                    // Reaching here means the action is not Cancel; Cancel skips this block, does
                    // nothing and returns true.
                    if (action.Equals(PredefinedAction.Cortana))
                    {
                        executed = base.Execute(action);

                        // Keyboard dock side and typing change only after the base executer
                        // reports success, and this branch uses the injected settings store,
                        // unlike the taskbar branches.
                        if (executed)
                        {
                            _settingsStore.StoreValue(GazeSelectionSettings.KeyboardDockside, KeyboardDockSide.Top);
                            _gazeType.StartTyping(false);
                        }
                    }
                    else
                    {
                        executed = base.Execute(action);
                    }
                }
            }
            catch(Win32Exception)
            {
                executed = false;
            }
            catch (ObjectDisposedException)
            {
                executed = false;
            }
            catch (System.IO.FileNotFoundException)
            {
                executed = false;
            }

            return executed;
        }
    }
}
