namespace Tobii.QuavaRia.WindowsControl.Tests
{
    using System;
    using Moq;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.Settings;
    using Xunit;

    /// <summary>
    /// Windows Control's state follows the server's mode and method, and ends an operation when
    /// mouse control stops or steering leaves the eye tracker.
    /// </summary>
    public class StateMachineTests
    {
        private readonly Mock<IServerFacade> _server = new Mock<IServerFacade>();

        public StateMachineTests()
        {
            _server.SetupGet(s => s.CurrentUserProfileName).Returns("user");
            _server.Setup(s => s.GetUserWindowsControlSettings("user")).Returns(new WindowsControlSettings());
            _server.SetupProperty(s => s.IsWindowsControlEnabled, false);
            _server.SetupProperty(s => s.CurrentWindowsControlMode, WindowsControlMode.MouseEmulation);
            _server.SetupProperty(s => s.CurrentInteractionMethod, InteractionMethod.Dwell);
            _server.SetupProperty(s => s.IsRegionSelectionBlocked, false);
        }

        [WpfFact]
        public void MouseControlRunsWhileEnabledAndItsOperationEndsWithSteeringOrControl()
        {
            var stateMachine = new WindowsControlStateMachine(_server.Object);
            Assert.False(stateMachine.IsMouseControlEnabled);

            Raise(s => s.IsWindowsControlEnabled = true, s => s.IsWindowsControlEnabledChanged += null);
            Assert.True(stateMachine.IsMouseControlEnabled);

            stateMachine.OngoingOperation = WindowsControlOperations.Dragging;
            Assert.True(_server.Object.IsRegionSelectionBlocked);

            Raise(s => s.CurrentInteractionMethod = InteractionMethod.Mouse, s => s.CurrentInteractionMethodChanged += null);
            Assert.Equal(WindowsControlOperations.None, stateMachine.OngoingOperation);
            Assert.False(_server.Object.IsRegionSelectionBlocked);

            stateMachine.OngoingOperation = WindowsControlOperations.Magnifying;
            Raise(s => s.IsWindowsControlEnabled = false, s => s.IsWindowsControlEnabledChanged += null);
            Assert.False(stateMachine.IsMouseControlEnabled);
            Assert.Equal(WindowsControlOperations.None, stateMachine.OngoingOperation);
        }

        [WpfFact]
        public void GazeSelectionModeKeepsMouseControlOff()
        {
            var stateMachine = new WindowsControlStateMachine(_server.Object);

            Raise(s => s.CurrentWindowsControlMode = WindowsControlMode.GazeSelection, s => s.CurrentWindowsControlModeChanged += null);
            Raise(s => s.IsWindowsControlEnabled = true, s => s.IsWindowsControlEnabledChanged += null);

            Assert.False(stateMachine.IsMouseControlEnabled);
        }

        private void Raise(Action<IServerFacade> change, Action<IServerFacade> changedEvent)
        {
            change(_server.Object);
            _server.Raise(changedEvent, EventArgs.Empty);
        }
    }
}
