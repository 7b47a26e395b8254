using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking {
    /// <summary>
    ///   Provides an auto-calibration procedure. The auto-calibration procedure samples gaze data for several targets
    ///   on the screen while instructing a user to look at each point in turn. The procedure allows both automatic as well
    ///   as manual step mode.
    /// </summary>
    /// <remarks>
    ///   This is not a synchronous procedure, meaning that all methods, unless otherwise specified, return 
    ///   instantaneously. In order to activate a process step, cause an event or similar in your application and
    ///   then invoke the appropriate method. 
    /// 
    ///   All events are raised from a thread. This means that proper care has to be taken when interacting with UI 
    ///   applications. This is particularly the case with the ProcessPoint event as invoking the Step() method from this event 
    ///   will cause the process to freeze.
    /// </remarks>
    public class DranemexCalibProc : IDranemexCalibProc, IDranemexCalibProcEvents {
        /// <summary>
        ///   Internal state of the calibration proc state machinery.
        /// </summary>
        private enum InternalState {
            /// <summary>
            ///   Starting state.
            /// </summary>
            Starting,

            /// <summary>
            ///   Started state.
            /// </summary>
            Started,

            /// <summary>
            ///   Move to point state.
            /// </summary>
            MoveToPoint,

            /// <summary>
            ///   Move to point completed state.
            /// </summary>
            MoveToPointCompleted,

            /// <summary>
            ///   Activate stimuli state.
            /// </summary>
            ActivateStimuli,

            /// <summary>
            ///   Process point state.
            /// </summary>
            ProcessPoint,

            /// <summary>
            ///   Process point completed state.
            /// </summary>
            ProcessPointCompleted,

            /// <summary>
            ///   Deactivate stimuli state.
            /// </summary>
            DeactivateStimuli,

            /// <summary>
            ///   Completing state.
            /// </summary>
            Completing,

            /// <summary>
            ///   Completed state.
            /// </summary>
            Completed
        }

        private readonly BlockingQueue<object> _stepQueue;
        private readonly ReaderWriterLockSlim _isCalibratingLock;
        private readonly ReaderWriterLockSlim _isRecalibrationLock;
        private readonly ReaderWriterLockSlim _internalStateLock;
        private readonly ReaderWriterLockSlim _isDisposedLock;
        private readonly ReaderWriterLockSlim _isStoppedLock;
        private readonly List<Point2D> _calibPoints;
        private readonly List<Point2D> _improvePoints;
        private IDranemexClient _client;

        private bool _isCalibrating, _isDisposed, _isStopped, _useManualStep, _isRecalibration, _randomizePoints;
        private InternalState _internalState;
        private Thread _procThread;
        private IDranemexCalibData _result;

        /// <summary>
        ///   Creates an instance of the DranemexCalibProc class.
        /// </summary>
        public DranemexCalibProc() : this((IDranemexClient) null) {
        }

        /// <summary>
        ///   Creates an instance of the DranemexCalibProc class with a client.
        /// </summary>
        /// <param name="client">The client to use in the calibration procedure.</param>
        public DranemexCalibProc(IDranemexClient client) {
            DranemexClient = client;
            TimeBeforeSampleStart = TimeSpan.FromMilliseconds(600.0);
            _stepQueue = new BlockingQueue<object>();
            _isCalibratingLock = new ReaderWriterLockSlim();
            _isRecalibrationLock = new ReaderWriterLockSlim();
            _internalStateLock = new ReaderWriterLockSlim();
            _isDisposedLock = new ReaderWriterLockSlim();
            _isStoppedLock = new ReaderWriterLockSlim();
            _calibPoints = new List<Point2D>();
            _improvePoints = new List<Point2D>();
            _randomizePoints = true;
        }

        #region IDranemexCalibProc methods

        public IDranemexClient DranemexClient {
            get { return _client; }

            set {
                if (_client != null) {
                    // Unregister handlers (not used but just to be on the safe side)
                    _client.CalibGazeData -= OnCalibGazeData;
                    _client.ConnectionStateChanged -= OnConnectionStateChanged;
                }

                _client = value;

                if (_client == null) return;
                _client.CalibGazeData += OnCalibGazeData;
                _client.ConnectionStateChanged += OnConnectionStateChanged;
            }
        }

        /// <summary>
        ///   Sets the calibration points to be used by the procedure. The points is activated in the order they are
        ///   specified in the array.<br />
        ///   Calls to SetCalibPoints and SetRecalibPoints are mutually exclusive. Only one of them may be called.
        /// </summary>
        /// <param name="points">The calibration points</param>
        public void SetCalibPoints(Point2D[] points) {
            ThrowIfDisposed();
            ThrowIfNull(points, "points");
            ThrowIfCalibrating();
            ThrowIfInvalidCalibrationPoints(points);
            _calibPoints.Clear();
            _improvePoints.Clear();
            _calibPoints.AddRange(points);
        }

        /// <summary>
        ///   Sets the recalibration points to be used by the procedure. The points is activated in the order they are
        ///   specified in the array.<br />
        ///   The <paramref name="points"/> must be a subset of the already set calibration points. Use
        ///   the SetCalibPoints method to specify the calibration points.<br />
        ///   Calls to SetCalibPoints and SetRecalibPoints are mutually exclusive. Only one of them may be called.
        /// </summary>
        /// <param name="points">The recalibration points</param>
        public void SetRecalibPoints(Point2D[] points) {
            ThrowIfDisposed();
            ThrowIfNull(points, "points");
            ThrowIfCalibrating();
            ThrowIfInvalidCalibrationPoints(points);
            ThrowIfInvalidRecalibrationPoints(_calibPoints, points);
            _improvePoints.Clear();
            _improvePoints.AddRange(points);
        }

        /// <summary>
        ///   Time to wait before starting to take gaze samples after a stimuli point has become active.
        /// </summary>
        public TimeSpan TimeBeforeSampleStart { get; set; }

        public bool RandomizePoints {
            get {
                ThrowIfDisposed();
                return _randomizePoints;
            }

            set {
                ThrowIfDisposed();
                ThrowIfCalibrating();
                _randomizePoints = value;
            }
        }

        /// <summary>
        ///   Starts the calibration procedure. If a full client is available, data is sampled while this method
        ///   performs that duty. If a simple client is used the caller is responsible for collecting data points.
        ///   DataLeftEye and DataRightEye will be empty in the latter case. Both monocular and binocular data is
        ///   is collected and assigned as binocular data each sampled point contains both a left and right eye
        ///   sample, should both eyes been visible, otherwise one eye has a eye state set to invalid.
        /// </summary>
        /// <param name="isRecalibration">True if recalibration should be performed.</param>
        public void Start(bool isRecalibration) {
            ThrowIfDisposed();
            ThrowIfCalibrating();
            ThrowIfNull(DranemexClient, "DranemexClient");
            if (!(isRecalibration && _improvePoints.Count > 0 || !isRecalibration && _calibPoints.Count > 0)) {
                throw new InvalidOperationException("No target points specified for calibration procedure");
            }

            IsStopped = false;
            IsCalibrating = true;
            IsRecalibration = isRecalibration;

            try {
                _stepQueue.Clear();
                _procThread = new Thread(CalibProc);
                _procThread.SetApartmentState(ApartmentState.STA);
                _procThread.Start();
            }
            catch (Exception) {
                IsCalibrating = false;
                IsRecalibration = false;
                throw;
            }
        }

        /// <summary>
        ///   Stops the active calibration procedure.
        /// </summary>
        public void Stop() {
            ThrowIfDisposed();
            if (!IsCalibrating) {
                // No calibration is active
                return;
            }

            IsStopped = true;
            Step();
        }

        /// <summary>
        ///   True if the calibration procedure is currently running.
        /// </summary>
        public bool IsCalibrating {
            get {
                ThrowIfDisposed();
                try {
                    _isCalibratingLock.EnterReadLock();
                    return _isCalibrating;
                }
                finally {
                    _isCalibratingLock.ExitReadLock();
                }
            }

            private set {
                try {
                    _isCalibratingLock.EnterWriteLock();
                    _isCalibrating = value;
                }
                finally {
                    _isCalibratingLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        ///   True if a recalibration is currently running.
        /// </summary>
        public bool IsRecalibration {
            get {
                ThrowIfDisposed();
                try {
                    _isRecalibrationLock.EnterReadLock();
                    return _isRecalibration;
                }
                finally {
                    _isRecalibrationLock.ExitReadLock();
                }
            }

            private set {
                try {
                    _isRecalibrationLock.EnterWriteLock();
                    _isRecalibration = value;
                }
                finally {
                    _isRecalibrationLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        ///   True if procedure is about to be stopped.
        /// </summary>
        public bool IsStopped {
            get {
                ThrowIfDisposed();
                try {
                    _isStoppedLock.EnterReadLock();
                    return _isStopped;
                }
                finally {
                    _isStoppedLock.ExitReadLock();
                }
            }

            private set {
                try {
                    _isStoppedLock.EnterWriteLock();
                    _isStopped = value;
                }
                finally {
                    _isStoppedLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        ///   If in UseManualStep mode calling this method causes the next step in the calibration procedure to execute.
        ///   When execution completes a relevant event is invoked.
        /// </summary>
        public void Step() {
            ThrowIfDisposed();
            if (UseManualStep) {
                _stepQueue.Enqueue(null);
            }
        }

        /// <summary>
        ///   True if the calibration procedure is configured to use user initiated steps ("manual" mode). False if the
        ///   calibration procedure uses automatic steps.
        /// </summary>
        /// <remarks>
        ///   This property can not be set while IsCalibrating property returns true.
        /// </remarks>
        /// <seealso cref="IsCalibrating" />
        /// <exception cref="T:System.InvalidOperationException">
        ///   if set while IsCalibrating property returns true
        /// </exception>
        public bool UseManualStep {
            get {
                ThrowIfDisposed();
                return _useManualStep;
            }

            set {
                ThrowIfDisposed();
                ThrowIfCalibrating();
                _useManualStep = value;
            }
        }

        /// <summary>
        ///   Gets the result of the calibration procedure, as calibration data.
        /// </summary>
        /// <returns>Calibration data with sampled calibration points.</returns>
        public IDranemexCalibData GetResult() {
            ThrowIfDisposed();
            ThrowIfCalibrating();
            return _result;
        }

        #endregion

        #region Events

        /// <summary>
        ///   Raised when the procedure is starting.
        /// </summary>
        public event EventHandler<EventArgs> Starting;

        /// <summary>
        ///   Raised when the procedure has been successfully started.
        /// </summary>
        public event EventHandler<EventArgs> Started;

        /// <summary>
        ///   Raised when the application should move to the next target point.
        /// </summary>
        public event EventHandler<DranemexCalibPointEventArgs> MoveToPoint;

        /// <summary>
        ///   Raised when the application has moved to the next target point.
        /// </summary>
        public event EventHandler<DranemexCalibPointEventArgs> MoveToPointCompleted;

        /// <summary>
        ///   Raised when the application should activate the target stimulus on the current point.
        /// </summary>
        public event EventHandler<EventArgs> ActivateStimuli;

        /// <summary>
        ///   Raised when the application should start the sampling procedure.
        /// </summary>
        public event EventHandler<DranemexCalibPointEventArgs> ProcessPoint;

        /// <summary>
        ///   Raised when the sampling procedure has completed.
        /// </summary>
        public event EventHandler<DranemexCalibPointEventArgs> ProcessPointCompleted;

        /// <summary>
        ///   Raised when the application should deactivate the target stimulus on the current point.
        /// </summary>
        public event EventHandler<EventArgs> DeactivateStimuli;

        /// <summary>
        ///   Raised when the entire procedure is completing. If sampling is completed this event is raised.
        /// </summary>
        public event EventHandler<DranemexCalibProcCompletedEventArgs> Completing;

        /// <summary>
        ///   Raised when the entire procedure is completed.
        /// </summary>
        public event EventHandler<DranemexCalibProcCompletedEventArgs> Completed;

        /// <summary>
        ///   Raised when new gaze data arrives.
        /// </summary>
        public event EventHandler<DranemexGazeDataEventArgs> CalibGazeData;

        /// <summary>
        /// Raised when the <see cref="IDranemexClient.ClientState"/> has changed
        /// </summary>
        public event EventHandler<DranemexConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        ///   Raised when an error occurs in the calibrator.
        /// </summary>
        public event EventHandler<DranemexErrorEventArgs> Error;

        #endregion

        #region IDisposable implementation

        /// <summary>
        ///   Disposes of this instance of the procedure.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///   True if this object instance has been disposed of.
        /// </summary>
        public bool IsDisposed {
            get {
                try {
                    _isDisposedLock.EnterReadLock();
                    return _isDisposed;
                }
                finally {
                    _isDisposedLock.ExitReadLock();
                }
            }

            private set {
                try {
                    _isDisposedLock.EnterWriteLock();
                    _isDisposed = value;
                }
                finally {
                    _isDisposedLock.ExitWriteLock();
                }
            }
        }

        #endregion

        #region State processor methods

        // For each of these methods make very sure that any input on ref 
        // parameters are handled correctly. This includes error handling 
        // (should probably throw an exception). We can not decide what 
        // error handling is appropriate here. Instead make sure that a 
        // derived class has enough information to perform the required 
        // error handling.

        /// <summary>
        ///   Called when starting the procedure.
        /// </summary>
        protected virtual void StartingState() {
            DranemexClient.EnterCalibrationContext(IsRecalibration);
            if (IsRecalibration) {
                DranemexClient.RemoveCalibrationPoints(_improvePoints.ToArray());
            }
            DranemexClient.StartTracking();
        }

        /// <summary>
        ///   Called once the procedure has been started.
        /// </summary>
        protected virtual void StartedState() {}

        /// <summary>
        ///   Called before the MoveToPoint event has been raised.
        /// </summary>
        protected virtual void MoveToPointState() {}

        /// <summary>
        ///   Called after the MoveToPoint event is completed.
        /// </summary>
        protected virtual void MoveToPointCompletedState() {}

        /// <summary>
        ///   Called before the ActivateStimuli event has been raised.
        /// </summary>
        protected virtual void ActivateStimuliState() {}

        /// <summary>
        ///   Called before the ProcessPoint event has been raised.
        /// </summary>
        /// <param name="targetPoint">The current target point</param>
        protected virtual void ProcessPointState(Point2D targetPoint) {
            try {
                // Stop tracking so that we dont't collect a lot of data
                // Stopping tracking might fail on a queue/replay client
                DranemexClient.StopTracking();
            }
            catch (DranemexException) {}
            DranemexClient.ProcessCalibrationPoint(targetPoint);
            DranemexClient.StartTracking();
        }

        /// <summary>
        ///   Called after the ProcessPoint event is completed.
        /// </summary>
        /// <param name="targetPoint">The current target point</param>
        protected virtual void ProcessPointCompletedState(Point2D targetPoint) {}

        /// <summary>
        ///   Called before the DeactivateStimuli event has been raised.
        /// </summary>
        protected virtual void DeactivateStimuliState() {}

        /// <summary>
        ///   Called in the Completing state, before to raising the Completing event.
        /// </summary>
        /// <param name="targetPoints">The targetPoints of the calibration procedure. Same value as passed to SetCalibPoints.</param>
        /// <param name="error">Error code reported by the calibration procedure.</param>
        /// <param name="isStopped">True if Stop was called before the procedure completed.</param>
        protected virtual void CompletingState(ref DranemexErrorDescriptor error, bool isStopped, Point2D[] targetPoints) {
            try {
                try {
                    if (error == DranemexErrorDescriptor.NoError && !isStopped) {
                        // Stop tracking so that we don't collect a lot of data for non-calibration points
                        DranemexClient.StopTracking();
                        DranemexClient.ComputeCalibration();
                    }
                }
                catch (DranemexException e) {
                    error = e.Error;
                }

                if (error == DranemexErrorDescriptor.NoError && !isStopped) {
                    IDranemexCalibData calibdata = DranemexClient.GetCalibrationData();
                    foreach (Point2D point in _calibPoints) {
                        // Ensure all screen points are present
                        if (!calibdata.TargetPoints.Contains(point)) {
                            calibdata.TargetPoints.Add(point);
                        }
                        if (!calibdata.DataLeftEye.ContainsKey(point)) {
                            calibdata.DataLeftEye.Add(point, new List<Point2D>());
                        }
                        if (!calibdata.DataRightEye.ContainsKey(point)) {
                            calibdata.DataRightEye.Add(point, new List<Point2D>());
                        }
                    }

                    _result = calibdata;
                }
            }
            finally {
                DranemexClient.ExitCalibrationContext();
            }
        }

        /// <summary>
        ///   Called once the procedure is completed.
        /// </summary>
        protected virtual void CompletedState() { }

        #endregion

        /// <summary>
        ///   Disposes of the DranemexCalibProc instance.
        /// </summary>
        /// <param name="disposing">If false this method is called from a finalizer thread.</param>
        protected virtual void Dispose(bool disposing) {
            if (_isDisposed) {
                return;
            }

            IsDisposed = true;

            try {
                if (disposing) {
                    _stepQueue.Dispose();
                    _isCalibratingLock.Dispose();
                    _isRecalibrationLock.Dispose();
                    _internalStateLock.Dispose();
                    _isDisposedLock.Dispose();
                    _isStoppedLock.Dispose();
                }
            }
            catch {}
        }

        private void CalibProc() {
            bool isTracking = false;
            int sampleIndex = 0;
            var error = DranemexErrorDescriptor.NoError;
            var points = new List<Point2D>();
            State = InternalState.Starting;

            while (true) {
                try {
                    if (UseManualStep && error == DranemexErrorDescriptor.NoError) {
                        if (State == InternalState.MoveToPoint || State == InternalState.ActivateStimuli) {
                            // Wait for Step command
                            _stepQueue.Dequeue();
                        }
                    }

                    if (IsStopped && State != InternalState.Completed) {
                        State = InternalState.Completing;
                    }

                    if (IsDisposed) {
                        // We have been disposed, break to abort
                        break;
                    }

                    switch (State) {
                        case InternalState.Starting:
                            // Check tracker state
                            isTracking = DranemexClient.IsTracking;

                            // Notify clients
                            if (Starting != null) Starting(this, EventArgs.Empty);

                            // Stop tracking so that we don't collect a lot of data
                            try {
                                DranemexClient.StopTracking();
                            }
                            catch (DranemexException) {}

                            points = IsRecalibration ? _improvePoints : _calibPoints;
                            if (RandomizePoints) {
                                points = RandomizeList(points);
                            }

                            // Prepare calibration procedure
                            StartingState();

                            State = InternalState.Started;
                            break;

                        case InternalState.Started:
                            // Notify clients
                            if (Started != null) Started(this, EventArgs.Empty);
                            StartedState();
                            State = InternalState.MoveToPoint;
                            break;

                        case InternalState.MoveToPoint:
                            if (sampleIndex < points.Count) {
                                var eventArgs = new DranemexCalibPointEventArgs(points[sampleIndex]);

                                // Notify clients
                                if (MoveToPoint != null) MoveToPoint(this, eventArgs);
                                MoveToPointState();
                                State = InternalState.MoveToPointCompleted;
                            }
                            else {
                                State = InternalState.Completing;
                            }

                            break;

                        case InternalState.MoveToPointCompleted:
                            {
                                var eventArgs = new DranemexCalibPointEventArgs(points[sampleIndex]);

                                // Notify clients
                                if (MoveToPointCompleted != null) MoveToPointCompleted(this, eventArgs);
                                MoveToPointCompletedState();
                                State = InternalState.ActivateStimuli;
                                break;
                            }

                        case InternalState.ActivateStimuli:
                            // Notify clients
                            if (ActivateStimuli != null) ActivateStimuli(this, EventArgs.Empty);

                            if (TimeBeforeSampleStart > TimeSpan.Zero) {
                                Thread.Sleep(TimeBeforeSampleStart);
                            }
                            ActivateStimuliState();
                            State = InternalState.ProcessPoint;
                            break;

                        case InternalState.ProcessPoint:
                            {
                                var currentPoint = points[sampleIndex];
                                var eventArgs = new DranemexCalibPointEventArgs(currentPoint);

                                // Notify clients
                                if (ProcessPoint != null) ProcessPoint(this, eventArgs);
                                ProcessPointState(currentPoint);
                                State = InternalState.ProcessPointCompleted;
                                break;
                            }

                        case InternalState.ProcessPointCompleted:
                            {
                                var currentPoint = points[sampleIndex];
                                var eventArgs = new DranemexCalibPointEventArgs(currentPoint);
                                // Notify clients
                                if (ProcessPointCompleted != null) ProcessPointCompleted(this, eventArgs);
                                ProcessPointCompletedState(currentPoint);
                                State = InternalState.DeactivateStimuli;
                                break;
                            }

                        case InternalState.DeactivateStimuli:
                            // Notify clients
                            if (DeactivateStimuli != null) DeactivateStimuli(this, EventArgs.Empty);
                            ++sampleIndex;
                            DeactivateStimuliState();
                            State = InternalState.MoveToPoint;
                            break;

                        case InternalState.Completing:
                            {
                                var eventArgs = new DranemexCalibProcCompletedEventArgs(error == DranemexErrorDescriptor.NoError && !IsStopped, IsStopped, error);

                                try {
                                    if (Completing != null) Completing(this, eventArgs);
                                    CompletingState(ref error, IsStopped, points.ToArray());
                                }
                                catch (Exception e) {
                                    var eventArgs2 = new DranemexErrorEventArgs(DranemexErrorDescriptor.InternalError, new DranemexException("Error in completing state", e));
                                    OnError(this, eventArgs2);
                                    error = eventArgs2.ErrorDescriptor;
                                }

                                State = InternalState.Completed;
                                break;
                            }

                        case InternalState.Completed:
                            {
                                var eventArgs = new DranemexCalibProcCompletedEventArgs(error == DranemexErrorDescriptor.NoError && !IsStopped, IsStopped, error);

                                // Invoke correct nested state
                                try {
                                    CompletedState();
                                }
                                catch (Exception e) {
                                    var eventArgs2 = new DranemexErrorEventArgs(DranemexErrorDescriptor.InternalError, new DranemexException("Error in completed state", e));
                                    OnError(this, eventArgs2);
                                    eventArgs.Error = eventArgs2.ErrorDescriptor;
                                    eventArgs.IsSuccessful = false;
                                }

                                // Restore tacking state
                                try {
                                    if (isTracking) {
                                        DranemexClient.StartTracking();
                                    }
                                    else {
                                        DranemexClient.StopTracking();
                                    }
                                }
                                catch (DranemexException e) {
                                    if (!eventArgs.IsStopped) {
                                        var eventArgs2 = new DranemexErrorEventArgs(DranemexErrorDescriptor.InternalError, new DranemexException("Error in completed state, tracking restore", e));
                                        OnError(this, eventArgs2);
                                        eventArgs.Error = eventArgs2.ErrorDescriptor;
                                        eventArgs.IsSuccessful = false;
                                    }
                                }

                                // We have completed
                                IsCalibrating = false;
                                EventHelper.Fire(Completed, this, eventArgs);
                                // This is it, process has ended
                                return;
                            }
                    }
                }
                catch (Exception e) {
                    if (_isDisposed) {
                        // We have been disposed, break to abort
                        break;
                    }
                    // Handle any internal errors by forwarding a DranemexException of
                    // type InternalError to any subscribers, and stopping the calibration process
                    var description = string.Format("Internal error in calibration state \"{0}\"", State);
                    var eventArgs = new DranemexErrorEventArgs(DranemexErrorDescriptor.InternalError, new DranemexException(description, e));
                    OnError(this, eventArgs);
                    error = DranemexErrorDescriptor.InternalError;
                    State = InternalState.Completing;
                }
            }
        }

        private InternalState State {
            get {
                try {
                    _internalStateLock.EnterReadLock();
                    return _internalState;
                }
                finally {
                    _internalStateLock.ExitReadLock();
                }
            }

            set {
                try {
                    _internalStateLock.EnterWriteLock();
                    _internalState = value;
                }
                finally {
                    _internalStateLock.ExitWriteLock();
                }
            }
        }

        // Returns a shuffled copy of the list
        public static List<T> RandomizeList<T>(List<T> input) {
            var inputCopy = new List<T>(input);
            var output = new List<T>();
            var r = new Random();
            while (inputCopy.Count > 0) {
                var next = r.Next(0, inputCopy.Count);
                output.Add(inputCopy[next]);
                inputCopy.RemoveAt(next);
            }
            return output;
        }

        private void OnCalibGazeData(object sender, DranemexGazeDataEventArgs e) {
            EventHelper.Fire(CalibGazeData, this, e);
        }

        private void OnConnectionStateChanged(object sender, DranemexConnectionStateChangedEventArgs e)
        {
            EventHelper.Fire(ConnectionStateChanged, this, e);
        }

        private void OnError(object sender, DranemexErrorEventArgs e) {
            EventHelper.Fire(Error, this, e);
        }

        private void ThrowIfDisposed() {
            if (IsDisposed) {
                throw new ObjectDisposedException("DranemexCalibrator");
            }
        }

        private static void ThrowIfNull(object @object, string paramName) {
            if (@object == null) {
                throw new ArgumentNullException(paramName);
            }
        }

        private void ThrowIfCalibrating() {
            if (IsCalibrating) {
                throw new InvalidOperationException("Operation not allowed, currently performing calibration.");
            }
        }

        private static void ThrowIfInvalidCalibrationPoints(IEnumerable<Point2D> points) {
            foreach (var point in points) {
                if (!(0.0 <= point.X && point.X <= 1.0 && 0.0 <= point.Y && point.Y <= 1.0)) {
                    throw new ArgumentException("Invalid calibration point values");
                }
            }
        }

        private static void ThrowIfInvalidRecalibrationPoints(IEnumerable<Point2D> calibPoints, IEnumerable<Point2D> recalibPoints) {
            // Because we use LINQ we need to convert the source to a collection untill it is iterated, e.g. we can't 
            // simply declare IEnumerable type since that would trigger multiple enumeration and the value of the variable
            // would be lazy iterated (i.e. each usage of variable would give back different results).
            // Either we use ToList to create a list or we use a simple counter to count the number of source objects.
            // A counter is used since the actual items are not needed.
            int count = 0;
            foreach (var temp in recalibPoints) {
                var point = temp;
                if (calibPoints.Any(p => p.DistanceTo(point) < 0.0001)) {
                    count++;
                }
            }
            if (count != recalibPoints.Count()) {
                throw new ArgumentException("Invalid recalibration points, recalib point(s) does not match calibration points");
            }
        }

        /// <summary>
        ///   Finalizer.
        /// </summary>
        ~DranemexCalibProc() {
            Dispose(false);
        }
    }

    /// <summary>
    ///   Event arguments used in ProcessPoint and ProcessPointCompleted events.
    /// </summary>
    /// <remarks>
    ///   This class is only used internally. It does not contain any information except the
    ///   coordinate of the target point about which the events were raised.
    /// </remarks>
    public sealed class DranemexCalibPointEventArgs : EventArgs {
        /// <summary>
        ///   Creates an instance of this class.
        /// </summary>
        /// <param name="point">The target calibration point (in normalized coordinates)</param>
        public DranemexCalibPointEventArgs(Point2D point) {
            Point = point;
        }

        /// <summary>
        ///   Provides the target calibration point (in normalized coordinates).
        /// </summary>
        public Point2D Point { get; private set; }
    }

    /// <summary>
    ///   Event arguments for the Completed event.
    /// </summary>
    public sealed class DranemexCalibProcCompletedEventArgs : EventArgs {
        /// <summary>
        ///   Creates an instance of this class.
        /// </summary>
        /// <param name="isSuccessful">True if the procedure completed successfully.</param>
        /// <param name="isStopped">True if the procedure was stopped before completing.</param>
        /// <param name="error">Error reported by the procedure</param>
        public DranemexCalibProcCompletedEventArgs(bool isSuccessful, bool isStopped, DranemexErrorDescriptor error) {
            IsSuccessful = isSuccessful;
            IsStopped = isStopped;
            Error = error;
        }

        /// <summary>
        ///   True if the procedure completed successfully.
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        ///   True if the procedure was stopped before completing.
        /// </summary>
        public bool IsStopped { get; set; }

        /// <summary>
        ///   If IsSuccessful and IsStopped are both false this value indicates the cause of error.
        /// </summary>
        public DranemexErrorDescriptor Error { get; set; }
    }
}
