// Stands in for the eye tracker on the network: it is found by the browser, takes connections,
// streams the gaze of its gaze source to subscribers at 60 Hz and calibrates from the samples it
// takes while points are shown. Its user sits 650 mm in front of it, eyes 64 mm apart. With a
// pay-per-use realm it streams and calibrates only for connections that are authorized in that
// realm; it holds no realm key, so it authorizes none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;

namespace Tobii.EyeTracker.StandIn
{
    public sealed class StandInTracker
    {
        private const int GazeChannel = 1280;
        private const int SamplesPerPoint = 15;
        private const int SamplePeriodMs = 16;

        private readonly object _lock = new object();
        private readonly List<Connection> _connections = new List<Connection>();
        private readonly List<Connection> _gazeSubscribers = new List<Connection>();
        private Connection _calibrating;
        private List<CalibrationSample> _calibrationSamples = new List<CalibrationSample>();
        private TrackerCalibration _calibration = TrackerCalibration.Empty;
        private double[] _upperLeft = { -255, 307, 0 }, _upperRight = { 255, 307, 0 }, _lowerLeft = { -255, 20, 0 };
        private Thread _sampler;

        public StandInTracker(string productId, string address, int port, IGazeSource gazeSource)
        {
            ProductId = productId;
            GivenName = productId;
            Address = address;
            Port = port;
            GazeSource = gazeSource;
            Model = "Stand-in eye tracker";
            Generation = "G3";
            FirmwareVersion = "1.0.0";
        }

        public string ProductId { get; private set; }

        public string GivenName { get; private set; }

        public string Model { get; private set; }

        public string Generation { get; private set; }

        public string FirmwareVersion { get; private set; }

        public string Address { get; private set; }

        public int Port { get; private set; }

        public IGazeSource GazeSource { get; set; }

        /// <summary>
        /// The pay-per-use realm; 0 when the tracker needs no authorization.
        /// </summary>
        public int PayPerUseRealm { get; set; }

        internal Connection Connect(MainLoop loop)
        {
            var connection = new Connection(this, loop);
            lock (_lock)
            {
                _connections.Add(connection);
            }
            return connection;
        }

        internal void Disconnect(Connection connection)
        {
            lock (_lock)
            {
                _connections.Remove(connection);
                _gazeSubscribers.Remove(connection);
                if (_calibrating == connection)
                {
                    _calibrating = null;
                }
            }
        }

        /// <summary>
        /// Unplugged: every open connection is lost.
        /// </summary>
        internal void LoseConnections()
        {
            List<Connection> connections;
            lock (_lock)
            {
                connections = new List<Connection>(_connections);
            }
            foreach (var connection in connections)
            {
                connection.Lose(TetioException.TransportError);
                Disconnect(connection);
            }
        }

