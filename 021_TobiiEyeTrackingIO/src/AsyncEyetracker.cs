/*
 * Wraps a message-passing connection to an eye tracker in a blocking request API plus lazily
 * subscribed events. A synchronous call pushes its arguments onto a ParamStackWrapper and sends
 * them with ExecuteRequest under a numeric request code. It then waits on an AsyncResultNotifier,
 * whose Result a static converter fills from the reply stack. Each of the six notification events
 * opens a data-handler connection on a channel when first subscribed to, and drops it when its
 * handler list becomes empty. Incoming messages are parsed on the delivering thread, and their
 * handlers run through DispatchEvent, which posts to the context the SynchronizationContextManager
 * supplies.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    /// <summary>
    /// One instance owns one MessagePasserWrapper and one SynchronizationContextManager. It serves
    /// three roles at once: the device API, disposal of both, and the ISubscriptionManager that
    /// lets other code attach raw channel handlers to the same message passer.
    /// </summary>
    internal class AsyncEyetracker : IEyeTracker, IDisposable, ISubscriptionManager
    {
        #region Fields
        /// <summary>
        /// Guarded by lock(this) in the ConnectionError accessors. It is read without a lock only
        /// in OnConnectionError, which copies it to a local first.
        /// </summary>
        private EventHandler<ConnectionErrorEventArgs> _connectionErrorHandlers;
        /// <summary>
        /// Every request and every data-handler connection in this class goes through this one
        /// message passer, and Dispose disposes it.
        /// </summary>
        private readonly MessagePasserWrapper _messagePasser;
        /// <summary>
        /// Maps a channel number to the connection that Subscribe created for it, so that
        /// Unsubscribe can later hand the same connection back to RemoveDataHandler. It holds at
        /// most one connection per channel.
        /// </summary>
        private readonly Dictionary<int, DataHandlerConnection> _connectionDictionary;
        /// <summary>
        /// Guards _connectionDictionary only. The per-event locks below are separate objects, so
        /// raw subscriptions and the built-in events never block each other.
        /// </summary>
        private readonly Object _dictionaryLock;
        /// <summary>
        /// Supplies the SynchronizationContext that DispatchEvent posts every event callback to,
        /// based on the EventThreadingOptions given to the constructor.
        /// </summary>
        private readonly SynchronizationContextManager _contextManager;

        // framerate changed
        private EventHandler<FrameRateChangedEventArgs> _framerateChangedHandlers;
        /// <summary>
        /// Serializes FrameRateChanged add and remove, so that the check-then-create and
        /// check-then-remove on _connectionFramerateChanged happen together with the change to the
        /// handler list.
        /// </summary>
        private readonly object _accessorLockFramerateChanged = new object();
        /// <summary>
        /// Non-null from the first FrameRateChanged subscription until a removal leaves
        /// _framerateChangedHandlers null. A second subscriber reuses the same connection.
        /// </summary>
        private DataHandlerConnection _connectionFramerateChanged;

        // AddCalibrationPointCompleted 
        private EventHandler<AsyncCompletedEventArgs> _addCalibrationPointCompletedHandlers;

        // ComputeCalibrationCompleted
        private EventHandler<AsyncCompletedEventArgs> _computeCalibrationCompletedHandlers;

        // Calibration Started
        private EventHandler<CalibrationStartedEventArgs> _calibrationStartedHandlers;
        /// <summary>
        /// Same role as _accessorLockFramerateChanged, for CalibrationStarted and
        /// _connectionCalibrationStarted.
        /// </summary>
        private readonly object _accessorLockCalibrationStarted = new object();
        private DataHandlerConnection _connectionCalibrationStarted;

        // Calibration Stopped
        private EventHandler<CalibrationStoppedEventArgs> _calibrationStoppedHandlers;
        /// <summary>
        /// Same role as the other accessor locks, for CalibrationStopped and its connection.
        /// </summary>
        private readonly object _accessorLockCalibrationStopped = new object();
        private DataHandlerConnection _connectionCalibrationStopped;

        // Gazedata
        private EventHandler<GazeDataEventArgs> _gazeDataReceivedHandlers;
        /// <summary>
        /// Same role as the other accessor locks, for GazeDataReceived and _connectionGazeData.
        /// </summary>
        private readonly object _accessorLockGazeData = new object();
        /// <summary>
        /// Connection on the channel whose number StartTracking and StopTracking also push as their
        /// first argument.
        /// </summary>
        private DataHandlerConnection _connectionGazeData;

        // TrackBox changed 
        private EventHandler<TrackBoxChangedEventArgs> _trackBoxChangedHandlers;
        /// <summary>
        /// Same role as the other accessor locks, for TrackBoxChanged and its connection.
        /// </summary>
        private readonly object _accessorLockTrackBoxChanged = new object();
        private DataHandlerConnection _connectionTrackBoxChanged;

        // XConfiguration Changed
        private EventHandler<XConfigurationChangedEventArgs> _xconfigChangedHandlers;
        /// <summary>
        /// Same role as the other accessor locks, for XConfigurationChanged and its connection.
        /// </summary>
        private readonly object _accessorLockXconfigChanged = new object();
        private DataHandlerConnection _connectionXconfigChanged;

        #endregion


        // ConnectionError
        public event EventHandler<ConnectionErrorEventArgs> ConnectionError
        {
            // Locks on the instance itself, as the completion events also do. That is a different
            // monitor from the per-event accessor locks and from _dictionaryLock.
            add { lock (this) _connectionErrorHandlers += value; }
            remove { lock (this) _connectionErrorHandlers -= value; }
        }
        
        #region Public Functions

        /// <summary>
        /// The message passer is stored, not created here; from now on this object disposes it in
        /// Dispose.
        /// </summary>
        public AsyncEyetracker(MessagePasserWrapper messagePasser, EventThreadingOptions threadingOptions)
        {
            // Runs before any wrapper object is touched, so a failed library check stops
            // construction before the error hook is attached.
            Library.CheckInit();

            _contextManager = new SynchronizationContextManager(threadingOptions);
            _messagePasser = messagePasser;
            // Message-passer errors arrive through this hook and are turned into ConnectionError
            // events posted through the context manager. They are never raised on the thread that
            // reported them.
            _messagePasser.MessagePasserError += new MessagePasserWrapper.ErrorHandler(HandleConnectionError);
            
            _connectionDictionary = new Dictionary<int, DataHandlerConnection>();
            _dictionaryLock = new Object();
            // Gaze events start out posted with a null state. Setting this to true makes each
            // later gaze message pass RealTimeToken.Instance instead.
            RealTimeGazeData = false;
        }

        /// <summary>
        /// Read in _event_converter_GazeDataReceived as each gaze message arrives, so a change
        /// affects the next message and not any callback already posted.
        /// </summary>
        public bool RealTimeGazeData { get; set; }

        /// <summary>
        /// Exposes the same wrapper that every request here uses, so other internal code can share
        /// the connection instead of opening a second one.
        /// </summary>
        internal MessagePasserWrapper InternalMessagePasser
        {
            get { return _messagePasser; }
        }

        /// <summary>
        /// Disposes the message passer first and the context manager after it. Data handlers and
        /// dictionary entries are not removed one by one here.
        /// </summary>
        public void Dispose()
        {
            _messagePasser.Dispose();
            _contextManager.Dispose();
        }

        #endregion


        #region EventDispatching

        /// <summary>
        /// The uint code is cast to int in an unchecked context, so a code at or above 2147483648
        /// reaches ConnectionErrorEventArgs as a negative number, for example 0x80000001 becomes
        /// -2147483647.
        /// </summary>
        private void HandleConnectionError(uint errorCode)
        {
            // The event args are built inside the callback, so they are created on whatever thread
            // the posted callback runs on. The state argument is ignored.
            SendOrPostCallback eventCall = obj => OnConnectionError(this, new ConnectionErrorEventArgs((int) errorCode));
            DispatchEvent(eventCall, null);
        }

        /// <summary>
        /// Copying the field to a local first means a subscriber removed concurrently cannot null
        /// the delegate between the check and the call.
        /// </summary>
        private void OnConnectionError(object sender, ConnectionErrorEventArgs e)
        {
            EventHandler<ConnectionErrorEventArgs> handler = _connectionErrorHandlers;

            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// DispatchEvent matches this signature. The async calibration methods pass DispatchEvent
        /// as a method group into CompletionHandler, so completion notices go through the same
        /// context as the other events.
        /// </summary>
        public delegate void Dispatcher(SendOrPostCallback callback, object state);

        /// <summary>
        /// Every event raised by this class, including connection errors and async completions,
        /// funnels through here. That makes the context manager the single place that decides which
        /// thread handlers run on.
        /// </summary>
        private void DispatchEvent(SendOrPostCallback callback, object state)
        {
            // The context is asked for on each dispatch, not cached, so whatever GetCurrentContext
            // returns at the time of each event is the one that is used.
            SynchronizationContext context = _contextManager.GetCurrentContext();
            // Post queues the callback and returns without waiting for it, so the message-passer
            // thread continues at once. The state goes to Post unchanged, whether it is null or
            // RealTimeToken.Instance.
            context.Post(callback, state);
        }

        #endregion


        #region ISubscriptionManager Members

        ///
        /// <see cref="ISubscriptionManager.Subscribe"/>
        /// 
        public void Subscribe(int channel, MessagePasserWrapper.CallbackHandler handler)
        {
			// The whole remove-then-add runs under one lock, so two concurrent Subscribe calls for
			// the same channel cannot both pass the unsubscribe and then collide on Add.
			lock (_dictionaryLock) 
			{
				// Extra unsubscription is called, to be sure
				UnsubscribeUnsafe(channel);

                // The null third argument is the userData that AddDataHandler later hands back to
                // the callback, so raw subscribers receive null there.
                DataHandlerConnection connection = _messagePasser.AddDataHandler(channel, handler, null);

				// Dictionary.Add throws on a duplicate key. The unsubscribe above removes any
				// earlier entry, so subscribing twice to channel 5 replaces the first handler
				// instead of throwing.
				_connectionDictionary.Add(channel, connection);
			}
        }

        ///
        /// <see cref="ISubscriptionManager.Unsubscribe"/>
        /// 
        public void Unsubscribe(int channel)
        {
        	// Takes the dictionary lock and then delegates to the lock-free variant that Subscribe
        	// also uses.
        	lock (_dictionaryLock) 
        	{
				UnsubscribeUnsafe(channel);
			}
        }


        ///
        /// <summary>
        /// See Unsubscribe. This alternative does NOT acquire a lock, 
		/// so use with caution. This is needed to enable Subscribe to behave atomically.
		/// </summary>
        /// 
        private void UnsubscribeUnsafe(int channel)
        {
        	// The caller must already hold _dictionaryLock, because this reads and changes the
        	// dictionary without locking.
        	DataHandlerConnection connection;
			// A channel with no entry is a silent no-op, so unsubscribing twice or unsubscribing
			// an unknown channel does nothing.
			if (_connectionDictionary.TryGetValue(channel, out connection)) {
				// The connection is detached from the message passer before its dictionary entry
				// goes away, so no handler remains attached without a record of it.
				_messagePasser.RemoveDataHandler(connection);
				_connectionDictionary.Remove(channel);
			}
        }
        #endregion
        
        #region GetAuthorizeChallenge
        /// <summary>
        /// Builds the request from the realm id and the algorithm list, sends it, blocks until the
        /// notifier's handle is signalled, and returns whatever the converter stored as Result.
        /// </summary>
        public AuthorizeChallenge GetAuthorizeChallenge(int realmId, IList<int> algorithms)
        {
            AsyncResultNotifier<AuthorizeChallenge> result = new AsyncResultNotifier<AuthorizeChallenge>();

            // Each int is cast to UInt32 in an unchecked context, so -1 in the list would be sent
            // as 4294967295. An empty list sends an empty vector.
            List<UInt32> algorithmRefs = new List<uint>();
            foreach (int algorithm in algorithms) 
            {
                algorithmRefs.Add((UInt32)algorithm);
            }

            // The using block ends before the wait below, so the parameter stack is disposed while
            // the request may still be outstanding.
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                // The realm is pushed before the algorithm vector; the order of pushes is the
                // order of the request's arguments.
                _param_stack.PushUInt32((UInt32)realmId);
                _param_stack.PushVectorUInt32(algorithmRefs);
                // Passes the notifier together with the converter below. The response path calls
                // the converter with this same notifier as its IAsyncResult.
                this._messagePasser.ExecuteRequest(
                    1900, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetAuthorizeChallenge))
                );
            }

            // WaitOne with no timeout blocks this thread until the notifier's wait handle is set.
            result.AsyncWaitHandle.WaitOne();
            // Unlike the void calls, this returns Result directly without calling
            // RaiseExceptionIfNecessary.
            return result.Result;
        }

        /// <summary>
        /// The cast relies on the caller having created an
        /// AsyncResultNotifier&lt;AuthorizeChallenge&gt;; any other notifier type would make this
        /// cast throw.
        /// </summary>
        private static void _response_converter_GetAuthorizeChallenge(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<AuthorizeChallenge> notifier = (AsyncResultNotifier<AuthorizeChallenge>)result;

            AuthorizeChallenge challenge = new AuthorizeChallenge();
            // Fields are read strictly in reply order: realm, then algorithm, then the challenge
            // bytes. Both numbers come back as UInt32 and are narrowed to int.
            challenge.RealmId = (int)reader.ReadNext<UInt32>();
            challenge.Algorithm = (int)reader.ReadNext<UInt32>();
            challenge.ChallengeData = reader.ReadNext<byte[]>();

            notifier.Result = challenge;
        }
        #endregion
        
        #region ValidateChallengeResponse
        /// <summary>
        /// Sends the realm, algorithm and response bytes. Nothing is returned; a failure surfaces
        /// only through RaiseExceptionIfNecessary after the wait.
        /// </summary>
        public void ValidateChallengeResponse(int realmId, int algorithm, byte[] responseData)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();

            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushUInt32((UInt32)realmId);
                _param_stack.PushUInt32((UInt32)algorithm);
                // The blob follows the two UInt32 values, matching the argument order of this
                // request.
                _param_stack.PushBlob(responseData);
                this._messagePasser.ExecuteRequest(
                    1910, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            // Waits for the reply; the Empty result type means no converter is needed.
            result.AsyncWaitHandle.WaitOne();
            
            // Called only after the wait, so any error recorded in the notifier is thrown on the
            // caller's thread.
            result.RaiseExceptionIfNecessary ();
        }
        #endregion
        
        #region EnumerateFrameRates
        /// <summary>
        /// Takes no arguments: an empty parameter stack is sent, and the list of rates comes back
        /// through the converter.
        /// </summary>
        public IList<float> EnumerateFrameRates()
        {
            AsyncResultNotifier<IList<float>> result = new AsyncResultNotifier<IList<float>>();

            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1630, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_EnumerateFramerates))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        /// <summary>
        /// Reads the whole reply as one IList&lt;float&gt; in a single ReadNext call instead of
        /// counting elements by hand.
        /// </summary>
        private static void _response_converter_EnumerateFramerates(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<IList<float>> notifier = (AsyncResultNotifier<IList<float>>)result;

            IList<float> framerates = reader.ReadNext<IList<float>>();

            notifier.Result = framerates;
        }
        #endregion
        
        #region SetFrameRate
        /// <summary>
        /// The float is encoded with PushFixed15x16, a different push method from the
        /// PushFixed22x41 used for calibration coordinates.
        /// </summary>
        public void SetFrameRate(float framerate)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushFixed15x16(framerate);
                this._messagePasser.ExecuteRequest(
                    1620, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            // Blocks, then throws any recorded failure, so the caller knows the device accepted
            // the new rate once this returns.
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }
        #endregion
        
        #region GetFrameRate
        /// <summary>
        /// Sends an empty stack and returns the rate that the converter stored. The event below
        /// reports later changes.
        /// </summary>
        public float GetFrameRate()
        {
            AsyncResultNotifier<float> result = new AsyncResultNotifier<float>();

            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1610, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetFramerate))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        /// <summary>
        /// The reply holds a single float value, which becomes Result.
        /// </summary>
        private static void _response_converter_GetFramerate(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<float> notifier = (AsyncResultNotifier<float>)result;

            float framerate = reader.ReadNext<float>();

            notifier.Result = framerate;
        }
        #endregion
        
        #region FrameRateChanged
        /// <summary>
        /// Has no caller in this class: the public FrameRateChanged accessors change
        /// _framerateChangedHandlers directly under their own lock.
        /// </summary>
        private event EventHandler<FrameRateChangedEventArgs> _FramerateChanged
        {
            add { lock (this) _framerateChangedHandlers += value; }
            remove { lock (this) _framerateChangedHandlers -= value; }
        }

        /// <summary>
        /// Subscribing here opens the channel connection on demand, so no frame-rate messages are
        /// listened for until someone subscribes.
        /// </summary>
        public event EventHandler<FrameRateChangedEventArgs> FrameRateChanged
        {
            add
            {
                lock (_accessorLockFramerateChanged)
                {
                    // The connection is made before the handler is added. Adding a null handler
                    // therefore still opens the connection, which is only closed by a later remove
                    // that leaves the list empty.
                    FramerateChangedAddHandler();

                    _framerateChangedHandlers += value;
                }
            }

            remove
            {
                lock (_accessorLockFramerateChanged)
                {
                    // The handler is removed first so that the emptiness check in
                    // FramerateChangedRemoveHandler sees the updated list; removing the last
                    // subscriber then closes the connection in the same locked step.
                    _framerateChangedHandlers -= value;

                    FramerateChangedRemoveHandler();
                }
            }
        }

        private void FramerateChangedAddHandler()
        {
            // Creates at most one connection. Later subscribers find it non-null and only extend
            // the delegate list.
            if (_connectionFramerateChanged == null)
            {
                // The converter method is passed as the callback, and the null is the userData it
                // later receives.
                _connectionFramerateChanged = _messagePasser.AddDataHandler(
                    1640, 
                    _event_converter_FramerateChanged, 
                    null);
            }
        }

        private void FramerateChangedRemoveHandler()
        {
            // Both conditions are needed. A list that still has subscribers keeps the connection,
            // and a connection that is already null is not removed twice.
            if (_framerateChangedHandlers == null && _connectionFramerateChanged != null)
            {
                _messagePasser.RemoveDataHandler(_connectionFramerateChanged);
                _connectionFramerateChanged = null;
            }
        }

        /// <summary>
        /// Runs on the thread that delivers the message. The reply is parsed here, and only the
        /// finished args are captured by the posted callback, not the parameter stack.
        /// </summary>
        private void _event_converter_FramerateChanged(int opcode, UInt32 errorCode, ParamStackWrapper param, object userData)
        {
            FrameRateChangedEventArgs myArgs = new FrameRateChangedEventArgs();
            ParamStackReader reader = new ParamStackReader(param);
            // The message carries the new rate as its first value.
            myArgs.FrameRate = reader.ReadNext<float>();
            {
                SendOrPostCallback eventCall = delegate
                {
                    // The handler list is read when the callback runs, not when the message
                    // arrived. A subscriber removed in between is not called, and one added in
                    // between is.
                    EventHandler<FrameRateChangedEventArgs> handler = _framerateChangedHandlers;

                    if (handler != null)
                    {
                        handler(this, myArgs);
                    }
                };

                // Posted with null state, so the posted call is not marked with RealTimeToken.
                DispatchEvent(eventCall, null);
            }
        }
        #endregion
        
        #region GetLowBlinkMode
        /// <summary>
        /// Sends an empty stack; the converter maps the UInt32 reply to a bool.
        /// </summary>
        public bool GetLowBlinkMode()
        {
            AsyncResultNotifier<bool> result = new AsyncResultNotifier<bool>();

            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1920, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetLowblinkMode))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        private static void _response_converter_GetLowblinkMode(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<bool> notifier = (AsyncResultNotifier<bool>)result;

            // Convert.ToBoolean on a UInt32 treats any non-zero value as true, so a reply of 2
            // reads as enabled and only 0 reads as disabled.
            bool enabled = Convert.ToBoolean(reader.ReadNext<UInt32>());

            notifier.Result = enabled;
        }
        #endregion
        
        #region SetLowBlinkMode
        public void SetLowBlinkMode(bool enabled)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                // Convert.ToUInt32 of a bool gives 1 for true and 0 for false, which the getter
                // above reads back correctly.
                _param_stack.PushUInt32(Convert.ToUInt32(enabled));
                this._messagePasser.ExecuteRequest(
                    1930, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }
        #endregion
        

        #region General Processing
        /// <summary>
        /// Sends the count and the frequency as two UInt32 values and returns nothing. Negative
        /// ints wrap when cast, for example -1 becomes 4294967295.
        /// </summary>
        public void DumpImages(int count, int frequency)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushUInt32((UInt32)count);
                _param_stack.PushUInt32((UInt32)frequency);
                this._messagePasser.ExecuteRequest(
                    1500, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// The int argument is sent as a UInt32 and not checked here. The report comes back as raw
        /// bytes.
        /// </summary>
        public Byte[] GetDiagnosticReport(int includeImages)
        {
            AsyncResultNotifier<Byte[]> result = new AsyncResultNotifier<Byte[]>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushUInt32((UInt32)includeImages);
                this._messagePasser.ExecuteRequest(
                    1510, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetDiagnosticReport))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        /// <summary>
        /// The reply holds a single byte array, which is stored unchanged as Result.
        /// </summary>
        private static void _response_converter_GetDiagnosticReport(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<Byte[]> notifier = (AsyncResultNotifier<Byte[]>)result;

            Byte[] report = reader.ReadNext<Byte[]>();

            notifier.Result = report;
        }

        /// <summary>
        /// The string is pushed as-is; a failure recorded by the device is thrown after the wait.
        /// </summary>
        public void SetUnitName(string name)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushString(name);
                this._messagePasser.ExecuteRequest(
                    1710, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// Counterpart of SetUnitName: an empty request whose reply is read as one string.
        /// </summary>
        public String GetUnitName()
        {
            AsyncResultNotifier<String> result = new AsyncResultNotifier<String>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1700, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetUnitName))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        private static void _response_converter_GetUnitName(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<String> notifier = (AsyncResultNotifier<String>)result;

            String unitName = reader.ReadNext<String>();

            notifier.Result = unitName;
        }

        /// <summary>
        /// Sends an empty stack; the converter fills a UnitInfo from four strings.
        /// </summary>
        public UnitInfo GetUnitInfo()
        {
            AsyncResultNotifier<UnitInfo> result = new AsyncResultNotifier<UnitInfo>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1420, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetUnitInfo))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        private static void _response_converter_GetUnitInfo(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<UnitInfo> notifier = (AsyncResultNotifier<UnitInfo>)result;

            UnitInfo info = new UnitInfo();
            // The four strings are read in a fixed order: serial number, model, generation, then
            // firmware version. Changing the order would assign the values to the wrong fields.
            info.SerialNumber = reader.ReadNext<String>();
            info.Model = reader.ReadNext<String>();
            info.Generation = reader.ReadNext<String>();
            info.FirmwareVersion = reader.ReadNext<String>();

            notifier.Result = info;
        }

        /// <summary>
        /// Sends an empty stack; the reply holds three UInt32 values that become two flags and a
        /// realm number.
        /// </summary>
        public PayPerUseInfo GetPayPerUseInfo()
        {
            AsyncResultNotifier<PayPerUseInfo> result = new AsyncResultNotifier<PayPerUseInfo>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1600, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetPayperuseInfo))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        private static void _response_converter_GetPayperuseInfo(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<PayPerUseInfo> notifier = (AsyncResultNotifier<PayPerUseInfo>)result;

            PayPerUseInfo info = new PayPerUseInfo();
            // Each flag uses Convert.ToBoolean, so any non-zero value is true. Realm, in between,
            // is narrowed from UInt32 to int.
            info.Enabled = Convert.ToBoolean(reader.ReadNext<UInt32>());
            info.Realm = (int)reader.ReadNext<UInt32>();
            info.Authorized = Convert.ToBoolean(reader.ReadNext<UInt32>());

            notifier.Result = info;
        }
        #endregion


        #region Calibration
        /// <summary>
        /// The parameterless form always clears the calibration after starting it.
        /// </summary>
        public void StartCalibration()
        {
            StartCalibration(true);
        }


        /// <summary>
        /// Two requests in sequence: start, then, only if forceClearCalibration is true, the clear
        /// request.
        /// </summary>
        public void StartCalibration(bool forceClearCalibration)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();


            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1010, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }

            result.AsyncWaitHandle.WaitOne();
            // If the start request records an error it is thrown here, and ClearCalibration is not
            // reached.
            result.RaiseExceptionIfNecessary ();

            // With false, whatever calibration the device already holds is left in place after the
            // start.
            if (forceClearCalibration) {
            	ClearCalibration();
			}
        }

        /// <summary>
        /// Sends an empty stack and throws any recorded failure after the wait.
        /// </summary>
        public void StopCalibration()
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1020, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// Also called by StartCalibration(true), so a failure here propagates out of
        /// StartCalibration even though the start itself succeeded.
        /// </summary>
        public void ClearCalibration()
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1060, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// Pushes X and Y as PushFixed22x41 values followed by a UInt32, then blocks until the
        /// reply arrives.
        /// </summary>
        public void AddCalibrationPoint(Point2D pt)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper()) {
                _param_stack.PushFixed22x41(pt.X);
                _param_stack.PushFixed22x41(pt.Y);
                // The same three values, in the same order, are pushed by AddCalibrationPointAsync
                // and RemoveCalibrationPoint.
                _param_stack.PushUInt32(3);
                this._messagePasser.ExecuteRequest(1030, _param_stack, 
                                                   AsyncResponseHandler.DefaultHandler, 
                                                   new AsyncResponseHandler(result));
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// Sends the same request as AddCalibrationPoint but returns without waiting; the result is
        /// reported through AddCalibrationPointCompleted.
        /// </summary>
        public void AddCalibrationPointAsync(Point2D pt)
        {
            // The handler list is captured here as a delegate value, so only subscribers present
            // at this call receive this call's completion. DispatchEvent is passed so that
            // completion goes through the context manager.
            CompletionHandler handler = new CompletionHandler(this,DispatchEvent,_addCalibrationPointCompletedHandlers,null);
            // Giving the notifier the CompletionHandler is what distinguishes this from the
            // blocking form; no WaitOne follows.
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>(handler);
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper()) {
                _param_stack.PushFixed22x41(pt.X);
                _param_stack.PushFixed22x41(pt.Y);
                _param_stack.PushUInt32(3);
                // After this returns the method returns too. Errors are not thrown to the caller
                // and can only reach it through the completion event.
                this._messagePasser.ExecuteRequest(1030, _param_stack, 
                                                   AsyncResponseHandler.DefaultHandler, 
                                                   new AsyncResponseHandler(result));
            }
        }

        /// <summary>
        /// Accessors use lock(this). A subscription only affects Async calls made after it, because
        /// the list is read when the call starts.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> AddCalibrationPointCompleted
        {
            add { lock (this) _addCalibrationPointCompletedHandlers += value; }
            remove { lock (this) _addCalibrationPointCompletedHandlers -= value; }
        }

        /// <summary>
        /// Encodes the point exactly as AddCalibrationPoint does but sends a different request
        /// code.
        /// </summary>
        public void RemoveCalibrationPoint(Point2D pt)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushFixed22x41(pt.X);
                _param_stack.PushFixed22x41(pt.Y);
                _param_stack.PushUInt32(3);
                this._messagePasser.ExecuteRequest(
                    1080, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// Blocking form: waits for the reply and throws any recorded failure.
        /// </summary>
        public void ComputeCalibration()
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1070, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// Same request as ComputeCalibration, without waiting; completion is reported through
        /// ComputeCalibrationCompleted, whose handler list is captured at this call.
        /// </summary>
        public void ComputeCalibrationAsync()
        {
            // As in AddCalibrationPointAsync, the handlers are the ones subscribed when this line
            // runs.
            CompletionHandler handler = new CompletionHandler(this,DispatchEvent,_computeCalibrationCompletedHandlers,null);
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>(handler);
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1070, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
        }

        /// <summary>
        /// Accessors lock on the instance, the same monitor used by ConnectionError and
        /// AddCalibrationPointCompleted.
        /// </summary>
        public event EventHandler<AsyncCompletedEventArgs> ComputeCalibrationCompleted
        {
            add { lock (this) _computeCalibrationCompletedHandlers += value; }
            remove { lock (this) _computeCalibrationCompletedHandlers -= value; }
        }

        /// <summary>
        /// Sends an empty stack; the converter wraps the returned bytes in a Calibration.
        /// </summary>
        public Calibration GetCalibration()
        {
            AsyncResultNotifier<Calibration> result = new AsyncResultNotifier<Calibration>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1100, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetCalibration))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        private static void _response_converter_GetCalibration(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<Calibration> notifier = (AsyncResultNotifier<Calibration>)result;

            // The reply is a single byte array passed straight to the Calibration constructor.
            Calibration calibration = new Calibration(reader.ReadNext<byte[]>());

            notifier.Result = calibration;
        }

        /// <summary>
        /// Sends calibration.RawData as a blob, the same bytes that GetCalibration wraps, so a
        /// calibration read from a device can be written back.
        /// </summary>
        public void SetCalibration(Calibration calibration)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushBlob(calibration.RawData);
                this._messagePasser.ExecuteRequest(
                    1110, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }


        #region CalibrationStarted
        /// <summary>
        /// Has no caller in this class; the public CalibrationStarted accessors change the field
        /// directly.
        /// </summary>
        private event EventHandler<CalibrationStartedEventArgs> _CalibrationStarted
        {
            add { lock (this) _calibrationStartedHandlers += value; }
            remove { lock (this) _calibrationStartedHandlers -= value; }
        }

        /// <summary>
        /// Same lazy connection pattern as FrameRateChanged, on its own lock and channel.
        /// </summary>
        public event EventHandler<CalibrationStartedEventArgs> CalibrationStarted
        {
            add
            {
                lock (_accessorLockCalibrationStarted)
                {
                    // Opens the channel connection before the handler is stored, so the connection
                    // exists whenever the list is non-empty.
                    CalibrationStartedAddHandler();

                    _calibrationStartedHandlers += value;
                }
            }

            remove
            {
                lock (_accessorLockCalibrationStarted)
                {
                    _calibrationStartedHandlers -= value;

                    CalibrationStartedRemoveHandler();
                }
            }
        }

        /// <summary>
        /// At most one connection is opened, however many handlers subscribe.
        /// </summary>
        private void CalibrationStartedAddHandler()
        {
            if (_connectionCalibrationStarted == null)
            {
                _connectionCalibrationStarted = _messagePasser.AddDataHandler(
                    1040, 
                    _event_converter_CalibrationStarted, 
                    null);
            }
        }

        /// <summary>
        /// Closes the connection only when the last handler has been removed.
        /// </summary>
        private void CalibrationStartedRemoveHandler()
        {
            if (_calibrationStartedHandlers == null && _connectionCalibrationStarted != null)
            {
                _messagePasser.RemoveDataHandler(_connectionCalibrationStarted);
                _connectionCalibrationStarted = null;
            }
        }

        /// <summary>
        /// The message parameters are not read. The args object carries no data and is created only
        /// when a handler exists.
        /// </summary>
        private void _event_converter_CalibrationStarted(int opcode, UInt32 errorCode, ParamStackWrapper param, object userData)
        {
            SendOrPostCallback eventCall = delegate
            {
                EventHandler<CalibrationStartedEventArgs> handler = _calibrationStartedHandlers;

                // The list is read when the posted callback runs, so handlers removed before then
                // are skipped.
                if (handler != null)
                {
                    CalibrationStartedEventArgs myargs = new CalibrationStartedEventArgs();

                    handler(this, myargs);
                }
            };

            DispatchEvent(eventCall, null);
        }
        #endregion
        
        #region CalibrationStopped
        private event EventHandler<CalibrationStoppedEventArgs> _CalibrationStopped
        {
            add { lock (this) _calibrationStoppedHandlers += value; }
            remove { lock (this) _calibrationStoppedHandlers -= value; }
        }

        /// <summary>
        /// Same lazy connection pattern again, for calibration-stopped messages.
        /// </summary>
        public event EventHandler<CalibrationStoppedEventArgs> CalibrationStopped
        {
            add
            {
                lock (_accessorLockCalibrationStopped)
                {
                    CalibrationStoppedAddHandler();

                    _calibrationStoppedHandlers += value;
                }
            }

            remove
            {
                lock (_accessorLockCalibrationStopped)
                {
                    _calibrationStoppedHandlers -= value;

                    CalibrationStoppedRemoveHandler();
                }
            }
        }

        /// <summary>
        /// Creates the connection on the first subscription only.
        /// </summary>
        private void CalibrationStoppedAddHandler()
        {
            if (_connectionCalibrationStopped == null)
            {
                _connectionCalibrationStopped = _messagePasser.AddDataHandler(
                    1050, 
                    _event_converter_CalibrationStopped, 
                    null);
            }
        }

        /// <summary>
        /// Closes the connection once the handler list is empty.
        /// </summary>
        private void CalibrationStoppedRemoveHandler()
        {
            if (_calibrationStoppedHandlers == null && _connectionCalibrationStopped != null)
            {
                _messagePasser.RemoveDataHandler(_connectionCalibrationStopped);
                _connectionCalibrationStopped = null;
            }
        }

        /// <summary>
        /// Like the started converter, this ignores the message contents and posts a callback that
        /// builds empty args.
        /// </summary>
        private void _event_converter_CalibrationStopped(int opcode, UInt32 errorCode, ParamStackWrapper param, object userData)
        {
            SendOrPostCallback eventCall = delegate
            {
                EventHandler<CalibrationStoppedEventArgs> handler = _calibrationStoppedHandlers;

                if (handler != null)
                {
                    CalibrationStoppedEventArgs myargs = new CalibrationStoppedEventArgs();

                    handler(this, myargs);
                }
            };

            DispatchEvent(eventCall, null);
        }
        #endregion

        #endregion
        
        #region Track Status
        /// <summary>
        /// Starts gaze delivery: the UInt32 pushed first is the same number GazeDataAddHandler uses
        /// as its channel, and an empty vector follows.
        /// </summary>
        public void StartTracking()
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushUInt32(1280); //SUBSCRIBE_GAZE
                _param_stack.PushVectorUInt32(new List<UInt32>()); // Not used by EXT
                this._messagePasser.ExecuteRequest(
                    1220, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            // Gaze data only reaches subscribers if GazeDataReceived also has a handler, since
            // that is what opens the connection on this channel.
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// Pushes the same number that StartTracking pushes, but no vector, and sends a different
        /// request code.
        /// </summary>
        public void StopTracking()
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushUInt32(1280); // UNSUBSCRIBE_GAZE
                this._messagePasser.ExecuteRequest(
                    1230, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        #region GazeDataReceived
        /// <summary>
        /// Has no caller in this class; GazeDataReceived changes _gazeDataReceivedHandlers
        /// directly.
        /// </summary>
        private event EventHandler<GazeDataEventArgs> _GazeDataReceived
        {
            add { lock (this) _gazeDataReceivedHandlers += value; }
            remove { lock (this) _gazeDataReceivedHandlers -= value; }
        }

        /// <summary>
        /// Subscribing opens the gaze channel connection; StartTracking is a separate call and is
        /// not made here.
        /// </summary>
        public event EventHandler<GazeDataEventArgs> GazeDataReceived
        {
            add
            {
                lock (_accessorLockGazeData)
                {
                    // The connection is ensured before the handler is added, so a message arriving
                    // right after this lock is released already has a list to read.
                    GazeDataAddHandler();
                    _gazeDataReceivedHandlers += value;
                }
            }

            remove
            {
                lock (_accessorLockGazeData)
                {
                    // Removing the last handler and then calling GazeDataRemoveHandler closes the
                    // channel inside the same lock.
                    _gazeDataReceivedHandlers -= value;

                    GazeDataRemoveHandler();
                }
            }
        }

        private void GazeDataAddHandler()
        {
            // One connection serves all gaze subscribers.
            if (_connectionGazeData == null)
            {
                _connectionGazeData = _messagePasser.AddDataHandler(
                    1280, 
                    _event_converter_GazeDataReceived, 
                    null);
            }
        }

        private void GazeDataRemoveHandler()
        {
            // Both checks prevent closing a connection that is still in use or one that is already
            // closed.
            if (_gazeDataReceivedHandlers == null && _connectionGazeData != null)
            {
                _messagePasser.RemoveDataHandler(_connectionGazeData);
                _connectionGazeData = null;
            }
        }

        /// <summary>
        /// Called once per gaze message. The whole sample is parsed before anything is posted, so
        /// the posted callback holds no reference to the parameter stack.
        /// </summary>
        private void _event_converter_GazeDataReceived(int opcode, UInt32 errorCode, ParamStackWrapper param, object userData)

        {
            GazeDataEventArgs myArgs = new GazeDataEventArgs();
            ParamStackReader reader = new ParamStackReader(param);
            // The reply is read as one DataTree and turned into a gaze item by the factory. The
            // item type depends on what GazeDataItemFactory.Create returns.
            myArgs.GazeDataItem = GazeDataItemFactory.Create(reader.ReadNext<DataTree>());

            {
                SendOrPostCallback eventCall = delegate
                {
                    // Handlers are looked up when the callback runs, so a subscriber removed in
                    // the meantime is not invoked.
                    EventHandler<GazeDataEventArgs> handler = _gazeDataReceivedHandlers;

                    if (handler != null)
                    {
                        handler(this, myArgs);
                    }
                };

                // RealTimeGazeData is read per message. The token only reaches context.Post as its
                // state argument, and the callback itself ignores state.
                if (RealTimeGazeData)
                {
                    DispatchEvent(eventCall, RealTimeToken.Instance);
                }
                else
                {
                    DispatchEvent(eventCall, null);
                }
            }
        }
        #endregion
        #endregion

        #region TrackBox
        /// <summary>
        /// Sends an empty stack; the reply holds eight 3D points.
        /// </summary>
        public TrackBox GetTrackBox()
        {
            AsyncResultNotifier<TrackBox> result = new AsyncResultNotifier<TrackBox>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1400, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetTrackBox))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        private static void _response_converter_GetTrackBox(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<TrackBox> notifier = (AsyncResultNotifier<TrackBox>)result;

            TrackBox trackBox = new TrackBox();
            // Points are read in reply order into Point1 through Point8. Each read consumes a node
            // prolog and three doubles, so the order of these lines must not change.
            trackBox.Point1 = ReadPointFromParamStack(reader);
            trackBox.Point2 = ReadPointFromParamStack(reader);
            trackBox.Point3 = ReadPointFromParamStack(reader);
            trackBox.Point4 = ReadPointFromParamStack(reader);
            trackBox.Point5 = ReadPointFromParamStack(reader);
            trackBox.Point6 = ReadPointFromParamStack(reader);
            trackBox.Point7 = ReadPointFromParamStack(reader);
            trackBox.Point8 = ReadPointFromParamStack(reader);

            notifier.Result = trackBox;
        }

        /// <summary>
        /// Shared by the track box, the X configuration reader and the X configuration change
        /// event, so all three expect the same node layout.
        /// </summary>
        static private Point3D ReadPointFromParamStack(ParamStackReader reader)
        {
            Point3D point = new Point3D();
            // The prolog is read and discarded only to move the reader past it; its contents are
            // not checked.
            reader.ReadNext<NodeProlog>(); // Point3D
            // The coordinates are read as doubles in X, Y, Z order.
            point.X = reader.ReadNext<double>();
            point.Y = reader.ReadNext<double>();
            point.Z = reader.ReadNext<double>();
            return point;
        }

        #region TrackBoxChanged
        /// <summary>
        /// Has no caller in this class; the public TrackBoxChanged accessors change the field
        /// directly.
        /// </summary>
        private event EventHandler<TrackBoxChangedEventArgs> _TrackBoxChanged
        {
            add { lock (this) _trackBoxChangedHandlers += value; }
            remove { lock (this) _trackBoxChangedHandlers -= value; }
        }

        /// <summary>
        /// Same lazy connection pattern as the other notification events, on its own lock.
        /// </summary>
        public event EventHandler<TrackBoxChangedEventArgs> TrackBoxChanged
        {
            add
            {
                lock (_accessorLockTrackBoxChanged)
                {
                    TrackBoxChangedAddHandler();

                    _trackBoxChangedHandlers += value;
                }
            }

            remove
            {
                lock (_accessorLockTrackBoxChanged)
                {
                    _trackBoxChangedHandlers -= value;

                    TrackBoxChangedRemoveHandler();
                }
            }
        }
        
        /// <summary>
        /// Opens the channel connection on the first subscription only.
        /// </summary>
        private void TrackBoxChangedAddHandler()
        {
            if (_connectionTrackBoxChanged == null)
            {
                _connectionTrackBoxChanged = _messagePasser.AddDataHandler(
                    1410, 
                    _event_converter_TrackBoxChanged, 
                    null);
            }
        }

        /// <summary>
        /// Removes the connection once no handlers remain.
        /// </summary>
        private void TrackBoxChangedRemoveHandler()
        {
            if (_trackBoxChangedHandlers == null && _connectionTrackBoxChanged != null)
            {
                _messagePasser.RemoveDataHandler(_connectionTrackBoxChanged);
                _connectionTrackBoxChanged = null;
            }
        }

        /// <summary>
        /// The message is not parsed. Subscribers receive empty args and must call GetTrackBox to
        /// read the new values.
        /// </summary>
        private void _event_converter_TrackBoxChanged(int opcode, UInt32 errorCode, ParamStackWrapper param, object userData)
        {
            SendOrPostCallback eventCall = delegate
            {
                EventHandler<TrackBoxChangedEventArgs> handler = _trackBoxChangedHandlers;

                if (handler != null)
                {
                    TrackBoxChangedEventArgs myType = new TrackBoxChangedEventArgs();

                    handler(this, myType);
                }
            };

            DispatchEvent(eventCall, null);
        }
        #endregion
        #endregion

        #region Extensions
        /// <summary>
        /// The id is cast to UInt32, so a negative id wraps, and any recorded failure is thrown
        /// after the wait.
        /// </summary>
        public void EnableExtension(int extensionId)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushUInt32((UInt32)extensionId);
                this._messagePasser.ExecuteRequest(
                    1800, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }


        /// <summary>
        /// Sends an empty stack; the converter reads a counted list of extension nodes.
        /// </summary>
        public IList<Extension> GetAvailableExtensions()
        {
            AsyncResultNotifier<IList<Extension>> result = new AsyncResultNotifier<IList<Extension>>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1810, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetAvailableExtensions)));
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        /// <summary>
        /// The layout read here is identical to the one in
        /// _response_converter_GetEnabledExtensions.
        /// </summary>
        private static void _response_converter_GetAvailableExtensions(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<IList<Extension>> notifier = (AsyncResultNotifier<IList<Extension>>)result;

            List<Extension> extensions = new List<Extension>();
            NodeProlog prolog = reader.ReadNext<NodeProlog>();
            // The count is one less than the prolog length because one UInt32 is read and
            // discarded before the extension nodes. For example, a prolog length of 4 yields that
            // value and then three extensions.
            UInt32 count = prolog.Length - 1;
            // This value is read only to advance the reader; it is not compared with count.
            reader.ReadNext<UInt32>();
            for (UInt32 i = 0; i < count; i++)
            {
                Extension extension = ReadExtensionFromParamStack(reader);
                extensions.Add(extension);
            }

            notifier.Result = extensions;
        }


        /// <summary>
        /// Same reply layout as GetAvailableExtensions but a different request code, so the two
        /// lists can differ.
        /// </summary>
        public IList<Extension> GetEnabledExtensions()
        {
            AsyncResultNotifier<IList<Extension>> result = new AsyncResultNotifier<IList<Extension>>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1820, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetEnabledExtensions))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        /// <summary>
        /// Reads the prolog, skips one UInt32, and then reads prolog.Length - 1 extension nodes, as
        /// the available-extensions converter does.
        /// </summary>
        private static void _response_converter_GetEnabledExtensions(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<IList<Extension>> notifier = (AsyncResultNotifier<IList<Extension>>)result;

            List<Extension> extensions = new List<Extension>();
            NodeProlog prolog = reader.ReadNext<NodeProlog>();
            UInt32 count = prolog.Length - 1;
            reader.ReadNext<UInt32>();
            for (UInt32 i = 0; i < count; i++)
            {
                Extension extension = ReadExtensionFromParamStack(reader);
                extensions.Add(extension);
            }

            notifier.Result = extensions;
        }

        /// <summary>
        /// Each extension is its own node: the prolog is skipped, then protocol version, id, name
        /// and realm are read in that order.
        /// </summary>
        static private Extension ReadExtensionFromParamStack(ParamStackReader reader)
        {
            Extension extension = new Extension();
            // The node prolog is consumed without checking its length.
            reader.ReadNext<NodeProlog>();
            extension.ProtocolVersion = (int)reader.ReadNext<UInt32>();
            extension.ExtensionId = (int)reader.ReadNext<UInt32>();
            extension.Name = reader.ReadNext<String>();
            extension.Realm = (int)reader.ReadNext<UInt32>();
            return extension;
        }
        
        #endregion
        
        #region XConfiguration
        /// <summary>
        /// Writes three Point3D nodes and then a tool-data node, in the same order the getter reads
        /// them back, and blocks until the reply arrives.
        /// </summary>
        public void SetXConfiguration(XConfiguration configuration)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper()) 
            {
                // Write the X-configuration
                WritePoint3DToParamStack(_param_stack, configuration.UpperLeft);
                // Upper left, upper right, lower left: GetXConfiguration and the change event read
                // the points in this same order.
                WritePoint3DToParamStack(_param_stack, configuration.UpperRight);
                WritePoint3DToParamStack(_param_stack, configuration.LowerLeft);
            
                // Finally, write empty 'XToolData'
                WriteEmptyToolDataToParamStack(_param_stack);
            
                this._messagePasser.ExecuteRequest(
                    1440, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        // This really belongs to DataTree, rather than ParamStack. 
        // But until we write a DataTree API, this is a workaround.
        static private void WritePoint3DToParamStack(ParamStackWrapper stack, Point3D point)
        {
            // The first argument of the prolog matches the three coordinate values pushed after
            // it; the second value is left as given.
            stack.PushNodeProlog(new NodeProlog(3, 8001)); // Point3D
            // The coordinates are pushed with PushFixed22x41, while the readers take them back as
            // doubles.
            stack.PushFixed22x41(point.X);
            stack.PushFixed22x41(point.Y);
            stack.PushFixed22x41(point.Z);
        }

        // Another ParamStack workaround.
        static private void WriteEmptyToolDataToParamStack(ParamStackWrapper stack)
        {
            // The prolog's first argument matches the single UInt32 pushed after it.
            stack.PushNodeProlog(new NodeProlog(1, 256)); // Handle
            // A fixed constant is always sent here, whatever the XConfiguration holds.
            stack.PushUInt32(12345); // missingToolCalibrationHandle
        }


        /// <summary>
        /// Sends an empty stack; the reply is three Point3D nodes with no tool-data node read.
        /// </summary>
        public XConfiguration GetXConfiguration()
        {
            AsyncResultNotifier<XConfiguration> result = new AsyncResultNotifier<XConfiguration>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    1430, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetXConfiguration))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        /// <summary>
        /// Reads only the three points; anything after them in the reply is left unread.
        /// </summary>
        private static void _response_converter_GetXConfiguration(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<XConfiguration> notifier = (AsyncResultNotifier<XConfiguration>)result;

            XConfiguration xconfig = new XConfiguration();
            xconfig.UpperLeft = ReadPointFromParamStack(reader);
            xconfig.UpperRight = ReadPointFromParamStack(reader);
            xconfig.LowerLeft = ReadPointFromParamStack(reader);

            notifier.Result = xconfig;
        }
        #endregion


        #region XConfigurationChanged
        /// <summary>
        /// Has no caller in this class; XConfigurationChanged changes _xconfigChangedHandlers
        /// directly.
        /// </summary>
        private event EventHandler<XConfigurationChangedEventArgs> _XConfigurationChanged
        {
            add { lock (this) _xconfigChangedHandlers += value; }
            remove { lock (this) _xconfigChangedHandlers -= value; }
        }

        /// <summary>
        /// Same lazy connection pattern as the other events, on its own lock and channel.
        /// </summary>
        public event EventHandler<XConfigurationChangedEventArgs> XConfigurationChanged
        {
            add
            {
                lock (_accessorLockXconfigChanged)
                {
                    XconfigChangedAddHandler();

                    _xconfigChangedHandlers += value;
                }
            }

            remove
            {
                lock (_accessorLockXconfigChanged)
                {
                    _xconfigChangedHandlers -= value;

                    XconfigChangedRemoveHandler();
                }
            }
        }

        /// <summary>
        /// Opens the channel connection on the first subscription only.
        /// </summary>
        private void XconfigChangedAddHandler()
        {
            if (_connectionXconfigChanged == null)
            {
                _connectionXconfigChanged = _messagePasser.AddDataHandler(
                    1450, 
                    _event_converter_xconfig_changed, 
                    null);
            }
        }

        /// <summary>
        /// Closes the connection once the handler list becomes empty.
        /// </summary>
        private void XconfigChangedRemoveHandler()
        {
            if (_xconfigChangedHandlers == null && _connectionXconfigChanged != null)
            {
                _messagePasser.RemoveDataHandler(_connectionXconfigChanged);
                _connectionXconfigChanged = null;
            }
        }

        /// <summary>
        /// Unlike the track box event, this parses the new configuration from the message, so
        /// subscribers get the values without another request.
        /// </summary>
        private void _event_converter_xconfig_changed(int opcode, UInt32 errorCode, ParamStackWrapper param, object userData)
        {
            XConfigurationChangedEventArgs myargs = new XConfigurationChangedEventArgs();
            ParamStackReader reader = new ParamStackReader(param);
            XConfiguration xconfig = new XConfiguration();
            // Uses the same three-point layout and order as _response_converter_GetXConfiguration.
            xconfig.UpperLeft = ReadPointFromParamStack(reader);
            xconfig.UpperRight = ReadPointFromParamStack(reader);
            xconfig.LowerLeft = ReadPointFromParamStack(reader);

            myargs.Configuration = xconfig;

            {
                SendOrPostCallback eventCall = delegate
                {
                    // The handler list is read when the posted callback runs, not when the message
                    // arrived.
                    EventHandler<XConfigurationChangedEventArgs> handler = _xconfigChangedHandlers;

                    if (handler != null)
                    {
                        handler(this, myargs);
                    }
                };

                DispatchEvent(eventCall, null);
            }
        }
        
        #endregion

        #region Illumination Modes
        /// <summary>
        /// Sends an empty stack; the reply is read as one list of strings.
        /// </summary>
        public IList<string> EnumerateIlluminationModes()
        {
            AsyncResultNotifier<IList<string>> result = new AsyncResultNotifier<IList<string>>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    2030, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_EnumerateIlluminationModes))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        private static void _response_converter_EnumerateIlluminationModes(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<IList<string>> notifier = (AsyncResultNotifier<IList<string>>)result;

            // A single ReadNext yields the whole list, as in EnumerateFrameRates.
            IList<string> modes = reader.ReadNext<IList<string>>();

            notifier.Result = modes;
        }

        /// <summary>
        /// The mode string is pushed unchanged and not checked against EnumerateIlluminationModes.
        /// </summary>
        public void SetIlluminationMode(string illuminationMode)
        {
            AsyncResultNotifier<Empty> result = new AsyncResultNotifier<Empty>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                _param_stack.PushString(illuminationMode);
                this._messagePasser.ExecuteRequest(
                    2020, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result)
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            result.RaiseExceptionIfNecessary ();
        }

        /// <summary>
        /// Sends an empty stack and returns the mode string that the converter stored, without
        /// calling RaiseExceptionIfNecessary.
        /// </summary>
        public String GetIlluminationMode()
        {
            AsyncResultNotifier<String> result = new AsyncResultNotifier<String>();
            
            using (ParamStackWrapper _param_stack = new ParamStackWrapper())
            {
                this._messagePasser.ExecuteRequest(
                    2010, 
                    _param_stack, 
                    AsyncResponseHandler.DefaultHandler, 
                    new AsyncResponseHandler(result, new ParamStackConverter(_response_converter_GetIlluminationMode))
                );
            }
            
            result.AsyncWaitHandle.WaitOne();
            return result.Result;
        }

        /// <summary>
        /// The reply holds one string, which becomes Result.
        /// </summary>
        private static void _response_converter_GetIlluminationMode(IAsyncResult result, ParamStackWrapper paramStack)
        {
            ParamStackReader reader = new ParamStackReader(paramStack);
            AsyncResultNotifier<String> notifier = (AsyncResultNotifier<String>)result;

            String mode = reader.ReadNext<String>();

            notifier.Result = mode;
        }
        
        #endregion
    }
}
