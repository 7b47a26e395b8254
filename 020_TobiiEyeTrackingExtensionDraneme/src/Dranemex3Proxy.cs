using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.IO;
using Tobii.EyeTracking.Utilities;
using IDranemexGazeData = Tobii.EyeTracking.Common.IDranemexGazeData;
using Point2D = Tobii.EyeTracking.Utilities.Point2D;
using Point3D = Tobii.EyeTracking.Utilities.Point3D;

namespace Tobii.EyeTracking.Extension.Dranemex3
{
    /// <summary>
    /// DRANEMEX3 implementation of IDranemexProxy.
    /// </summary>
    public sealed class Dranemex3Proxy : IDranemexProxy
    {
        private const uint GazeDataChannelId = 1280u;

        private IEyeTracker _proxy;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Dranemex3Proxy()
        {
            if (!Dranemex3Library.IsInitialized)
            {
                Dranemex3Library.Init();
            }
        }

        #region IDranemexProxy Members

        /// <summary>
        /// Connects to device using specified name.
        /// Connect is a synchronous method.
        /// </summary>
        /// <param name="hostName">Address in format: ip/url:port.</param>
        public void Connect(DranemexHostName hostName)
        {
            if (hostName == null)
            {
                throw new ArgumentNullException("hostName");
            }
            try
            {
                // Disconnect if already connected
                if (_proxy != null)
                {
                    Disconnect();
                }

                // Resolve ip/hostname
                IPAddress address;
                if (!IPAddress.TryParse(hostName.Address, out address))
                {
                    IPHostEntry entry = Dns.GetHostEntry(hostName.Address);
                    if (entry.AddressList.Length == 0)
                    {
                        throw new DranemexException(string.Format("DNS resolve failed for hostname {0}", hostName.Address));
                    }

                    address = entry.AddressList[0];
                }
                IEyeTrackerFactoryInfo factoryInfo = EyeTrackerFactory.CreateFactoryInfoByIpAddressOrHostname(address.ToString(), hostName.Port, 0);

                // Create proxy object and connect proxy events
                // Currently the background dispatcher is always used
                // There is no official DRANEMEX2 support for changing dispatcher model
                _proxy = factoryInfo.CreateEyeTracker(EventThreadingOptions.BackgroundThread);
                _proxy.GazeDataReceived += OnGazeData;
                _proxy.ConnectionError += OnConnectionError;
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Disconnects from device.
        /// </summary>
        public void Disconnect()
        {
            ThrowIfNotConnected();
            try
            {
                _proxy.GazeDataReceived -= OnGazeData;
                _proxy.ConnectionError -= OnConnectionError;
                ((IDisposable)_proxy).Dispose();
                _proxy = null;
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        ///Queries the device for Pay-Per-Use (PPU) support.
        /// </summary>
        /// <returns>Pay-per-Use info.</returns>
        public DranemexPpuInfo GetPpuInfo()
        {
            ThrowIfNotConnected();

            try
            {
                // Let's do it
                PayPerUseInfo ppuInfo = _proxy.GetPayPerUseInfo();

                // Convert
                return new DranemexPpuInfo(ppuInfo.Enabled, ppuInfo.Realm);
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Authorizes DRANEMEX a certain realm using a key.
        /// 
        /// Hint: Authorize will have to ask the device for a challenge, sign this challenge
        /// with the key using HMAC SHA and then send the reply.
        /// </summary>
        /// <param name="ppuInfo">The info.</param>
        /// <param name="key">The key.</param>
        public void Authorize(DranemexPpuInfo ppuInfo, string key)
        {
            if (ppuInfo == null)
            {
                throw new ArgumentNullException("ppuInfo");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }
            ThrowIfNotConnected();

            try
            {
                AuthorizeChallenge challenge = _proxy.GetAuthorizeChallenge(ppuInfo.RealmId, new List<int> { 0 });

                byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                byte[] challengeResponse = AuthorizeChallenge.ComputeHmacHash(challenge.Algorithm, keyBytes, challenge.ChallengeData);

                _proxy.ValidateChallengeResponse(challenge.RealmId, challenge.Algorithm, challengeResponse);
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Gets or sets the data delivery mode used in data delivery.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException" />
        public DranemexGazeDataDeliveryMode GazeDataDelivery
        {
            get
            {
                ThrowIfNotConnected();
                try
                {
                    return _proxy.RealTimeGazeData
                               ? DranemexGazeDataDeliveryMode.RealTime
                               : DranemexGazeDataDeliveryMode.Post;
                }
                catch (EyeTrackerException e)
                {
                    throw new DranemexException("Internal error, see InnerException for details", e);
                }
            }
            set
            {
                ThrowIfNotConnected();
                try
                {
                    _proxy.RealTimeGazeData = value == DranemexGazeDataDeliveryMode.RealTime;
                }
                catch (EyeTrackerException e)
                {
                    throw new DranemexException("Internal error, see InnerException for details", e);
                }
            }
        }

        /// <summary>
        /// Unit info - SerialNumber.
        /// </summary>
        public string SerialNumber
        {
            get
            {
                ThrowIfNotConnected();
                try
                {
                    UnitInfo unitInfo = _proxy.GetUnitInfo();
                    return unitInfo.SerialNumber;
                }
                catch (EyeTrackerException e)
                {
                    throw new DranemexException("Internal error, see InnerException for details", e);
                }
            }
        }

        /// <summary>
        /// Unit info - Model.
        /// </summary>
        public string Model
        {
            get
            {
                ThrowIfNotConnected();

                try
                {
                    UnitInfo unitInfo = _proxy.GetUnitInfo();
                    return unitInfo.Model;
                }
                catch (EyeTrackerException e)
                {
                    throw new DranemexException("Internal error trying to retrieve Model, see InnerException for details", e);
                }
            }
        }

        /// <summary>
        /// Gets the firmware version.
        /// </summary>
        public string FirmwareVersion
        {
            get
            {
                ThrowIfNotConnected();

                try
                {
                    UnitInfo unitInfo = _proxy.GetUnitInfo();
                    return unitInfo.FirmwareVersion;
                }
                catch (EyeTrackerException e)
                {
                    throw new DranemexException("Internal error trying to retrieve FirmwareVersion, see InnerException for details", e);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Calibration Plane for the connected device.
        /// </summary>
        public DranemexCalibPlane CalibPlane
        {
            get
            {
                ThrowIfNotConnected();

                try
                {
                    XConfiguration xConfig = _proxy.GetXConfiguration();
                    Point3D corner0 = new Point3D(xConfig.LowerLeft.X, xConfig.LowerLeft.Y, xConfig.LowerLeft.Z);
                    Point3D corner1 = new Point3D(xConfig.UpperLeft.X, xConfig.UpperLeft.Y, xConfig.UpperLeft.Z);
                    Point3D corner2 = new Point3D(xConfig.UpperRight.X, xConfig.UpperRight.Y, xConfig.UpperRight.Z);

                    return new DranemexCalibPlane(corner0, corner1, corner2);
                }
                catch (EyeTrackerException e)
                {
                    throw new DranemexException("Internal error, see InnerException for details", e);
                }
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                ThrowIfNotConnected();

                try
                {
                    XConfiguration xConfig = _proxy.GetXConfiguration();
                    xConfig.LowerLeft = new Tobii.EyeTracking.IO.Point3D(value.LowerLeft.X, value.LowerLeft.Y, value.LowerLeft.Z);
                    xConfig.UpperLeft = new Tobii.EyeTracking.IO.Point3D(value.UpperLeft.X, value.UpperLeft.Y, value.UpperLeft.Z);
                    xConfig.UpperRight = new Tobii.EyeTracking.IO.Point3D(value.UpperRight.X, value.UpperRight.Y, value.UpperRight.Z);

                    _proxy.SetXConfiguration(xConfig);
                }
                catch (EyeTrackerException e)
                {
                    throw new DranemexException("Internal error, see InnerException for details", e);
                }
            }
        }

        /// <summary>
        /// Begins tracking session (tracker starts tracking in GazeGet mode, tracking lines are visible on device).
        /// </summary>
        public void StartTracking()
        {
            ThrowIfNotConnected();

            try
            {
                _proxy.StartTracking();

                EventHelper.Fire(TrackingStarted, this, EventArgs.Empty);
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Ends tracking session (tracker stops tracking and tracking lines are hidden).
        /// </summary>
        public void StopTracking()
        {
            ThrowIfNotConnected();

            try
            {
                _proxy.StopTracking();
                EventHelper.Fire(TrackingStopped, this, EventArgs.Empty);
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Notifies the device to enter calibration context,
        /// gaze data event should be delivered.
        /// </summary>
        /// <param name="isRecalibration">
        /// If true, device should enter recalibration mode;
        /// otherwise, enter calibration mode
        /// </param>
        public void EnterCalibrationContext(bool isRecalibration)
        {
            ThrowIfNotConnected();

            try
            {                
                if (isRecalibration)
                {
                    Calibration oldCalib = _proxy.GetCalibration();
                    _proxy.StartCalibration();
                    _proxy.SetCalibration(oldCalib);
                }
                else
                {
                    _proxy.StartCalibration();
                }
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Notifies the device to exit calibration context,
        /// gaze data event should always be delivered while running.
        /// </summary>
        public void ExitCalibrationContext()
        {
            ThrowIfNotConnected();

            try
            {
                _proxy.StopCalibration();
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Loads calibration data to device.
        /// </summary>
        /// <param name="rawData"></param>
        public void LoadCalibration(byte[] rawData)
        {
            if (rawData == null)
            {
                throw new ArgumentNullException("rawData");
            }
            ThrowIfNotConnected();

            try
            {
                Calibration calib = new Calibration(rawData);
                _proxy.SetCalibration(calib);
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Loads data from file and loads calibration data to device.
        /// </summary>
        /// <param name="filePath">Path to calibration data file on client</param>
        public void LoadCalibrationFromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }
            ThrowIfNotConnected();

            try
            {
                using (System.IO.FileStream fStream = System.IO.File.OpenRead(filePath))
                {
                    using (System.IO.BinaryReader reader = new System.IO.BinaryReader(fStream))
                    {
                        Calibration calib = new Calibration(reader.ReadBytes((int)fStream.Length));
                        _proxy.SetCalibration(calib);
                    }
                }
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Saves calibration data to file.
        /// </summary>
        /// <param name="filePath">Path to file where to save calibration data</param>
        public void SaveCalibrationToFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("filePath");
            }
            ThrowIfNotConnected();

            try
            {
                using (System.IO.FileStream fStream = System.IO.File.Create(filePath))
                {
                    using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(fStream))
                    {
                        Calibration calib = _proxy.GetCalibration();
                        writer.Write(calib.RawData);
                    }
                }
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Clears calibration data on device.
        /// </summary>
        public void ClearCalibration()
        {
            ThrowIfNotConnected();

            try
            {
                _proxy.ClearCalibration();
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Add a point to the calibration using the given coordinates (in screen fractions)
        /// </summary>
        /// <param name="calibPoint">Calibration point in normalized coordinates (in range [-1.0, 1.0])</param>
        public void AddCalibrationPoint(Point2D calibPoint)
        {
            ThrowIfNotConnected();

            try
            {
                _proxy.AddCalibrationPoint(new Tobii.EyeTracking.IO.Point2D(calibPoint.X, calibPoint.Y));
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Interrupt current calibration, calibration data will be eliminated.
        /// Device will exit calibration context.
        /// </summary>
        public void InterruptCalibration()
        {
            ThrowIfNotConnected();

            try
            {
                _proxy.StopCalibration();
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Computes calibration parameters based on added calibration points.
        /// After computing the device will exit calibration context.
        /// 
        /// Hint: this function will block until the computation is complete. You will have to call
        /// this function from a thread different from the UI in a Windows application, otherwise
        /// your application will appear to have become unresponsive.
        /// </summary>
        public void ComputeCalibration()
        {
            ThrowIfNotConnected();

            try
            {
                _proxy.ComputeCalibration();
            }
            catch (EyeTrackerException e)
            {
                DranemexException ex = new DranemexException("Internal error, see InnerException for details", e);
                if(e.ErrorCode == (int)Dranemex3Error.ProtocolOperationFailed)
                {
                    ex.Error = DranemexErrorDescriptor.CalibrationInsufficientData;
                }
                throw ex;
            }
        }

        /// <summary>
        /// Retrieves calibration data.
        /// </summary>
        /// <returns>Calibration data.</returns>
        public IDranemexCalibData GetCalibrationData()
        {
            ThrowIfNotConnected();

            try
            {
                Calibration calib = _proxy.GetCalibration();

                // Split calib plot
                Dictionary<Point2D, IList<Point2D>> left = new Dictionary<Point2D, IList<Point2D>>();
                Dictionary<Point2D, IList<Point2D>> right = new Dictionary<Point2D, IList<Point2D>>();
                foreach (CalibrationPlotItem plotItem in calib.Plot)
                {
                    Point2D calibPoint = new Point2D(Math.Round(plotItem.TruePosition.X, 4), Math.Round(plotItem.TruePosition.Y, 4));

                    if (plotItem.LeftStatus > 0)
                    {
                        if (!left.ContainsKey(calibPoint))
                        {
                            left.Add(calibPoint, new List<Point2D>());
                        }

                        left[calibPoint].Add(new Point2D(plotItem.LeftMapPosition.X, plotItem.LeftMapPosition.Y));
                    }

                    if (plotItem.RightStatus > 0)
                    {
                        if (!right.ContainsKey(calibPoint))
                        {
                            right.Add(calibPoint, new List<Point2D>());
                        }
                        right[calibPoint].Add(new Point2D(plotItem.RightMapPosition.X, plotItem.RightMapPosition.Y));
                    }
                }

                return new Dranemex3CalibData(new List<Point2D>(left.Keys.Intersect(right.Keys)), left, right, calib.RawData);
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Remove calibration data points from the calibration model on device.
        /// </summary>
        /// <param name="calibPoints">Set of calibration points to remove</param>
        public void RemoveCalibrationPoints(Point2D[] calibPoints)
        {
            if (calibPoints == null)
            {
                throw new ArgumentNullException("calibPoints");
            }
            ThrowIfNotConnected();

            try
            {
                foreach (Point2D calibPoint in calibPoints)
                {
                    _proxy.RemoveCalibrationPoint(new Tobii.EyeTracking.IO.Point2D(calibPoint.X, calibPoint.Y));
                }
            }
            catch (EyeTrackerException e)
            {
                throw new DranemexException("Internal error, see InnerException for details", e);
            }
        }

        /// <summary>
        /// Event sent from the device when new gaze data is available.
        /// </summary>
        public event EventHandler<DranemexGazeDataEventArgs> GazeData;

        /// <summary>
        /// Event sent from the device when new calibration data is available.
        /// </summary>
        public event EventHandler<DranemexGazeDataEventArgs> CalibGazeData;

        /// <summary>
        /// Event sent from the device when tracking starts.
        /// </summary>
        public event EventHandler<EventArgs> TrackingStarted;

        /// <summary>
        /// Event sent from the device when tracking stops.
        /// </summary>
        public event EventHandler<EventArgs> TrackingStopped;

        /// <summary>
        /// Event sent from the device when the connection state changes.
        /// </summary>
        public event EventHandler<DranemexConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Event sent from the device on errors and warnings.
        /// </summary>
        public event EventHandler<DranemexErrorEventArgs> Error;
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases necessary resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Disconnect();
                }
            }
            //Catch any exception, we don't want finalizer thread to crash the program
            catch { }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Gaze data event handler.
        /// </summary>
        private void OnGazeData(object sender, GazeDataEventArgs e)
        {
            Dranemex3GazeData dranemex3GazeData = new Dranemex3GazeData(e.GazeDataItem);

            // Propagate event
            var tmp = GazeData;
            if (tmp != null)
            {
                tmp(this, new DranemexGazeDataEventArgs(dranemex3GazeData));
            }
        }

        /// <summary>
        /// Connection error event handler.
        /// </summary>
        private void OnConnectionError(object sender, ConnectionErrorEventArgs e)
        {
            DranemexErrorDescriptor error = DranemexErrorDescriptor.ConnectionLost;
            EventHelper.Fire(this.Error, this, new DranemexErrorEventArgs(error, new EyeTrackerException(e.ErrorCode)));
        }
        #endregion
        /// <summary>
        /// Destructor used doing cleanup.
        /// </summary>
        ~Dranemex3Proxy()
        {
            Dispose(false);
        }

        private void ThrowIfNotConnected()
        {
            if (_proxy == null)
            {
                throw new DranemexException("Not connected to eye tracker");
            }
        }

        public bool IsConnected
        {
            get { return _proxy != null; }
        }

        public void ActivateRemoteWake()
        {
            
        }

        public void DeactivateRemoteWake()
        {
            
        }
    }
}
