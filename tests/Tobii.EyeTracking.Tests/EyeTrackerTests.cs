using System;
using System.IO;
using System.Linq;
using System.Threading;
using Tobii.EyeTracker.StandIn;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Extension.Dranemex3;
using Tobii.EyeTracking.Extension.Gaze;
using EyeTrackerBrowser = Tobii.EyeTracking.IO.EyeTrackerBrowser;
using EyeTrackerInfo = Tobii.EyeTracking.IO.EyeTrackerInfo;
using Tobii.EyeTracking.Utilities;
using Xunit;

namespace Tobii.EyeTracking.Tests
{
    /// <summary>
    /// The eye tracker jobs through DranemexClient over the Dranemex3 extension and the IO binding,
    /// on stand-in trackers on this machine.
    /// </summary>
    public class EyeTrackerTests : IDisposable
    {
        private static int _nextPort = 4460;
        private readonly StandInTracker _tracker;
        private readonly DranemexClient _client = new DranemexClient(new Dranemex3Proxy());
        private readonly LookingUser _user = new LookingUser();

        public EyeTrackerTests()
        {
            var port = Interlocked.Increment(ref _nextPort);
            _tracker = new StandInTracker("TEST-" + port, "localhost", port, _user);
            TrackerNetwork.Plug(_tracker);
        }

        public void Dispose()
        {
            TrackerNetwork.Unplug(_tracker);
            _client.Dispose();
        }

        private DranemexHostName HostName
        {
            get { return new DranemexHostName(_tracker.Address, _tracker.Port); }
        }

        [Fact]
        public void FindsAndConnectsTheTracker()
        {
            var found = new ManualResetEventSlim();
            EyeTrackerInfo info = null;
            // The browser reports on the caller's synchronization context, as on a window's thread.
            var callerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            var browser = new EyeTrackerBrowser();
            browser.EyeTrackerFound += (s, e) =>
            {
                if (e.EyeTrackerInfo.ProductId == _tracker.ProductId) { info = e.EyeTrackerInfo; found.Set(); }
            };
            browser.StartBrowsing();
            Assert.True(found.Wait(5000));
            browser.StopBrowsing();
            SynchronizationContext.SetSynchronizationContext(callerContext);
            bool? connected = null;
            _client.ConnectionStateChanged += (s, e) => connected = e.IsConnected;

            _client.Connect(HostName);

            Assert.Equal(_tracker.Model, info.Model);
            Assert.True(connected);
            Assert.Equal(_tracker.ProductId, _client.SerialNumber);
        }

        [Fact]
        public void StreamsGazeThroughTheDataConverters()
        {
            var file = Path.GetTempFileName();
            File.WriteAllLines(file, new[] { "# left and right eye", "0.25 0.75 0.3 0.7", "-" });
            _tracker.GazeSource = new FileGazeSource(file);
            var samples = new BlockingQueue<IDranemexGazeData>();
            _client.GazeData += (s, e) => samples.Enqueue(e.Data);
            _client.Connect(HostName);

            _client.StartTracking();
            var first = samples.Dequeue();
            var second = samples.Dequeue();
            _client.StopTracking();
            File.Delete(file);

            var sampled = new[] { first, second }.First(d => d.ValidityLeftEye == DranemexEyeValidity.Validity0);
            var lost = new[] { first, second }.First(d => d != sampled);
            Assert.Equal(0.25, sampled.LeftEyeRelativeGazePoint.X, 6);
            Assert.Equal(0.7, sampled.RightEyeRelativeGazePoint.Y, 6);
            Assert.Equal(650, sampled.LeftEyePos.Z, 6);
            Assert.Equal(DranemexEyeValidity.Validity4, lost.ValidityRightEye);
            Assert.True(_client.IsTracking == false);
        }

        [Fact]
        public void CalibratesFromTheShownPointsAndCorrectsTheGaze()
        {
            _client.Connect(HostName);
            var points = new[] { new Point2D(0.1, 0.1), new Point2D(0.9, 0.1), new Point2D(0.5, 0.5), new Point2D(0.1, 0.9), new Point2D(0.9, 0.9) };
            var calibProc = new DranemexCalibProc(_client) { TimeBeforeSampleStart = TimeSpan.FromMilliseconds(20) };
            calibProc.SetCalibPoints(points);
            // The user looks 0.04 to the right of and 0.02 below each point shown.
            calibProc.MoveToPoint += (s, e) => _user.LookAt(e.Point.X + 0.04, e.Point.Y + 0.02);
            var completed = new ManualResetEventSlim();
            DranemexCalibProcCompletedEventArgs result = null;
            calibProc.Completed += (s, e) => { result = e; completed.Set(); };

            calibProc.Start(false);
            Assert.True(completed.Wait(20000));
            var data = calibProc.GetResult();

            Assert.True(result.IsSuccessful, result.Error.ToString());
            Assert.Equal(points.Length, data.TargetPoints.Count);
            var mapped = data.DataLeftEye[new Point2D(0.9, 0.1)].First();
            Assert.Equal(0.9, mapped.X, 3);
            Assert.Equal(0.1, mapped.Y, 3);
            // A saved calibration reads back through the gaze extension as the client read it.
            var saved = GazeProxy.GetCalibrationData(new Tobii.Gaze.Core.Calibration(data.RawData));
            Assert.Equal(data.TargetPoints.OrderBy(p => p.X).ThenBy(p => p.Y), saved.TargetPoints.OrderBy(p => p.X).ThenBy(p => p.Y));

            var samples = new BlockingQueue<IDranemexGazeData>();
            _client.GazeData += (s, e) => samples.Enqueue(e.Data);
            _user.LookAt(0.54, 0.52);
            _client.StartTracking();
            var corrected = samples.Dequeue().LeftEyeRelativeGazePoint;
            _client.StopTracking();
            Assert.Equal(0.5, corrected.X, 3);
            Assert.Equal(0.5, corrected.Y, 3);
        }