        internal ParamStack Handle(Connection connection, int opcode, ParamStack request)
        {
            var response = new ParamStack();
            switch (opcode)
            {
                case 1900: // authorize challenge
                    {
                        var realm = (uint)request.Get(0, ParamStack.UInt32);
                        var algorithms = (Vector)request.Get(1, ParamStack.Vector);
                        if (PayPerUseRealm == 0 || realm != PayPerUseRealm)
                            throw new TetioException(0x20000504, "Unknown authorization realm " + realm);
                        if (!algorithms.Values.Contains((object)0u))
                            throw new TetioException(0x20000501, "No supported authorization algorithm");
                        connection.Challenge = new byte[16];
                        using (var random = RandomNumberGenerator.Create())
                        {
                            random.GetBytes(connection.Challenge);
                        }
                        response.Push(ParamStack.UInt32, realm);
                        response.Push(ParamStack.UInt32, 0u);
                        response.Push(ParamStack.Blob, connection.Challenge.Clone());
                        return response;
                    }
                case 1910: // validate challenge response
                    if (connection.Challenge == null)
                        throw new TetioException(TetioException.ProtocolStateError, "No challenge was given");
                    connection.Challenge = null;
                    throw new TetioException(TetioException.ProtocolUnauthorized, "The challenge response is not valid for this realm");
                case 1600: // pay-per-use info
                    response.Push(ParamStack.UInt32, PayPerUseRealm != 0 ? 1u : 0u);
                    response.Push(ParamStack.UInt32, (uint)PayPerUseRealm);
                    response.Push(ParamStack.UInt32, IsAuthorized(connection) ? 1u : 0u);
                    return response;
                case 1420: // unit info
                    response.Push(ParamStack.String, ProductId);
                    response.Push(ParamStack.String, Model);
                    response.Push(ParamStack.String, Generation);
                    response.Push(ParamStack.String, FirmwareVersion);
                    return response;
                case 1700: // unit name
                    response.Push(ParamStack.String, GivenName);
                    return response;
                case 1710:
                    GivenName = (string)request.Get(0, ParamStack.String);
                    return response;
                case 1610: // frame rate
                    response.Push(ParamStack.Fixed15x16, 60f);
                    return response;
                case 1630:
                    response.Push(ParamStack.Vector, new Vector(ParamStack.Fixed15x16, new object[] { 60f }));
                    return response;
                case 1010: // start calibration
                    RequireAuthorized(connection);
                    lock (_lock)
                    {
                        if (_calibrating != null && _calibrating != connection)
                            throw new TetioException(TetioException.ProtocolStateError, "Another client is calibrating");
                        _calibrating = connection;
                        _calibrationSamples = new List<CalibrationSample>(_calibration.Samples);
                    }
                    return response;
                case 1020: // stop calibration
                    RequireCalibrating(connection);
                    lock (_lock) _calibrating = null;
                    return response;
                case 1060: // clear calibration
                    RequireCalibrating(connection);
                    lock (_lock) _calibrationSamples.Clear();
                    return response;
                case 1030: // add calibration point
                    RequireCalibrating(connection);
                    AddCalibrationPoint((double)request.Get(0, ParamStack.Fixed22x41), (double)request.Get(1, ParamStack.Fixed22x41));
                    return response;
                case 1080: // remove calibration point
                    {
                        RequireCalibrating(connection);
                        var x = (double)request.Get(0, ParamStack.Fixed22x41);
                        var y = (double)request.Get(1, ParamStack.Fixed22x41);
                        lock (_lock) _calibrationSamples.RemoveAll(s => Math.Abs(s.TrueX - x) < 1e-4 && Math.Abs(s.TrueY - y) < 1e-4);
                        return response;
                    }
                case 1070: // compute calibration
                    RequireCalibrating(connection);
                    ComputeCalibration();
                    return response;
                case 1100: // get calibration
                    lock (_lock) response.Push(ParamStack.Blob, _calibration.ToBytes());
                    return response;
                case 1110: // set calibration
                    {
                        var calibration = TrackerCalibration.FromBytes((byte[])request.Get(0, ParamStack.Blob));
                        lock (_lock)
                        {
                            _calibration = calibration;
                            if (_calibrating == connection)
                                _calibrationSamples = new List<CalibrationSample>(calibration.Samples);
                        }
                        return response;
                    }
                case 1220: // subscribe
                    if ((uint)request.Get(0, ParamStack.UInt32) == GazeChannel)
                    {
                        RequireAuthorized(connection);
                        StartStreaming(connection);
                    }
                    return response;
                case 1230: // unsubscribe
                    if ((uint)request.Get(0, ParamStack.UInt32) == GazeChannel)
                    {
                        lock (_lock) _gazeSubscribers.Remove(connection);
                    }
                    return response;
                case 1430: // x-configuration
                    lock (_lock)
                    {
                        response.PushPoint3D(_upperLeft[0], _upperLeft[1], _upperLeft[2]);
                        response.PushPoint3D(_upperRight[0], _upperRight[1], _upperRight[2]);
                        response.PushPoint3D(_lowerLeft[0], _lowerLeft[1], _lowerLeft[2]);
                    }
                    return response;
                case 1440:
                    {
                        var points = new double[3][];
                        for (int p = 0; p < 3; p++)
                        {
                            request.Get(p * 4, ParamStack.NodeProlog);
                            points[p] = new double[3];
                            for (int c = 0; c < 3; c++)
                                points[p][c] = (double)request.Get(p * 4 + 1 + c, ParamStack.Fixed22x41, ParamStack.Float64);
                        }
                        lock (_lock)
                        {
                            _upperLeft = points[0];
                            _upperRight = points[1];
                            _lowerLeft = points[2];
                        }
                        return response;
                    }
                default:
                    throw new TetioException(TetioException.ProtocolUnknownOperation, "Unknown operation " + opcode);
            }
        }

        private bool IsAuthorized(Connection connection)
        {
            // Only a response signed with the realm's key authorizes, and the stand-in has none.
            return false;
        }

        private void RequireAuthorized(Connection connection)
        {
            if (PayPerUseRealm != 0 && !IsAuthorized(connection))
                throw new TetioException(TetioException.ProtocolUnauthorized, "Not authorized in pay-per-use realm " + PayPerUseRealm);
        }

        private void RequireCalibrating(Connection connection)
        {
            lock (_lock)
            {
                if (_calibrating != connection)
                    throw new TetioException(TetioException.ProtocolStateError, "Not in calibration mode");
            }
        }

        private void AddCalibrationPoint(double x, double y)
        {
            var samples = new List<CalibrationSample>();
            for (int i = 0; i < SamplesPerPoint; i++)
            {
                var gaze = GazeSource.Next();
                samples.Add(new CalibrationSample
                {
                    TrueX = (float)x, TrueY = (float)y,
                    LeftX = gaze == null ? 0f : (float)gaze.LeftX, LeftY = gaze == null ? 0f : (float)gaze.LeftY,
                    RightX = gaze == null ? 0f : (float)gaze.RightX, RightY = gaze == null ? 0f : (float)gaze.RightY,
                    IsValid = gaze != null
                });
                Thread.Sleep(SamplePeriodMs);
            }
            lock (_lock) _calibrationSamples.AddRange(samples);
        }

