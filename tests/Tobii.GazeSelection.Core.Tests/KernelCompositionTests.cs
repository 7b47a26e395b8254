namespace Tobii.GazeSelection.Core.Tests
{
    using System;
    using System.IO;
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
    using Tobii.GazeSelection.Common.Feedback;
    using Tobii.GazeSelection.Common.InputArgument;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.InputMethods;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.Startup;
    using Tobii.GazeSelection.Startup.Model;
    using Tobii.GazeSelection.TecSuiteInteraction;
    using ZalreRia.SharedComponents.Localization;
    using ZalreRia.SharedComponents.Utilities.Mouse;
    using Xunit;

    public class KernelCompositionTests
    {
        // The program's parts hold WPF types, which MEF cannot scan where WPF is missing. The
        // kernel is built as App builds it, beside the program's App (the parts use the current
        // application), in the program's folder, where it composes the parts it finds; its
        // constructor preloads every workflow of its table.
        [WpfFact]
        public void TheKernelAsTheProgramComposesItPreloadsEveryWorkflowOfItsTable()
        {
            WpfFactAttribute.RunOnUserInterfaceThread(() =>
            {
                var workingFolder = Environment.CurrentDirectory;
                Environment.CurrentDirectory = Path.GetDirectoryName(typeof(Program).Assembly.Location);
                try
                {
                    new App();
                    var settings = SettingsStore.Instance;
                    var mouse = new MouseHookDouble();
                    var hooks = new TecSuiteHooksWrapper(mouse, new KeyboardHookDouble(), new MouseMovementController(mouse, TimeSpan.FromSeconds(1)), null);
                    var tec = new TecSuiteClient(hooks);
                    using (var kernel = new Kernel(Dispatcher.CurrentDispatcher, new InputArgumentsReader("KernelCompositionTests"), new LocalizedResourceManager(),
                        settings, new GazeSequence(), new InputMethodFactory(settings), new DisplayPlaneProvider(470, 300), hooks,
                        new PrimaryScreenProvider(), new EmptyActivationFeedbackProvider(), tec, new HostDouble(), new TaskbarVisibilityMonitor(), tec))
                    {
                        Assert.True(kernel.TrySetWorkflow(WorkflowNameDefinitions.StickyDragDropWorkflowName));
                    }
                }
                finally
                {
                    Environment.CurrentDirectory = workingFolder;
                }
            });
        }
    }
}
