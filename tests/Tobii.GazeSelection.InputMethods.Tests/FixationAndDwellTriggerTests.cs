namespace Tobii.GazeSelection.InputMethods.Tests
{
    using System.Collections.Generic;
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.InputMethods.Triggers;
    using Xunit;
    using ZalreRia.SharedComponents.DisplayAreaHandling;

    public class FixationAndDwellTriggerTests
    {
        private readonly GazeSequence _gaze = new GazeSequence();
        private readonly DisplayAreaProvider _area = new DisplayAreaProvider(Dispatcher.CurrentDispatcher, new PrimaryScreenProvider());
        private readonly DisplayPlaneProvider _plane = new DisplayPlaneProvider(470, 300);

        [WpfFact]
        public void FixationFiresOnceAtTheFixatedPointAndDwellOnlyAfterTheLongerDwellTime()
        {
            var fixation = new FixationTrigger(SettingsStore.Instance, _gaze, _plane, _area);
            var dwell = new DwellTrigger(SettingsStore.Instance, _gaze, _plane, _area);
            var fixations = new List<DiuPoint>();
            var dwells = new List<DiuPoint>();
            fixation.Triggered += (sender, e) => fixations.Add((DiuPoint)e.Data);
            dwell.Triggered += (sender, e) => dwells.Add((DiuPoint)e.Data);

            _gaze.Look(0.25, 0.5, 400);
            Assert.Single(fixations);
            Assert.Empty(dwells);
            Assert.Equal(_area.DiuLeft + 0.25 * _area.DiuWidth, fixations[0].X, 0);
            Assert.Equal(_area.DiuTop + 0.5 * _area.DiuHeight, fixations[0].Y, 0);

            _gaze.Look(0.25, 0.5, 400);
            Assert.Single(fixations);
            Assert.Single(dwells);
        }

        [WpfFact]
        public void ScatteredGazeIsNoFixationAndLeavingRearmsTheTrigger()
        {
            var fixation = new FixationTrigger(SettingsStore.Instance, _gaze, _plane, _area);
            var count = 0;
            fixation.Triggered += (sender, e) => count++;

            _gaze.Look(0.5, 0.5, 600, jitter: 0.4);
            Assert.Equal(0, count);

            _gaze.Look(0.2, 0.2, 400);
            _gaze.Look(0.8, 0.8, 400);
            Assert.Equal(2, count);
        }

        [WpfFact]
        public void GazeIsOnlyTakenWhileSomeoneListens()
        {
            var fixation = new FixationTrigger(SettingsStore.Instance, _gaze, _plane, _area);
            var count = 0;
            System.EventHandler<Tobii.GazeSelection.StateMachine.TriggeredEventArgs> handler = (sender, e) => count++;
            fixation.Triggered += handler;
            fixation.Triggered -= handler;

            _gaze.Look(0.5, 0.5, 400);

            Assert.Equal(0, count);
        }
    }
}
