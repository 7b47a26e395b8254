using System;
using System.ComponentModel;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using Tobii.EyeTracking.Common;
using Tobii.EyeTracking.Utilities;

namespace Tobii.EyeTracking
{
    public sealed class DranemexClient : IDranemexClient, IDranemexClientOperations, IDranemexClientEvents, IDranemexCalibClientOperations, IDranemexCalibClientEvents, IDisposable
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="proxy"> Proxy to communicate over</param>
        public DranemexClient(IDranemexProxy proxy)
        {
            _proxy = proxy;
            _proxy.GazeData += OnGazeData;
            _proxy.CalibGazeData += OnCalibGazeData;
            _proxy.TrackingStarted += OnTrackingStarted;
            _proxy.TrackingStopped += OnTrackingStopped;
            _proxy.Error += OnError;
        }

        /// <summary>
        /// The Host name of the Dranemex Component in use for this connection
        /// </summary>
        public DranemexHostName HostName
        {
            private set
            {
                try
                {
                    _hostNameLock.EnterWriteLock();
                    _hostName = value;
                }
                finally
                {
                    _hostNameLock.ExitWriteLock();
                }
            }
            get
            {
                try
                {
                    _hostNameLock.EnterReadLock();
                    return _hostName;
                }
                finally
                {
                    _hostNameLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Async, start connection to Dranemex component located at a host
        /// </summary>
        /// <param name="hostName"> Name of computer host to connect to </param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginConnect(DranemexHostName hostName, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            HostName = (DranemexHostName)hostName.Clone();

            Action<DranemexHostName> asyncCall = i =>
            {
                _proxy.Connect(HostName);
            };
            return asyncCall.BeginInvoke(hostName, callback, @object);
        }

        /// <summary>
        /// Async, end connection to Dranemex component located at a host
        /// </summary>
        /// <param name="asyncResult"> Async result object as return value from BeginConnect </param>
        public void EndConnect(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<DranemexHostName>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
            IsConnected = _proxy.IsConnected;
            EventHelper.Fire(ConnectionStateChanged, this, new DranemexConnectionStateChangedEventArgs(HostName, IsConnected));
        }

        /// <summary>
        /// Sync, connects to the Dranemex component located on host.
        /// </summary>
        /// <param name="hostName"> Name of computer host to connect to </param>
        public void Connect(DranemexHostName hostName)
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginConnect(hostName, null, null);
            EndConnect(asyncResult);
        }

        /// <summary>
        /// Async, start disconnection to current Dranemex component
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginDisconnect(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action asyncCall = () =>
                {
                    _proxy.Disconnect();
                };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end disconnection to current Dranemex component
        /// </summary>
        /// <param name="asyncResult"> Async result object as return value from BeginDisconnect </param>
        public void EndDisconnect(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action) result.AsyncDelegate;

            try
            {
                anyAsyncCall.EndInvoke(asyncResult);
            }
            finally
            {
                if (IsTracking)
                {
                    OnTrackingStopped(this, EventArgs.Empty);
                }

                IsConnected = false;
                EventHelper.Fire(ConnectionStateChanged, this, new DranemexConnectionStateChangedEventArgs(HostName, false));
            }
        }

        /// <summary>
        /// Sync, disconnects the Dranemex component
        /// </summary>
        public void Disconnect()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginDisconnect(null, null);
            EndDisconnect(asyncResult);
        }


