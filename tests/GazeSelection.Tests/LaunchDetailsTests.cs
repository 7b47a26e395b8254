namespace GazeSelection.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.Startup;
    using Xunit;

    public class LaunchDetailsTests
    {
        [Fact]
        public void EachKeyboardAndTaskbarOptionIsRead()
        {
            var details = LaunchDetails.Parse(new[] { "-an", "-KEYBOARD", "-kd", "Bottom", "-closekeyboardonenter", "-nt" });

            Assert.True(details.ShowKeyboard);
            Assert.False(details.HideKeyboard);
            Assert.Equal(KeyboardDockSide.Bottom, details.KeyboardDockSide);
            Assert.True(details.CloseKeyboardOnEnterClick);
            Assert.True(details.DoNotShowTaskbar);
            Assert.True(LaunchDetails.Parse(new[] { "-hk" }).HideKeyboard);
        }

        [Fact]
        public void MissingOrUnknownDockSideLeavesTheKeyboardUndocked()
        {
            var none = LaunchDetails.Parse(new string[0]);
            Assert.False(none.ShowKeyboard || none.HideKeyboard || none.CloseKeyboardOnEnterClick || none.DoNotShowTaskbar);
            Assert.Equal(KeyboardDockSide.None, none.KeyboardDockSide);
            Assert.Equal(KeyboardDockSide.None, LaunchDetails.Parse(new[] { "-k", "-kd", "sideways" }).KeyboardDockSide);
            Assert.Equal(KeyboardDockSide.None, LaunchDetails.Parse(new[] { "-k", "-kd" }).KeyboardDockSide);
        }

        // The context holds the WPF application, so it loads only where WPF is. The running copy
        // is the program's context with the program's identifier, around an application that
        // starts nothing; the second start is the program itself.
        [WpfFact]
        public void ASecondStartOfTheProgramForwardsItsArgumentsToTheRunningCopyLineByLine()
        {
            var started = new ManualResetEventSlim();
            var received = new TaskCompletionSource<string[]>();
            RunningCopy app = null;
            Exception failure = null;
            var running = new Thread(() =>
            {
                try
                {
                    app = new RunningCopy(started, received);
                    using (var context = new SingleInstanceApplicationContext())
                    {
                        context.Run(app, new string[0], Program.UniqueId);
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                    started.Set();
                }
            });
            running.SetApartmentState(ApartmentState.STA);
            running.Start();
            try
            {
                Assert.True(started.Wait(10000));
                using (var secondStart = Process.Start(new ProcessStartInfo(typeof(Program).Assembly.Location, "-hk -kd top") { UseShellExecute = false }))
                {
                    Assert.True(secondStart.WaitForExit(10000));
                }

                Assert.True(received.Task.Wait(5000));
                Assert.Equal(new[] { "-hk", "-kd", "top" }, received.Task.Result);
            }
            finally
            {
                if (app != null)
                {
                    app.Dispatcher.Invoke(() => ((Application)app).Shutdown());
                }

                running.Join();
            }

            Assert.Null(failure);
        }

        [WpfFact]
        public void ForwardingGivesUpWhenNoInstanceListens()
        {
            Forward(new[] { "-s" }, "GazeSelectionTests" + Path.GetRandomFileName());
        }

        private class RunningCopy : App
        {
            private readonly ManualResetEventSlim _started;
            private readonly TaskCompletionSource<string[]> _received;

            public RunningCopy(ManualResetEventSlim started, TaskCompletionSource<string[]> received)
            {
                _started = started;
                _received = received;
            }

            protected override void OnStartup(StartupEventArgs e)
            {
                // The program's start gives the context its scheduler for the arguments it hands on.
                typeof(App).GetProperty("UserInterfaceScheduler").SetValue(this, TaskScheduler.FromCurrentSynchronizationContext());
                InputArgumentsReaderToBeDisposed.NewInputArgumentReceived += (sender, args) => _received.TrySetResult(args.Args.ToArray());
                _started.Set();
            }
        }

        private static void Forward(string[] args, string pipeName)
        {
            var forward = typeof(SingleInstanceApplicationContext).GetMethod("ForwardArgs", BindingFlags.NonPublic | BindingFlags.Static);
            forward.Invoke(null, new object[] { args, pipeName });
        }
    }
}
