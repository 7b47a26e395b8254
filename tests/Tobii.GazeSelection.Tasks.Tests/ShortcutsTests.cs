namespace Tobii.GazeSelection.Tasks.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Tobii.GazeSelection.Core;
    using Tobii.GazeSelection.StateMachine;
    using Tobii.GazeSelection.Tasks.Shortcuts.ViewModel;
    using ZalreRia.SharedComponents.IO.Keyboard;
    using ZalreRia.SharedComponents.Shortcuts;
    using ZalreRia.SharedComponents.Shortcuts.Executers.Predefined;
    using ZalreRia.SharedComponents.Shortcuts.Initializer;
    using ZalreRia.SharedComponents.Shortcuts.Initializer.Layouts;
    using ZalreRia.SharedComponents.Shortcuts.Predefined;
    using Xunit;

    public class ShortcutsTests
    {
        [Fact]
        public void ThePanelListsTheLayoutsShortcutsAndRunningOneClosesItAndPressesItsKeys()
        {
            var kernel = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>()).Kernel;
            var keyboard = new RecordingKeyboard();
            var shortcuts = new ShortcutsInteractionManager(new PredefinedShortcutExecuter(keyboard));
            var layout = new Windows10Layout(new Dictionary<IPredefinedAction, string> { { PredefinedAction.Copy, "Copy" } });
            layout.StaticShortcutsLayout = new List<PredefinedShortcut> { new PredefinedShortcut(PredefinedAction.Cancel, "Cancel", true, true, false) };
            new ShortcutsInitializer(shortcuts.ShortcutsProviderService).Initialize(layout);
            var panel = new ShortcutsViewModel(shortcuts, kernel.LowLevelHooksWrapper, kernel.DisplayAreaProvider, kernel.LocalizedResources);
            var closed = 0;
            panel.Close += (sender, e) => closed++;

            var copy = (PredefinedShortcut)panel.Shortcuts.First();
            Assert.Equal("Copy", copy.Title);
            Assert.Equal(new[] { PredefinedAction.Cancel }, panel.StaticShortcuts.Cast<PredefinedShortcut>().Select(s => s.Action));

            panel.ExecuteShortcut(copy);
            panel.ExecuteShortcut(panel.StaticShortcuts.Single());

            Assert.Equal(2, closed);
            Assert.Equal(new[] { "LeftCtrl+C" }, keyboard.Presses);
        }

        private class RecordingKeyboard : IKeyboard
        {
            public List<string> Presses { get; } = new List<string>();

            public void PressCombination(params Key[] keys)
            {
                Presses.Add(string.Join("+", keys));
            }
        }
    }
}