        /// <summary>
        /// The connected state
        /// </summary>
        public bool IsConnected
        {
            private set
            {
                ThrowIfDisposed();

                try
                {
                    _isConnectedLock.EnterWriteLock();
                    _isConnected = value;
                }
                finally
                {
                    _isConnectedLock.ExitWriteLock();
                }
            }

            get
            {
                ThrowIfDisposed();

                try
                {
                    _isConnectedLock.EnterReadLock();
                    return _isConnected;
                }
                finally
                {
                    _isConnectedLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Async, start query of the PPU information for authorization
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginGetPpuInfo(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Func<DranemexPpuInfo> asyncCall = () =>
            {
                return _proxy.GetPpuInfo();
            };
            return asyncCall.BeginInvoke(callback, @object);
        }

        /// <summary>
        /// Async, end query of the PPU information for authorization
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginGetPPUInfo method</param>
        public DranemexPpuInfo EndGetPpuInfo(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Func<DranemexPpuInfo>) result.AsyncDelegate;
            return anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Sync, query the PPU information for authorization
        /// </summary>
        public DranemexPpuInfo GetPpuInfo()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginGetPpuInfo(null, null);
            return EndGetPpuInfo(asyncResult);
        }

        /// <summary>
        /// Async, start connected instance authorization
        /// </summary>
        /// <param name="ppuInfo">PPU Info from the provider</param>
        /// <param name="key">Authorization key from proxy</param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginAuthorize(DranemexPpuInfo ppuInfo, string key, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<DranemexPpuInfo, string> asyncCall = (i, k) =>
                {
                    _proxy.Authorize(i, k);
                };
            return asyncCall.BeginInvoke(ppuInfo, key, callback, @object);
        }

        /// <summary>
        /// Async, end connected instance authorization
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginAuthorize method</param>
        public void EndAuthorize(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<DranemexPpuInfo, string>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Sync, do Authorization, two step process as of now;
        /// </summary>
        /// <param name="ppuInfo"> PpuInfo result from the function GetPpuInfo</param>
        /// <param name="key">  The License Service KEY string </param>
        public void Authorize(DranemexPpuInfo ppuInfo, string key)
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginAuthorize(ppuInfo, key, null, null);
            EndAuthorize(asyncResult);
        }

        /// <summary>
        /// Async, Start query of current GazeDataDelivery mode
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginGetGazeDataDelivery(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();

            Func<DranemexGazeDataDeliveryMode> asyncCall = () =>
                {
                    return _proxy.GazeDataDelivery;
                };
            return asyncCall.BeginInvoke(callback, @object);
        }

        /// <summary>
        /// Async, End query of current GazeDataDelivery mode
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginGetGazeDataDelivery method</param>
        public DranemexGazeDataDeliveryMode EndGetGazeDataDelivery(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Func<DranemexGazeDataDeliveryMode>) result.AsyncDelegate;
            return anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Async, start set GazeDataDelivery mode
        /// </summary>
        /// <param name="mode">GazeDataDelivery Mode, Batch or Fixed Rate</param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginSetGazeDataDelivery(DranemexGazeDataDeliveryMode mode, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<DranemexGazeDataDeliveryMode> asyncCall = m =>
                {
                    _proxy.GazeDataDelivery = m;
                };
            return asyncCall.BeginInvoke(mode, callback, @object);
        }

        /// <summary>
        /// Async, end set GazeDataDelivery mode
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginSetGazeDataDelivery method</param>
        public void EndSetGazeDataDelivery(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<DranemexGazeDataDeliveryMode>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// GazeDataDelivery Mode property,
        /// there are both sync and async processing in this interface
        /// </summary>
        public DranemexGazeDataDeliveryMode GazeDataDelivery
        {
            set
            {
                ThrowIfDisposed();
                IAsyncResult asyncResult = BeginSetGazeDataDelivery(value, null, null);
                EndSetGazeDataDelivery(asyncResult);
            }

            get
            {
                ThrowIfDisposed();
                IAsyncResult asyncResult = BeginGetGazeDataDelivery(null, null);
                return EndGetGazeDataDelivery(asyncResult);
            }
        }

        /// <summary>
        /// Async, start query of serial Number
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginGetSerialNumber(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Func<string> asyncCall = () =>
                {
                    return _proxy.SerialNumber;
                };
            return asyncCall.BeginInvoke(callback, @object);
        }

        /// <summary>
        /// Async, End query of serial number
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginGetSerialNumber method</param>
        public string EndGetSerialNumber(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Func<string>) result.AsyncDelegate;
            return anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// The serial number, there are both sync and async processing in this interface
        /// </summary>
        public string SerialNumber
        {
            get
            {
                ThrowIfDisposed();
                IAsyncResult asyncResult = BeginGetSerialNumber(null, null);
                return EndGetSerialNumber(asyncResult);
            }
        }

        /// <summary>
        /// Async, start to query Model of eye tracker
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginGetModel(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Func<string> asyncCall = () =>
                {
                    return _proxy.Model;
                };
            return asyncCall.BeginInvoke(callback, @object);
        }

        /// <summary>
        /// Async, end query of Model of eye tracker
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginGetModel method</param>
        public string EndGetModel(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Func<string>) result.AsyncDelegate;
            return anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Model, there are both sync and async processing in this interface
        /// </summary>
        public string Model
        {
            get
            {
                ThrowIfDisposed();
                IAsyncResult asyncResult = BeginGetModel(null, null);
                return EndGetModel(asyncResult);
            }
        }

        /// <summary>
        /// Async, start to query the firmware version
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginGetFirmwareVersion(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Func<string> asyncCall = () =>
            {
                return _proxy.FirmwareVersion;
            };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end query of Firmware version
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginGetFirmwareVersion method</param>
        public string EndGetFirmwareVersion(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Func<string>) result.AsyncDelegate;
            return anyAsyncCall.EndInvoke(asyncResult);
        }


        /// <summary>
        ///  Firmware Version, there are both sync and async processing in this interface
        /// </summary>
        public string FirmwareVersion
        {
           get
            {
               ThrowIfDisposed();
               IAsyncResult asyncResult = BeginGetFirmwareVersion(null, null);
               return EndGetFirmwareVersion(asyncResult);
            }
        }


        /// <summary>
        /// Async, start to query the CalibPlane property
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginGetCalibPlane(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Func<DranemexCalibPlane> asyncCall = () =>
            {
                return _proxy.CalibPlane;
            };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end query of CalibPlane property
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginGetCalibPlane method</param>
        public DranemexCalibPlane EndGetCalibPlane(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Func<DranemexCalibPlane>) result.AsyncDelegate;
            return anyAsyncCall.EndInvoke(asyncResult);
        }


        /// <summary>
        /// Async, start to set the CalibPlane property
        /// </summary>
        /// <param name="calibPlane"> The calibration plane to set </param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginSetCalibPlane(DranemexCalibPlane calibPlane, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<DranemexCalibPlane> asyncCall = plane =>
                {
                    _proxy.CalibPlane = plane;
                };
            return asyncCall.BeginInvoke(calibPlane, callback, @object);
        }


