/*
 * Implements IDranemexProxy by forwarding calls to a DranemexComp client COM object held in a
 * Dranemex2Apartment, whose STA thread creates the object. Most members read
 * _apartment.InnerObject, call one COM method, and rewrap any COMException as a DranemexException
 * with the original as InnerException. Optional features are reached by casting the client to
 * IDranemexClient2 to enable a protocol extension, then to IDranemexClient3 or IDranemexClient5 to
 * use it; when a cast fails, the member returns a default without error. Native callbacks for
 * tracking start, stop and gaze data are turned into managed events.
 */
namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Windows.Threading;
    using Common;
    using Tobii.EyeTracking.Utilities;
    using DranemexComp;

    /// <summary>
    /// Implementation of eye tracker commands (start/stop/calibration etc) using native Dranemex2. 
    /// </summary>
    public sealed partial class Dranemex2Proxy : IDranemexProxy {
        /// <summary>
        /// Hosts the COM client. StartTracking, StopTracking and IsConnected treat null as not set
        /// up, while the other members read InnerObject directly.
        /// </summary>
        private Dranemex2Apartment<IDranemexClient> _apartment;

        public Dranemex2Proxy() {
        }

        #region Create apartment

        /// <summary>
        /// Builds an apartment whose CreateObject handler instantiates DranemexClientClass on the
        /// apartment thread. Create blocks until that handler has run, so an exception thrown
        /// there, including the wrapped COMException, surfaces on the calling thread from this
        /// method.
        /// </summary>
        private Dranemex2Apartment<IDranemexClient> CreateApartment() {
            var apartment = new Dranemex2Apartment<IDranemexClient>();
            // Exceptions that the apartment's dispatcher does not handle are reported through the
            // Error event.
            apartment.UnhandledException += (s, e) => Error.Fire(this, new DranemexErrorEventArgs(e.Exception));
            apartment.CreateObject += (s, e) => {
                try {
                    e.Ref = new DranemexClientClass();
                }
                catch (COMException ex) {
                    throw new DranemexException("Internal error. Could not instantiate COM class for DranemexClient.", ex);
                }
            };

            apartment.Create();
            return apartment;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns DranemexPpuInfo.Empty when the client lacks IDranemexClient2 or
        /// IDranemexClient3. The PayPerUse extension is enabled before the query, and a nonzero
        /// isEnabled is read as true.
        /// </summary>
        public DranemexPpuInfo GetPpuInfo() {
            var ppuInfo = DranemexPpuInfo.Empty;

            try {
                var client2 = _apartment.InnerObject as IDranemexClient2;
                if (client2 != null) {
                    var protocolExtensions = DranemexProtocolExtension.DranemexProtocolExtension_PayPerUse;
                    client2.EnableProtocolExtensions(ref protocolExtensions);

                    var client3 = _apartment.InnerObject as IDranemexClient3;
                    if (client3 != null) {
                        var info = client3.GetPPUInfo();
                        ppuInfo = new DranemexPpuInfo(info.isEnabled != 0, (int)info.realmId);
                    }
                }
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }

            return ppuInfo;
        }

        /// <summary>
        /// Both arguments are checked before any COM call; an empty key is rejected with
        /// ArgumentNullException, the same as a null one.
        /// </summary>
        public void Authorize(DranemexPpuInfo ppuInfo, string key) {
            if (ppuInfo == null) {
                throw new ArgumentNullException("ppuInfo");
            }

            if (String.IsNullOrEmpty(key)) {
                throw new ArgumentNullException("key");
            }

            try {
                var client2 = _apartment.InnerObject as IDranemexClient2;
                if (client2 != null) {
                    // Authorizing enables PayPerUse and Authorize together; if the client lacks
                    // IDranemexClient2 or IDranemexClient3, the call does nothing.
                    var protocolExtensions = DranemexProtocolExtension.DranemexProtocolExtension_PayPerUse |
                                             DranemexProtocolExtension.DranemexProtocolExtension_Authorize;
                    client2.EnableProtocolExtensions(ref protocolExtensions);

                    var client3 = _apartment.InnerObject as IDranemexClient3;
                    if (client3 != null) {
                        // The realm id is cast back to the unsigned type that the native call
                        // takes.
                        client3.Authorize((uint)ppuInfo.RealmId, key);
                    }
                }
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        /// <summary>
        /// Maps between the two delivery enums: any native value other than RealTime reads as Post,
        /// and any managed value other than RealTime is written as Post.
        /// </summary>
        public DranemexGazeDataDeliveryMode GazeDataDelivery {
            get {
                try {
                    return _apartment.InnerObject.GazeDataDelivery == DranemexGazeDataDelivery.DranemexGazeDataDelivery_RealTime
                               ? DranemexGazeDataDeliveryMode.RealTime
                               : DranemexGazeDataDeliveryMode.Post;
                }
                catch (COMException ex) {
                    throw new DranemexException("Internal error, see InnerException for details", ex);
                }
            }

            set {
                try {
                    _apartment.InnerObject.GazeDataDelivery = value == DranemexGazeDataDeliveryMode.RealTime
                        ? DranemexGazeDataDelivery.DranemexGazeDataDelivery_RealTime
                        : DranemexGazeDataDelivery.DranemexGazeDataDelivery_Post;
                }
                catch (COMException ex) {
                    throw new DranemexException("Internal error, see InnerException for details", ex);
                }
            }
        }
        
        public string SerialNumber {
            get {
                try {
                    string serialNumber;
                    string extension;

                    // The reported serial number is the native serial with its extension appended;
                    // for example, "ABC" and "-01" give "ABC-01".
                    _apartment.InnerObject.GetSerialNumber(out serialNumber, out extension);
                    return serialNumber + extension;
                }
                catch (COMException ex) {
                    throw new DranemexException("Internal error, see InnerException for details", ex);
                }
            }
        }

        /// <summary>
        /// Model and FirmwareVersion are not queried from the client and always return an empty
        /// string.
        /// </summary>
        public string Model {
            get {
                return string.Empty;
            }
        }

        public string FirmwareVersion {
            get {
                return string.Empty;
            }
        }

        /// <summary>
        /// Enables the CalibPlane extension, then reads the three corner points through
        /// IDranemexClient5; returns null when either interface is missing.
        /// </summary>
        public DranemexCalibPlane CalibPlane {
            get {
                try {
                    var client2 = _apartment.InnerObject as IDranemexClient2;
                    if (client2 != null) {
                        var protocolExtensions = DranemexProtocolExtension.DranemexProtocolExtension_CalibPlane;
                        client2.EnableProtocolExtensions(ref protocolExtensions);

                        var client5 = _apartment.InnerObject as IDranemexClient5;
                        if (client5 != null) {
                            var calibPlane = client5.GetCalibPlane();
                            var lowerLeft = new Point3D(calibPlane.lower_left.x, calibPlane.lower_left.y, calibPlane.lower_left.z);
                            var upperLeft = new Point3D(calibPlane.upper_left.x, calibPlane.upper_left.y, calibPlane.upper_left.z);
                            var upperRight = new Point3D(calibPlane.upper_right.x, calibPlane.upper_right.y, calibPlane.upper_right.z);
                            return new DranemexCalibPlane(lowerLeft, upperLeft, upperRight);
                        }
                    }
                }
                catch (COMException ex) {
                    throw new DranemexException("Internal error, see InnerException for details", ex);
                }

                return null;
            }

            // Copies the lower-left, upper-left and upper-right corners into the native CalibPlane
            // struct; does nothing when the client lacks IDranemexClient2 or IDranemexClient5.
            set {
                try {
                    var client2 = _apartment.InnerObject as IDranemexClient2;
                    if (client2 != null) {
                        var protocolExtensions = DranemexProtocolExtension.DranemexProtocolExtension_CalibPlane;
                        client2.EnableProtocolExtensions(ref protocolExtensions);

                        var client5 = _apartment.InnerObject as IDranemexClient5;
                        if (client5 != null) {
                            var calibPlane = new CalibPlane() {
                                lower_left = new Dranemex3DVectorDouble() {
                                    x = value.LowerLeft.X,
                                    y = value.LowerLeft.Y,
                                    z = value.LowerLeft.Z
                                },
                                upper_left = new Dranemex3DVectorDouble() {
                                    x = value.UpperLeft.X,
                                    y = value.UpperLeft.Y,
                                    z = value.UpperLeft.Z
                                },
                                upper_right = new Dranemex3DVectorDouble() {
                                    x = value.UpperRight.X,
                                    y = value.UpperRight.Y,
                                    z = value.UpperRight.Z
                                }
                            };

                            client5.SetCalibPlane(ref calibPlane);
                        }
                    }
                }
                catch (COMException ex) {
                    throw new DranemexException("Internal error, see InnerException for details", ex);
                }
            }
        }

        public void StartTracking() {
            try {
                // A proxy without an apartment skips the call instead of throwing.
                if (_apartment != null) {
                    _apartment.InnerObject.StartTracking();
                }
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        public void StopTracking() {
            try {
                if (_apartment != null) {
                    _apartment.InnerObject.StopTracking();
                }
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        /// <summary>
        /// Both calibration context methods are empty and make no native call.
        /// </summary>
        public void EnterCalibrationContext(bool isRecalibration) {
        }

        public void ExitCalibrationContext() {
        }

        /// <summary>
        /// Raw calibration bytes are rejected here, just as Dranemex2CalibData.RawData rejects
        /// them, so calibrations move through LoadCalibrationFromFile and SaveCalibrationToFile.
        /// </summary>
        public void LoadCalibration(byte[] rawData) {
            throw new NotSupportedException("Dranemex2 extension does not support loading a calibration from raw data.");
        }

        public void LoadCalibrationFromFile(string filePath) {
            // Null and empty paths both raise ArgumentNullException before the COM call; any other
            // path is passed through unchecked.
            if (string.IsNullOrEmpty(filePath)) {
                throw new ArgumentNullException("filePath");
            }

            try {
                _apartment.InnerObject.LoadCalibrationFromFile(filePath);
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        public void SaveCalibrationToFile(string filePath) {
            if (string.IsNullOrEmpty(filePath)) {
                throw new ArgumentNullException("filePath");
            }

            try {
                _apartment.InnerObject.SaveCalibrationToFile(filePath);
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        public void ClearCalibration() {
            try {
                _apartment.InnerObject.ClearCalibration();
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        public void InterruptCalibration() {
            try {
                // Interrupting calibration maps to the native call that interrupts adding a
                // calibration point.
                _apartment.InnerObject.InterruptAddCalibrationPoint();
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        public void ComputeCalibration() {
            try {
                _apartment.InnerObject.CalculateAndSetCalibration();
            }
            catch (COMException ex) {
                var dranemexException = new DranemexException("Internal error, see InnerException for details", ex);
                // Only this HRESULT is tagged CalibrationInsufficientData so callers can tell it
                // apart; every other COM failure keeps the exception's default Error value.
                if (ex.ErrorCode == -2147220981) {
                    dranemexException.Error = DranemexErrorDescriptor.CalibrationInsufficientData;
                }
                throw dranemexException;
            }
        }

        /// <summary>
        /// Builds per-eye maps from each calibration target to the mapped gaze samples recorded for
        /// it. A sample is added for an eye only when that eye's validity is above 0, and
        /// TargetPoints keeps only the targets present in both maps. For example, a target at (0.5,
        /// 0.5) with valid left samples but no valid right ones appears in DataLeftEye but not in
        /// TargetPoints.
        /// </summary>
        public IDranemexCalibData GetCalibrationData() {
            try {
                var dataLeftEye = new Dictionary<Point2D, IList<Point2D>>();
                var dataRightEye = new Dictionary<Point2D, IList<Point2D>>();

                DranemexCalibAnalyzeDataArray result = _apartment.InnerObject.GetCalibrationResult(null);
                int count = result.Size;
                for (int i = 0; i < count; ++i) {
                    DranemexCalibAnalyzeData item = result.GetAt(i);
                    // Targets are rounded to four decimals so that samples whose target
                    // coordinates differ only by floating-point noise share one dictionary key;
                    // the gaze samples themselves are stored unrounded.
                    var target = new Point2D(RoundToDranemexCompPrecision(item.truePointX), RoundToDranemexCompPrecision(item.truePointY));

                    if (item.leftValidity > 0) {
                        if (!dataLeftEye.ContainsKey(target)) {
                            dataLeftEye.Add(target, new List<Point2D>());
                        }
                        dataLeftEye[target].Add(new Point2D(item.leftMapX, item.leftMapY));
                    }

                    if (item.rightValidity > 0) {
                        if (!dataRightEye.ContainsKey(target)) {
                            dataRightEye.Add(target, new List<Point2D>());
                        }
                        dataRightEye[target].Add(new Point2D(item.rightMapX, item.rightMapY));
                    }
                }

                var targetPoints = dataLeftEye
                    .Keys
                    .Intersect(dataRightEye.Keys)
                    .ToList();

                return new Dranemex2CalibData(targetPoints, dataLeftEye, dataRightEye);
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        /// <summary>
        /// Rounds towards closest double approximately equal to _n_ decimal fractions of current binary exponent.
        /// </summary>
        /// <remarks>
        /// The DRANEMEX protocol rounds data to 4 decimal point accuracy, and it's impossible to know what rounding algorithm it's using.
        /// This function thus emulates the precision without prescribing either rounding strategy (e.g. floor or ceil).
        /// </remarks>
        private static double RoundToDranemexCompPrecision(double value) {
            // Infinite and NaN values become 0.0 and so merge with a target at 0. Other values go
            // to Math.Round with four digits, which uses round-half-to-even by default; for
            // example, 0.123456 becomes 0.1235.
            if (Double.IsInfinity(value) || Double.IsNaN(value)) {
                return 0.0;
            }
            return Math.Round(value, 4);
        }

        /// <summary>
        /// Sends one native removal per point, for both eyes, with the coordinates narrowed to
        /// float and a fixed 0.01f as the last argument. A COM failure stops the loop, so points
        /// before the failing one stay removed.
        /// </summary>
        public void RemoveCalibrationPoints(Point2D[] calibPoints) {
            if (calibPoints == null) {
                throw new ArgumentNullException("calibPoints");
            }

            try {
                foreach (var point in calibPoints) {
                    var x = (float)point.X;
                    var y = (float)point.Y;
                    _apartment.InnerObject.RemoveCalibrationPoints(DranemexEye.DranemexEye_Both, x, y, 0.01f);
                }
            }
            catch (COMException ex) {
                throw new DranemexException("Internal error, see InnerException for details", ex);
            }
        }

        #endregion

        #region Events

        public event EventHandler<DranemexGazeDataEventArgs> GazeData;

        public event EventHandler<DranemexGazeDataEventArgs> CalibGazeData;

        public event EventHandler<EventArgs> TrackingStarted;

        public event EventHandler<EventArgs> TrackingStopped;

        public event EventHandler<DranemexConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Error is raised both for unhandled apartment exceptions and for tracking that stops with
        /// a nonzero result.
        /// </summary>
        public event EventHandler<DranemexErrorEventArgs> Error;

        #endregion

        #region Dispose object

        /// <summary>
        /// Disposes the specified disposable.
        /// </summary>
        public void Dispose() {
            // Finalization is suppressed after managed cleanup, so the finalizer's Dispose(false)
            // path runs only when Dispose was never called.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        private void OnTrackingStarted() {
            TrackingStarted.Fire(this, EventArgs.Empty);
        }

        /// <summary>
        /// TrackingStopped is always raised first. A result of 0 ends there; otherwise Error
        /// follows, with ConnectionLost for -2147220990 and InternalError for any other value.
        /// </summary>
        private void OnTrackingStopped(int hr) {
            TrackingStopped.Fire(this, EventArgs.Empty);

            // Check if done with error
            if (hr == 0) {
                return;
            }

            var descriptor = hr == -2147220990
                ? DranemexErrorDescriptor.ConnectionLost
                : DranemexErrorDescriptor.InternalError;
            Error.Fire(this, new DranemexErrorEventArgs(descriptor));
        }

        private void OnGazeData(ref DranemexGazeData gazeData) {
            // The native struct is copied into a Dranemex2GazeData even when no handler is
            // subscribed.
            var args = new Dranemex2GazeData(ref gazeData);
            if (GazeData != null) {
                GazeData(this, new DranemexGazeDataEventArgs(args));
            }
        }
        #endregion

        ~Dranemex2Proxy() {
            Dispose(false);
        }

        public bool IsConnected {
            // Short-circuits to false when there is no apartment or no client, so reading it never
            // reaches a null COM reference.
            get { return _apartment != null && _apartment.InnerObject != null && _apartment.InnerObject.IsConnected; }
        }

        /// <summary>
        /// Both remote wake methods are empty.
        /// </summary>
        public void ActivateRemoteWake() { }

        public void DeactivateRemoteWake() { }
    }
}
