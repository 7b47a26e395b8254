/*
 * A single overlay task that sends one emulated keystroke chord through the injected keyboard
 * emulator and then reports completion immediately. On systems without Windows 8 capabilities, it
 * first runs a Windows 7 specific step.
 */
using System;
using System.Collections.Generic;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Tasks.PlatformServices;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class ShowOpenApplicationsTask : OverlayTaskBase
    {
        private readonly IKeyboardEmulator _keyboardEmulator;

        public ShowOpenApplicationsTask(IKeyboardEmulator keyboardEmulator)
        {
            this._keyboardEmulator = keyboardEmulator;
        }

        public override void PerformTask()
        {
            bool hasWindows8 = Environment.OSVersion.HasWindows8Capabilities();
            if (hasWindows8 == false)
            {
                // Runs only when HasWindows8Capabilities reports false, and always before the keys
                // are sent.
                Windows7AltTabInversionBugFix.PerformWindows7AltTabInversionBugFix();
            }

            // AltGraph and then Ctrl are held down around the Tab sequence and released in reverse
            // order, so no modifier stays pressed afterwards.
            var keyPressSequence = new List<KeyPress>
                {
                    ModifierKey.AltGraph.Press(),
                    ModifierKey.Ctrl.Press()
                };
            keyPressSequence.AddRange(KeyPressFactory.ToKeyPressSequence(NavigationKey.Tab));
            keyPressSequence.Add(ModifierKey.Ctrl.Release());
            keyPressSequence.Add(ModifierKey.AltGraph.Release());
            this._keyboardEmulator.Send(keyPressSequence);

            // Completion is raised synchronously, so a caller that subscribes only after
            // PerformTask returns would miss it.
            OnOverlayTaskCompleted();
        }
    }
}
