using System;
using System.Windows.Threading;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.DisplayAreaHandling.EyeTrackedScreen;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.StateMachine;
using Xunit;

namespace Tobii.GazeSelection.Common.Tests
{
    public class TriggerTests
    {
        private readonly FakeCoordinateProvider _coordinates = new FakeCoordinateProvider();
        private readonly FakeMouseHook _mouse = new FakeMouseHook();
        private readonly FakeClock _clock = new FakeClock();
        private readonly FakeRefreshPump _pump = new FakeRefreshPump();
        private int _triggered;

        private CoordinateStarvationTrigger CreateStarvationTrigger()
        {
            var trigger = new CoordinateStarvationTrigger(_coordinates, new TecSuiteHooksWrapper(_mouse, null, null, null), 1000, _clock, _pump);
            trigger.Triggered += (sender, e) => _triggered++;
            return trigger;
        }

        private void Wait(int milliseconds)
        {
            _clock.CurrentTime = _clock.CurrentTime.AddMilliseconds(milliseconds);
            _pump.Tick();
        }

        [Fact]
        public void StarvationTriggersWhenCoordinatesStopForTheTimeout()
        {
            CreateStarvationTrigger();
            Assert.True(_pump.IsPumping);

            Wait(5000);
            Assert.Equal(0, _triggered);

            _coordinates.Send(1, 1, _clock.CurrentTime);
            Wait(999);
            Assert.Equal(0, _triggered);
            Wait(1);
            Assert.Equal(1, _triggered);
        }

        [Fact]
        public void PhysicalMouseUsePostponesStarvationButInjectedMovesDoNot()
        {
            CreateStarvationTrigger();
            _coordinates.Send(1, 1, _clock.CurrentTime);

            _mouse.Move(injected: false);
            Wait(5999);
            Assert.Equal(0, _triggered);
            Wait(1);
            Assert.Equal(1, _triggered);

            _coordinates.Send(1, 1, _clock.CurrentTime);
            _mouse.Move(injected: true);
            Wait(1000);
            Assert.Equal(2, _triggered);
        }

        [Fact]
        public void StarvationListensOnlyWhileSubscribedAndRefusesBadArguments()
        {
            var trigger = new CoordinateStarvationTrigger(_coordinates, new TecSuiteHooksWrapper(_mouse, null, null, null), 1000, _clock, _pump);
            EventHandler<TriggeredEventArgs> handler = (sender, e) => _triggered++;
            trigger.Triggered += handler;
            Assert.True(_coordinates.HasSubscribers);
            trigger.Triggered -= handler;
            Assert.False(_coordinates.HasSubscribers);

            Assert.Throws<ArgumentException>(() => new CoordinateStarvationTrigger(_coordinates, new TecSuiteHooksWrapper(_mouse, null, null, null), 0, _clock, _pump));
            Assert.Throws<ArgumentNullException>(() => new CoordinateStarvationTrigger(null, new TecSuiteHooksWrapper(_mouse, null, null, null), 1000, _clock, _pump));
        }

        [Fact]
        public void CompositeTriggerPassesOnEachChildsTrigger()
        {
            var first = new ManualTrigger();
            var second = new ManualTrigger();
            var composite = new CompositeTrigger(first, second);
            object received = null;
            composite.Triggered += (sender, e) => received = e.Data;

            second.Trigger("switch two");

            Assert.Equal("switch two", received);
        }

        [Fact]
        public void AreaTriggerFiresOnlyWhenTheGazeStaysOutsideTheScreenForTheTimeout()
        {
            var area = new DisplayAreaProvider(Dispatcher.CurrentDispatcher, new PrimaryScreenProvider());
            new AreaCoordinateTrigger(_coordinates, area).Triggered += (sender, e) => _triggered++;
            double outsideX = area.DiuLeft + area.DiuWidth * 2;
            var start = _clock.CurrentTime;

            // Gaze on the screen, then one stray sample outside after the timeout.
            _coordinates.Send(area.DiuLeft + 10, area.DiuTop + 10, start);
            _coordinates.Send(outsideX, area.DiuTop, start.AddMilliseconds(200));
            Assert.Equal(0, _triggered);

            _coordinates.Send(outsideX, area.DiuTop, start.AddMilliseconds(400));
            Assert.Equal(1, _triggered);
        }
    }
}
