namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
    using Tobii.GazeSelection.Common.LowLevelHooks;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.InputMethods.EyeTracking;
    using Tobii.GazeSelection.InputMethods.Triggers;
    using Xunit;
    using ZalreRia.SharedComponents.DisplayAreaHandling;

    public class DesktopAndMouseTriggerTests
    {
        private readonly DisplayAreaProvider _area = new DisplayAreaProvider(Dispatcher.CurrentDispatcher, new PrimaryScreenProvider());

        public DesktopAndMouseTriggerTests()
        {
            SettingsStore.Instance.StoreValue(GazeSelectionSettings.TaskbarDockSide, TaskbarDockSide.Right);
        }

        [Fact]
        public void DesktopGazeAreaFiresWhenTheGazeComesFromTheTaskbarAndItsBufferOntoTheDesktop()
        {
            var gaze = new GazeSequence();
            var trigger = new DesktopGazeAreaTrigger(SettingsStore.Instance, _area, new GazeCoordinateProvider(gaze, _area), 100);
            var count = 0;
            trigger.Triggered += (sender, e) => count++;
            var taskbarWidth = SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth);
            var inBuffer = 1 - (taskbarWidth + 50) / _area.DiuWidth;

            gaze.Look(0.99, 0.5, 60);
            gaze.Look(inBuffer, 0.5, 60);
            Assert.Equal(0, count);

            gaze.Look(0.5, 0.5, 60);
            gaze.Look(0.3, 0.5, 60);
            Assert.Equal(1, count);

            gaze.Look(inBuffer, 0.5, 60);
            gaze.Look(0.5, 0.5, 60);
            Assert.Equal(2, count);
        }

        [Fact]
        public void PhysicalMouseClickFiresAtTheClickAndIsSwallowedExceptOverTheTaskbar()
        {
            var mouse = new MouseHookDouble();
            var trigger = new PhysicalMouseClickTrigger(new TecSuiteHooksWrapper(mouse, null, null, null), SettingsStore.Instance, _area);
            var clicks = new List<DiuPoint>();
            trigger.Triggered += (sender, e) => clicks.Add((DiuPoint)e.Data);

            Assert.True(mouse.Click(new Point(_area.PixelLeft + 10, _area.PixelTop + 20)));
            Assert.False(mouse.Click(new Point(_area.PixelLeft + _area.PixelWidth - 1, _area.PixelTop + 20)));

            Assert.Equal(2, clicks.Count);
            Assert.Equal(new PixelPoint(_area.PixelLeft + 10, _area.PixelTop + 20).ToDiuPoint().X, clicks[0].X);

            trigger.Dispose();
            mouse.Click(new Point(_area.PixelLeft + 10, _area.PixelTop + 20));
            Assert.Equal(2, clicks.Count);
        }
    }
}