        private void ComputeCalibration()
        {
            List<CalibrationSample> samples;
            lock (_lock) samples = new List<CalibrationSample>(_calibrationSamples);
            var valid = samples.Where(s => s.IsValid).ToList();
            var left = AffineMap.Fit(valid.Select(s => new double[] { s.LeftX, s.LeftY, s.TrueX, s.TrueY }).ToList());
            var right = AffineMap.Fit(valid.Select(s => new double[] { s.RightX, s.RightY, s.TrueX, s.TrueY }).ToList());
            if (valid.Select(s => new { s.TrueX, s.TrueY }).Distinct().Count() < 3 || left == null || right == null)
                throw new TetioException(TetioException.ProtocolOperationFailed, "Too little calibration data to compute a calibration");
            lock (_lock) _calibration = new TrackerCalibration(samples, left, right);
        }

        private void StartStreaming(Connection connection)
        {
            lock (_lock)
            {
                if (!_gazeSubscribers.Contains(connection))
                    _gazeSubscribers.Add(connection);
                if (_sampler != null)
                    return;
                _sampler = new Thread(Stream) { IsBackground = true, Name = "Stand-in eye tracker" };
                _sampler.Start();
            }
        }

        private void Stream()
        {
            while (true)
            {
                List<Connection> subscribers;
                lock (_lock)
                {
                    if (_gazeSubscribers.Count == 0)
                    {
                        _sampler = null;
                        return;
                    }
                    subscribers = new List<Connection>(_gazeSubscribers);
                }
                var data = EncodeGazeData(GazeSource.Next());
                foreach (var subscriber in subscribers)
                {
                    subscriber.Send(GazeChannel, data.Copy());
                }
                Thread.Sleep(SamplePeriodMs);
            }
        }

        // A row (3000) of columns (3001: id, value); points are nodes 8001 (3D) and 8000 (2D).
        private ParamStack EncodeGazeData(GazeSample gaze)
        {
            TrackerCalibration calibration;
            double[] ul, ur, ll;
            lock (_lock)
            {
                calibration = _calibration;
                ul = _upperLeft; ur = _upperRight; ll = _lowerLeft;
            }
            var data = new ParamStack();
            data.Push(ParamStack.NodeProlog, ParamStack.Prolog(3000, 13));
            Column(data, 1, () => data.Push(ParamStack.Int64, Clock.MachineTime));
            for (int eye = 0; eye < 2; eye++)
            {
                uint first = eye == 0 ? 2u : 8u;
                double eyeX = eye == 0 ? -32 : 32;
                double gx = 0, gy = 0;
                if (gaze != null)
                {
                    (eye == 0 ? calibration.Left : calibration.Right).Apply(eye == 0 ? gaze.LeftX : gaze.RightX, eye == 0 ? gaze.LeftY : gaze.RightY, out gx, out gy);
                }
                bool found = gaze != null;
                Column(data, first, () => Point3D(data, found ? eyeX : 0, 0, found ? 650 : 0));
                Column(data, first + 1, () => Point3D(data, found ? 0.5 + eyeX / 640 : 0, found ? 0.5 : 0, found ? 0.5 : 0));
                Column(data, first + 2, () => Point3D(data,
                    ul[0] + gx * (ur[0] - ul[0]) + gy * (ll[0] - ul[0]),
                    ul[1] + gx * (ur[1] - ul[1]) + gy * (ll[1] - ul[1]),
                    ul[2] + gx * (ur[2] - ul[2]) + gy * (ll[2] - ul[2])));
                Column(data, first + 3, () =>
                {
                    data.Push(ParamStack.NodeProlog, ParamStack.Prolog(8000, 2));
                    data.Push(ParamStack.Fixed22x41, ParamStack.ToFixed22x41(gx));
                    data.Push(ParamStack.Fixed22x41, ParamStack.ToFixed22x41(gy));
                });
                Column(data, first + 4, () => data.Push(ParamStack.Fixed15x16, found ? 3.0f : 0f));
                Column(data, first + 5, () => data.Push(ParamStack.UInt32, found ? 0u : 4u));
            }
            return data;
        }

        private static void Column(ParamStack data, uint id, Action pushValue)
        {
            data.Push(ParamStack.NodeProlog, ParamStack.Prolog(3001, 2));
            data.Push(ParamStack.UInt32, id);
            pushValue();
        }

        private static void Point3D(ParamStack data, double x, double y, double z)
        {
            data.PushPoint3D(x, y, z);
        }
    }
}
