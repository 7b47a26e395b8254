namespace GazeSelection.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows.Threading;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.Feedback;
    using Tobii.GazeSelection.Common.Settings;
    using Tobii.GazeSelection.Core;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.InputMethods.Triggers;
    using Tobii.GazeSelection.SelectionMethods.ActivationFeedback;
    using Tobii.GazeSelection.StateMachine;
    using Tobii.GazeSelection.Tasks.MouseClicks.Exports;
    using Tobii.GazeSelection.Tasks.Tests;
    using Xunit;

    /// <summary>
    /// Sticky (dwell) workflows in fixation mode, with the activation feedback provider that the
    /// program's App hands the kernel.
    /// </summary>
    public class StickyWorkflowTests
    {
        [WpfFact]
        public void StickyLeftClickClicksWhereTheGazeDwellsAndAgainAtTheNextDwell()
        {
            // The dwell trigger shows its feedback in a window, which needs a user interface thread.
            WpfFactAttribute.RunOnUserInterfaceThread(() =>
            {
                var mouse = new RecordingUserInteraction();
                var workflows = new TaskWorkflows(new Dictionary<string, Func<Kernel, IPartialWorkflow>>
                {
                    { "ActivationFeedbackPartialWithClickMarker", k => new ActivationFeedbackPartialWithClickMarker(k.TriggerLocator, k.InteractionController, k.WorkflowChangeNotifier, k.SettingsStore) },
                    { "LeftClickAction", k => new LeftClickAction(mouse) }
                }, ActivationMethod.Fixation, gaze => new ActivationFeedbackProvider(gaze), typeof(ActivationFeedbackTriggerExports));
                var area = workflows.Kernel.DisplayAreaProvider;
                Func<int> clicks = () => mouse.Calls.Count(call => call == "click Left");

                workflows.Run(WorkflowNameDefinitions.StickyLeftClickWorkflowName);
                Hold(workflows.Gaze, 0.25, 0.75, () => clicks() == 1);

                Assert.Equal(1, clicks());
                Assert.InRange(mouse.Positions.Last().X, area.DiuLeft + 0.2 * area.DiuWidth, area.DiuLeft + 0.3 * area.DiuWidth);
                Assert.InRange(mouse.Positions.Last().Y, area.DiuTop + 0.7 * area.DiuHeight, area.DiuTop + 0.8 * area.DiuHeight);

                Hold(workflows.Gaze, 0.75, 0.25, () => clicks() == 2);

                Assert.Equal(2, clicks());
                Assert.InRange(mouse.Positions.Last().X, area.DiuLeft + 0.7 * area.DiuWidth, area.DiuLeft + 0.8 * area.DiuWidth);
                Assert.InRange(mouse.Positions.Last().Y, area.DiuTop + 0.2 * area.DiuHeight, area.DiuTop + 0.3 * area.DiuHeight);
            });
        }

        [Fact]
        public void UserPresenceChangesWhenTheEyesAreLostAndWhenTheyAreFoundAgain()
        {
            var gaze = new GazeSequence();
            var provider = new ActivationFeedbackProvider(gaze);
            var presence = new List<bool>();
            provider.UserPresenceChanged += (sender, e) => presence.Add(e.UserPresent);

            gaze.Look(0.5, 0.5, 90);
            gaze.Look(0.5, 0.5, 90, eyesFound: false);
            gaze.Look(0.5, 0.5, 90);

            Assert.Equal(new[] { false, true }, presence);
        }

        /// <summary>
        /// Looks at the normalized point, sample by sample in real time (the dwell is timed by the
        /// clock), running the dispatcher in between, until done or five seconds have passed.
        /// </summary>
        private static void Hold(GazeSequence gaze, double x, double y, Func<bool> done)
        {
            var time = Stopwatch.StartNew();
            while (!done() && time.Elapsed < TimeSpan.FromSeconds(5))
            {
                gaze.Look(x, y, 30);
                var frame = new DispatcherFrame();
                var timer = new DispatcherTimer(TimeSpan.FromMilliseconds(30), DispatcherPriority.Background, (sender, e) => frame.Continue = false, Dispatcher.CurrentDispatcher);
                Dispatcher.PushFrame(frame);
                timer.Stop();
            }
        }
    }
}
