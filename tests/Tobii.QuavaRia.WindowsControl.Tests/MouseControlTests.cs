namespace Tobii.QuavaRia.WindowsControl.Tests
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Moq;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.Settings;
    using Tobii.QuavaRia.WindowsControl.Magnifier;
    using Xunit;

    /// <summary>
    /// Mouse control as WindowsControlServer builds it on the server's state: Windows Control on in
    /// mouse-control mode, with gaze driving interaction as the server sets it.
    /// </summary>
    public class MouseControlTests
    {
        [WpfFact]
        public void GazeMovesTheCursorAndACompletedFixationClicksThere()
        {
            var settings = new WindowsControlSettings();
            settings.MouseEmulationSettings.MagnifierEnabled = false;
            var server = new Mock<IServerFacade>();
            server.SetupGet(s => s.CurrentUserProfileName).Returns("user");
            server.Setup(s => s.GetUserWindowsControlSettings("user")).Returns(settings);
            server.SetupGet(s => s.IsWindowsControlEnabled).Returns(true);
            server.SetupGet(s => s.CurrentWindowsControlMode).Returns(WindowsControlMode.MouseControl);
            server.SetupGet(s => s.CurrentInteractionMode).Returns(InteractionMode.Gaze);
            server.SetupGet(s => s.CurrentInteractionMethod).Returns(InteractionMethod.Gaze);
            var cursor = new Mock<IMouseCursor>();

            var mouseControl = new MouseControl(new WindowsControlStateMachine(server.Object), Mock.Of<IFeedbackWindow>(),
                Dispatcher.CurrentDispatcher, Mock.Of<IErrorReportingService>(), cursor.Object, settings,
                InteractionSettings.Default, Mock.Of<IMagnifierModel>());

            mouseControl.OnCoordinateChanged(server.Object, new CoordinateEventArgs(new TimestampedPoint(400, 300, 0)));
            cursor.Verify(c => c.SetPosition(new Point(400, 300)));

            mouseControl.OnFixationEnded(server.Object, new FixationEndEventArgs(new TimestampedPoint(410, 305, 1000000)));
            cursor.Verify(c => c.SetPosition(new Point(410, 305)));
            cursor.Verify(c => c.Click(MouseButton.Left), Times.Once());
        }
    }
}