        /// <summary>
        /// Async, end set calibPlan property
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginSetCalibPlane method</param>
        public void EndSetCalibPlane(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<DranemexCalibPlane>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// CalibPlane, there are both sync and async processing in this interface
        /// </summary>
        public DranemexCalibPlane CalibPlane
        {
            get
            {
                ThrowIfDisposed();
                IAsyncResult asyncResult = BeginGetCalibPlane(null, null);
                return EndGetCalibPlane(asyncResult);
            }

            set
            {
                ThrowIfDisposed();
                IAsyncResult asyncResult = BeginSetCalibPlane(value, null, null);
                EndSetCalibPlane(asyncResult);
            }
        }

        /// <summary>
        /// Async, start eye tracking
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginStartTracking(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action asyncCall = () =>
                {
                    _proxy.StartTracking();
                };
            return asyncCall.BeginInvoke(callback, @object);
        }

        /// <summary>
        /// Async, end start eye tracking
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginStartTracking method</param>
        public void EndStartTracking(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Sync, start eye tracking
        /// </summary>
        public void StartTracking()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginStartTracking(null, null);
            EndStartTracking(asyncResult);
        }

        /// <summary>
        /// Async, stop eye tracking
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginStopTracking(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action asyncCall = () =>
                {
                    _proxy.StopTracking();
                };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end stop eye tracking
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginStopTracking method</param>
        public void EndStopTracking(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            try
            {
                var result = (AsyncResult)asyncResult;
                var anyAsyncCall = (Action)result.AsyncDelegate;
                anyAsyncCall.EndInvoke(asyncResult);
            }
            catch (Exception)
            {
                IsTracking = false;
                EventHelper.Fire(TrackingStopped, this, EventArgs.Empty);
                throw;
            }           
        }


        /// <summary>
        /// Sync, stop eye tracking
        /// </summary>
        public void StopTracking()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginStopTracking(null, null);
            EndStopTracking(asyncResult);
        }


        /// <summary>
        /// IsTracking Property
        /// </summary>
        public bool IsTracking
        {
            private set
            {
                ThrowIfDisposed();

                try
                {
                    _isTrackingLock.EnterWriteLock();
                    _isTracking = value;
                }
                finally
                {
                    _isTrackingLock.ExitWriteLock();
                }
            }

            get
            {
                ThrowIfDisposed();

                try
                {
                    _isTrackingLock.EnterReadLock();
                    return _isTracking;
                }
                finally
                {
                    _isTrackingLock.ExitReadLock();
                }
            }
        }


        /// <summary>
        /// Sync, Activate Remote Wake
        /// </summary>
        public void ActivateRemoteWake()
        {
            ThrowIfDisposed();
            _proxy.ActivateRemoteWake();
        }


        /// <summary>
        /// Sync, Deactivate Remote Wake
        /// </summary>
        public void DeactivateRemoteWake()
        {
            ThrowIfDisposed();
            _proxy.DeactivateRemoteWake();
        }


        /// <summary>
        /// Async, calibration operation enters calibration context.   
        /// </summary>
        /// <param name="isRecalibration"> true for re-calib, false for normal context </param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginEnterCalibrationContext(bool isRecalibration, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<bool> asyncCall = recalib =>
                {
                    _proxy.EnterCalibrationContext(recalib);
                };
            return asyncCall.BeginInvoke(isRecalibration, callback, @object);
        }
    
