namespace Tobii.QuavaRia.WindowsControl.Tests
{
    using System.Windows;
    using System.Windows.Controls;
    using Moq;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.Common.Settings;
    using Tobii.QuavaRia.WindowsControl.PresentationLogic;
    using Xunit;

    /// <summary>
    /// The off-screen menu's region lies past the screen edge the control bar is docked on, and is
    /// live only while mouse control is on.
    /// </summary>
    public class OffScreenMenuTests
    {
        [WpfFact]
        public void TheBarOnAScreenEdgeDocksTheMenuThereAndTheBarInTheMiddleUndocksIt()
        {
            var server = new Mock<IServerFacade>();
            server.SetupGet(s => s.CurrentUserProfileName).Returns("user");
            server.Setup(s => s.GetUserWindowsControlSettings("user")).Returns(new WindowsControlSettings());
            server.SetupGet(s => s.IsWindowsControlEnabled).Returns(true);
            server.SetupGet(s => s.CurrentWindowsControlMode).Returns(WindowsControlMode.MouseControl);
            var viewModel = new ControlbarViewModel(new WindowsControlStateMachine(server.Object), server.Object);

            viewModel.UpdateOffScreenRegion(new Rect(SystemParameters.PrimaryScreenWidth / 2, 0, 200, 60));
            Assert.Equal(Dock.Top, viewModel.DockSide);
            Assert.True(viewModel.IsOffScreenRegionEnabled);

            viewModel.UpdateOffScreenRegion(new Rect(SystemParameters.PrimaryScreenWidth / 2, SystemParameters.PrimaryScreenHeight / 2, 200, 60));
            Assert.Null(viewModel.DockSide);
            Assert.False(viewModel.IsOffScreenRegionEnabled);
        }
    }
}
