namespace Tobii.GazeSelection.Tasks.Tests
{
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.Tasks.OverlayTasks;
    using ZalreRia.SharedComponents.DisplayAreaHandling;
    using Xunit;

    public class OverlayGeometryTests
    {
        [Fact]
        public void OverlayMapsEachScreenEdgeToItsTaskAndTheTaskbarStripToNone()
        {
            var area = new DisplayAreaProvider(Dispatcher.CurrentDispatcher, new PrimaryScreenProvider());
            var mapping = new BasicWindowsGeometryMapping(area, SettingsStore.Instance);
            double width = area.DiuWidth, height = area.DiuHeight;

            Assert.IsType<ShowOpenApplicationsTask>(mapping.GetMappedTask(new DiuPoint(width / 2, 15)));
            Assert.IsType<GotoLauncherTask>(mapping.GetMappedTask(new DiuPoint(15, height / 2)));
            Assert.IsType<HideTaskbarTask>(mapping.GetMappedTask(new DiuPoint(width / 2, height - 15)));
            Assert.IsType<MoveBarTask>(mapping.GetMappedTask(new DiuPoint(width - 150, height / 2)));
            // The top area reaches down through the centre.
            Assert.IsType<ShowOpenApplicationsTask>(mapping.GetMappedTask(new DiuPoint(width / 2, height / 2)));
            // The taskbar is docked right by default: its strip and margin belong to no area.
            Assert.Null(mapping.GetMappedTask(new DiuPoint(width - 15, height / 2)));
        }
    }
}
