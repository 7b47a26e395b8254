namespace Tobii.QuavaRia.WindowsControl.Tests
{
    using System.Threading;
    using Tobii.QuavaRia.WindowsControl.Scroll.Scrollables;
    using Xunit;

    /// <summary>
    /// The scroll scanner's worker thread: enabling it runs its start, then it scans in cycles
    /// until it is disabled.
    /// </summary>
    public class ScrollScannerTests
    {
        [Fact]
        public void ScannerDisabledWhileStartingDoesNotScan()
        {
            using (var scanner = new Scanner())
            {
                scanner.IsEnabled = true;
                Assert.True(scanner.Starting.Wait(5000));
                scanner.IsEnabled = false;
                scanner.Started.Set();

                Thread.Sleep(300);
                Assert.False(scanner.IsEnabled);
                Assert.Equal(0, scanner.Cycles);
            }
        }

        private sealed class Scanner : ScrollableScannerWorkerThread
        {
            public readonly ManualResetEventSlim Starting = new ManualResetEventSlim();
            public readonly ManualResetEventSlim Started = new ManualResetEventSlim();
            public int Cycles;

            protected override void OnStart()
            {
                Starting.Set();
                Started.Wait();
            }

            protected override void OnCycle()
            {
                Interlocked.Increment(ref Cycles);
            }
        }
    }
}