        [Fact]
        public void ACalibrationClosedWhileRunningEndsQuietly()
        {
            _client.Connect(HostName);
            var calibProc = new DranemexCalibProc(_client) { UseManualStep = true };
            calibProc.SetCalibPoints(new[] { new Point2D(0.5, 0.5) });
            var started = new ManualResetEventSlim();
            var failed = new ManualResetEventSlim();
            calibProc.Started += (s, e) => started.Set();
            calibProc.Error += (s, e) => failed.Set();
            calibProc.Start(false);
            Assert.True(started.Wait(5000));

            // The calibration window is closed before the user steps on, then closed again.
            calibProc.Dispose();
            calibProc.Dispose();

            Assert.False(failed.Wait(500));
        }

        [Fact]
        public void ComputingWithTooFewPointsFails()
        {
            _client.Connect(HostName);
            _client.EnterCalibrationContext(false);
            _user.LookAt(0.5, 0.5);
            _client.ProcessCalibrationPoint(new Point2D(0.5, 0.5));

            var e = Assert.Throws<DranemexException>(() => _client.ComputeCalibration());

            Assert.Equal(DranemexErrorDescriptor.CalibrationInsufficientData, e.Error);
        }

        [Fact]
        public void KeyStoreFindsTheKeyOfARealm()
        {
            var store = new DranemexClientPpuKeyStore();
            store.AddKey(3, "<PPU_KEY_3>");

            Assert.Equal("<PPU_KEY_3>", store.GetKey(new DranemexPpuInfo(true, 3)));
            Assert.Equal(string.Empty, store.GetKey(4));
            Assert.Equal(string.Empty, store.GetKey(DranemexPpuInfo.Empty));
            Assert.Throws<ArgumentException>(() => store.AddKey(0, "<PPU_KEY_0>"));
        }

        [Fact]
        public void AnUnauthorizedRealmGetsNoGaze()
        {
            _tracker.PayPerUseRealm = 5;
            var store = new DranemexClientPpuKeyStore();
            store.AddKey(5, "<PPU_KEY_5>");
            _client.Connect(HostName);

            var ppuInfo = _client.GetPpuInfo();
            Assert.True(ppuInfo.IsPpuEnabled);
            Assert.Equal(5, ppuInfo.RealmId);
            Assert.Throws<DranemexException>(() => _client.Authorize(ppuInfo, store.GetKey(ppuInfo)));
            Assert.Throws<DranemexException>(() => _client.StartTracking());
            Assert.Throws<DranemexException>(() => _client.EnterCalibrationContext(false));
        }

        [Fact]
        public void ALostConnectionIsReported()
        {
            _client.Connect(HostName);
            var lost = new ManualResetEventSlim();
            DranemexErrorDescriptor error = DranemexErrorDescriptor.NoError;
            _client.Error += (s, e) => { error = e.ErrorDescriptor; lost.Set(); };
            _client.StartTracking();

            TrackerNetwork.Unplug(_tracker);

            Assert.True(lost.Wait(5000));
            Assert.Equal(DranemexErrorDescriptor.ConnectionLost, error);
            Assert.False(_client.IsConnected);
            Assert.False(_client.IsTracking);
        }

        [Fact]
        public void ATrackerThatIsNotThereIsNotConnected()
        {
            TrackerNetwork.Unplug(_tracker);

            Assert.Throws<DranemexException>(() => _client.Connect(HostName));
            Assert.False(_client.IsConnected);
        }

        /// <summary>
        /// The user in front of the tracker: looks where the test says.
        /// </summary>
        private sealed class LookingUser : IGazeSource
        {
            private GazeSample _gaze;

            public void LookAt(double x, double y)
            {
                _gaze = new GazeSample(x, y, x, y);
            }

            public GazeSample Next()
            {
                return _gaze;
            }
        }
    }
}