        /// <summary>
        /// Async, end entering calibration context
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginEnterCalibrationContext method</param>
        public void EndEnterCalibrationContext(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<bool>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        ///  Sync, calibration operation enters calibration context.   
        /// </summary>
        /// <param name="isRecalibration"> true for re-calib, false for normal context </param>
        public void EnterCalibrationContext(bool isRecalibration)
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginEnterCalibrationContext(isRecalibration, null, null);
            EndEnterCalibrationContext(asyncResult);        
        }


         /// <summary>
        /// Async, calibration operation ExitCalibrationContext
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginExitCalibrationContext(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action asyncCall = () =>
                {
                    _proxy.ExitCalibrationContext();
                };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end exit calibration context
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginExitCalibrationContext method</param>
        public void EndExitCalibrationContext(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }


        /// <summary>
        /// Sync, calibration operation ExitCalibrationContext
        /// </summary>
        public void ExitCalibrationContext()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginExitCalibrationContext(null, null);
            EndExitCalibrationContext(asyncResult);        
        }


        /// <summary>
        /// Async, calibration operation LoadCalibrationFromRawData
        /// </summary>
        /// <param name="rawData"> binary calibration data </param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginLoadCalibration(byte[] rawData, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<byte[]> asyncCall = data =>
                {
                    _proxy.LoadCalibration(data);
                };
            return asyncCall.BeginInvoke(rawData, callback, @object);
        }


        /// <summary>
        /// Async, end LoadCalibrationFromRawData
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginLoadCalibration method</param>
        public void EndLoadCalibration(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<byte[]>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Sync, LoadCalibrationFromRawData
        /// </summary>
        /// <param name="rawData"> binary calibration data</param>
        public void LoadCalibration(byte[] rawData)
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginLoadCalibration(rawData, null, null);
            EndLoadCalibration(asyncResult);
        }


        /// <summary>
        /// Async, calibration operation LoadCalibrationFromFile
        /// </summary>
        /// <param name="filePath"> local input file path and name </param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginLoadCalibrationFromFile(string filePath, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<string> asyncCall = path =>
            {
                _proxy.LoadCalibrationFromFile(path);
            };
            return asyncCall.BeginInvoke(filePath, callback, @object);
        }


        /// <summary>
        /// Async, end LoadCalibrationFromFile
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginLoadCalibrationFromFile method</param>
        public void EndLoadCalibrationFromFile(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<string>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }


        /// <summary>
        /// Sync, LoadCalibrationFromFile
        /// </summary>
        /// <param name="filePath"> filepath to the input file</param>
        public void LoadCalibrationFromFile(string filePath)
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginLoadCalibrationFromFile(filePath, null, null);
            EndLoadCalibrationFromFile(asyncResult);
        }


        /// <summary>
        /// Async, calibration operation SaveCalibrationToFile
        /// </summary>
        /// <param name="filePath"> local output file path and name </param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginSaveCalibrationToFile(string filePath, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<string> asyncCall = path =>
                {
                    _proxy.SaveCalibrationToFile(path);
                };
            return asyncCall.BeginInvoke(filePath, callback, @object);
        }


        /// <summary>
        /// Async, end SaveCalibrationToFile
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginSaveCalibrationToFile method</param>
        public void EndSaveCalibrationToFile(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<string>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }


        /// <summary>
        /// Sync, SaveCalibrationToFile
        /// </summary>
        /// <param name="filePath"> filepath to the output file</param>
        public void SaveCalibrationToFile(string filePath)
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginSaveCalibrationToFile(filePath, null, null);
            EndSaveCalibrationToFile(asyncResult);
        }


        /// <summary>
        /// Async, clear the previous calibration result
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginClearCalibration(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action asyncCall = () =>
                {
                    _proxy.ClearCalibration();
                };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end ClearCalibration
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginClearCalibration method</param>
        public void EndClearCalibration(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }


        /// <summary>
        /// Sync, ClearCalibration
        /// </summary>
        public void ClearCalibration()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginClearCalibration(null, null);
            EndClearCalibration(asyncResult);
        }


        /// <summary>
        /// Async, major calibration operation.    
        /// calibrate a point, compute calibration once enough calibration points are done
        /// </summary>
        /// <param name="calibPoint"> calibration point </param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginProcessCalibrationPoint(Point2D calibPoint, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<Point2D> asyncCall = point =>
                {
                    _proxy.AddCalibrationPoint(point);
                };
            return asyncCall.BeginInvoke(calibPoint, callback, @object);
        }


        /// <summary>
        /// Async, end ProcessCalibPointData
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginProcessCalibrationPoint method</param>
        public void EndProcessCalibrationPoint(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<Point2D>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }


        /// <summary>
        /// Sync, major calibration operation. 
        /// </summary>
        /// <param name="calibPoint"> calibration point </param>
        public void ProcessCalibrationPoint(Point2D calibPoint)
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginProcessCalibrationPoint(calibPoint, null, null);
            EndProcessCalibrationPoint(asyncResult);
        }

        /// <summary>
        /// Async, interrupt current calibration operation.    
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginInterruptProcessCalibrationPoint(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action asyncCall = () =>
                {
                    _proxy.InterruptCalibration();
                };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end InterruptProcessCalibPoint
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginInterruptProcessCalibrationPoint method</param>
        public void EndInterruptProcessCalibrationPoint(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }


        /// <summary>
        /// Sync, InterruptProcessCalibPoint
        /// </summary>
        public void InterruptProcessCalibrationPoint()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginInterruptProcessCalibrationPoint(null, null);
            EndInterruptProcessCalibrationPoint(asyncResult);
        }


        /// <summary>
        /// Async,  start the Compute Calibration
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginComputeCalibration(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action asyncCall = () =>
                {
                    _proxy.ComputeCalibration();
                };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end Compute Calibration
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginComputeCalibration method</param>
        public void EndComputeCalibration(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Sync, Compute Calibration
        /// </summary>
        public void ComputeCalibration()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginComputeCalibration(null, null);
            EndComputeCalibration(asyncResult);
        }


        /// <summary>
        /// Async,  start the GetCalibrationData
        /// </summary>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginGetCalibrationData(AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Func<IDranemexCalibData> asyncCall = () =>
                {
                    return _proxy.GetCalibrationData();
                };
            return asyncCall.BeginInvoke(callback, @object);
        }


        /// <summary>
        /// Async, end GetCalibrationData
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginGetCalibrationData method</param>
        public IDranemexCalibData EndGetCalibrationData(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Func<IDranemexCalibData>) result.AsyncDelegate;
            return anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Sync, Get Calibration Data
        /// </summary>
        public IDranemexCalibData GetCalibrationData()
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginGetCalibrationData(null, null);
            return EndGetCalibrationData(asyncResult);
        }


        /// <summary>
        /// Async,  start the RemoveCalibrationPoints
        /// </summary>
        /// <param name="calibPoints"> Calibration points to be removed </param>
        /// <param name="callback"> Callback delegate </param>
        /// <param name="object"> Arbitrary object from callbacks </param>
        public IAsyncResult BeginRemoveCalibrationPoints(Point2D[] calibPoints, AsyncCallback callback, object @object)
        {
            ThrowIfDisposed();
            Action<Point2D[]> asyncCall = points =>
                {
                    _proxy.RemoveCalibrationPoints(points);
                };
            return asyncCall.BeginInvoke(calibPoints, callback, @object);
        }


        /// <summary>
        /// Async, end RemoveCalibrationPoints
        /// </summary>
        /// <param name="asyncResult">The AsyncResult object as returns of BeginRemoveCalibrationPoints method</param>
        public void EndRemoveCalibrationPoints(IAsyncResult asyncResult)
        {
            ThrowIfDisposed();
            var result = (AsyncResult) asyncResult;
            var anyAsyncCall = (Action<Point2D[]>) result.AsyncDelegate;
            anyAsyncCall.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Sync, Remove Calibration Points
        /// </summary>
        public void RemoveCalibrationPoints(Point2D[] calibPoints)
        {
            ThrowIfDisposed();
            IAsyncResult asyncResult = BeginRemoveCalibrationPoints(calibPoints, null, null);
            EndRemoveCalibrationPoints(asyncResult);
        }


        /// <summary>
        /// Event, EventArgs are DranemexGazeDataEventArgs
        /// </summary>
        public event EventHandler<DranemexGazeDataEventArgs> GazeData;

        public event EventHandler<DranemexGazeDataEventArgs> CalibGazeData;

        /// <summary>
        /// Event, EventArgs are EventArgs.Empty
        /// </summary>
        public event EventHandler<EventArgs> TrackingStarted;

        /// <summary>
        /// Event, EventArgs are EventArgs.Empty
        /// </summary>
        public event EventHandler<EventArgs> TrackingStopped;

        /// <summary>
        /// Event, EventArgs are DranemexConnectionStateChangedEventArgs
        /// </summary>
        public event EventHandler<DranemexConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Event, EventArgs are DranemexErrorEventArgs
        /// </summary>
        public event EventHandler<DranemexErrorEventArgs> Error;


        /// <summary>
        /// Dranemex proxy Gaze data received handler
        /// </summary>
        /// <param name="sender"> The provider that send the event </param>
        /// <param name="e"> The gaze data received </param>
        /// <remarks>
        /// Handles dranemex component proxy's gaze data received event. Forwards the received 
        /// gaze to the client's event handlers.
        /// </remarks>
        private void OnGazeData(object sender, DranemexGazeDataEventArgs e)
        {
            EventHelper.Fire(GazeData, this, e);
        }
        private void OnCalibGazeData(object sender, DranemexGazeDataEventArgs e)
        {
            EventHelper.Fire(CalibGazeData, this, e);
        }

        /// <summary>
        /// Dranemex proxy eye tracking started handler
        /// </summary>
        /// <param name="sender"> The provider that send the event </param>
        /// <param name="e"> EventArgs.Empty </param>
        private void OnTrackingStarted(object sender, EventArgs e)
        {
            IsTracking = true;
            EventHelper.Fire(TrackingStarted, this, EventArgs.Empty);
        }


        /// <summary>
        /// Dranemex proxy eye tracking stopped handler
        /// </summary>
        /// <param name="sender"> The provider that send the event </param>
        /// <param name="e"> EventArgs.Empty </param>
        private void OnTrackingStopped(object sender, EventArgs e)
        {
            IsTracking = false;
            EventHelper.Fire(TrackingStopped, this, EventArgs.Empty);
        }

        private void OnError(object sender, DranemexErrorEventArgs e)
        {
            DranemexErrorEventArgs newArgs = new DranemexErrorEventArgs(e.ErrorDescriptor, e.Exception != null ? new DranemexException(e.ErrorDescriptor.ToString(), e.Exception) : e.Exception);

            if (newArgs.ErrorDescriptor == DranemexErrorDescriptor.ConnectionLost)
            {
                if (IsTracking)
                { 
                    OnTrackingStopped(this, EventArgs.Empty);
                }
                
                IsConnected = false;
                EventHelper.Fire(ConnectionStateChanged, this, new DranemexConnectionStateChangedEventArgs(HostName, false));
            }

            EventHelper.Fire(Error, this, newArgs);
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~DranemexClient()
        {
            Dispose(false);
        }

        /// <summary>
        /// Implementation of Dispose pattern
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Object in disposed or not 
        /// </summary>
        public bool IsDisposed { get; private set; }


        /// <summary>
        ///  Dispose pattern function
        /// </summary>
        /// <param name="disposing"> From where it is called </param>
        private void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            if (disposing)
            {
                if (_proxy != null)
                {
                    try
                    {
                        _proxy.GazeData -= OnGazeData;
                        _proxy.CalibGazeData -= OnCalibGazeData;
                        _proxy.TrackingStarted -= OnTrackingStarted;
                        _proxy.TrackingStopped -= OnTrackingStopped;
                        _proxy.Error -= OnError;

                        _proxy.Dispose();
                    }
                    catch
                    {
                    }
                }

                _isConnectedLock.Dispose();
                _isTrackingLock.Dispose();
                _hostNameLock.Dispose();
            }

            IsDisposed = true;
        }

        /// <summary>
        /// Throws ObjectDisposedException if this instance is disposed
        /// </summary>
        private void ThrowIfDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("DranemexClient");
            }
        }

        private readonly ReaderWriterLockSlim _isConnectedLock = new ReaderWriterLockSlim();
        private readonly ReaderWriterLockSlim _isTrackingLock = new ReaderWriterLockSlim();
        private readonly ReaderWriterLockSlim _hostNameLock = new ReaderWriterLockSlim();
        private readonly IDranemexProxy _proxy;

        private DranemexHostName _hostName = new DranemexHostName(string.Empty, 0);
        private bool _isConnected;
        private bool _isTracking;
    }
}
