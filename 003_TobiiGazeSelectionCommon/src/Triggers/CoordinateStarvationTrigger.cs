/*
 * Fires Triggered on refresh-pump ticks once no coordinate has arrived for
 * TriggerTimeoutMilliseconds. Adding the first handler hooks coordinate changes, low-level mouse
 * move/down/up and the pump's Refreshed event, and resets the last timestamp; removing the last
 * handler unhooks all of them. Coordinate events record the current time from the date-time
 * provider. Real (non-injected) mouse events set that time 5 seconds into the future. Each tick
 * compares the elapsed time with the timeout. Once starved, every tick fires again until a
 * coordinate or mouse event updates the timestamp. MEF exports it as an ITrigger with Id
 * "CoordinateStarvationTrigger".
 */
using System;
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Common.Triggers
{
    /// <summary>
    /// Trigger that will provide a trigger when a timeout has passed without any new coordinate
    /// since the Trigger was subscribed.
    /// </summary>
    [Export(typeof(ITrigger))]
    [ExportMetadata("Id", "CoordinateStarvationTrigger")]
    public class CoordinateStarvationTrigger : ITrigger
    {
        /// <summary>
        /// All timing reads this provider, which lets tests control the clock.
        /// </summary>
        private readonly IDateTimeProvider _datetimeProvider;
        private readonly ICoordinateProvider _coordinateProvider;
        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;
        private readonly IRefreshPump _refreshPump;

        /// <summary>
        /// Time of the last coordinate, or of the last real mouse event plus 5 s. DateTime.MaxValue
        /// means nothing has arrived since subscribing; currentTime minus MaxValue is negative, so
        /// no trigger fires until something arrives.
        /// </summary>
        private DateTime _lastTimestamp;
        /// <summary>
        /// Makes the handler-list change and the hooking or unhooking of sources happen together;
        /// the event handlers themselves do not take this lock.
        /// </summary>
        private readonly object _lockObject = new object();
        private EventHandler<TriggeredEventArgs> _triggered;
        
        //For MEF
        [ImportingConstructor]
        public CoordinateStarvationTrigger(ICoordinateProvider coordinateProvider, ILowLevelHooksWrapper lowLevelHooksWrapper, IDateTimeProvider dateTimeProvider, Tobii.GazeSelection.Common.Settings.ISettingsStore settingsStore)
            :this(coordinateProvider, lowLevelHooksWrapper, settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.CoordinateStarvationTriggerTimeout), dateTimeProvider, new DispatcherTimerRefreshPump(TimeSpan.FromMilliseconds(settingsStore.GetValueOrDefault<int>(GazeSelectionSettings.DefaultMillisecondsBetweenRefresh))))
        {
        }

        /// <param name="coordinateProvider">The source of coordinates.</param>
        /// <param name="dateTimeProvider">The source for timestamps. (It's a provider so we can change the time for testing).</param>
        /// <param name="timeout">The time, in Milliseconds, until a Trigger event is raised </param>
        /// <param name="refreshPump">The RefreshPump which is calling this Trigger</param>
        /// 
        /// <remarks>
        /// The TimeoutTrigger is relying on the RefreshPump calling this Trigger evenly and often.
        /// </remarks>
        public CoordinateStarvationTrigger(ICoordinateProvider coordinateProvider, ILowLevelHooksWrapper lowLevelHooksWrapper, Int32 timeout, IDateTimeProvider dateTimeProvider, IRefreshPump refreshPump)
        {
            if (coordinateProvider == null)
            {
                throw new ArgumentNullException("coordinateProvider");
            }

            if (lowLevelHooksWrapper == null)
            {
                throw new ArgumentNullException("lowLevelHooksWrapper");
            }


            if (dateTimeProvider == null)
            {
                throw new ArgumentNullException("dateTimeProvider");
            }

            if(refreshPump == null)
            {
                throw new ArgumentNullException("refreshPump");
            }

            // Rejects zero and negative values. With zero, every tick after the first coordinate
            // would fire, because elapsed time is always >= 0.
            if(timeout <= 0)
            {
                throw new ArgumentException("Timeout must be grater than zero");
            }
            
            TriggerTimeoutMilliseconds = timeout;
            _datetimeProvider = dateTimeProvider;
            _coordinateProvider = coordinateProvider;
            _lowLevelHooksWrapper = lowLevelHooksWrapper;

            _refreshPump = refreshPump;
            // The pump starts here and keeps running without subscribers; only the Refreshed
            // handler is attached lazily.
            _refreshPump.StartPumping();

            _lastTimestamp = DateTime.MaxValue;
        }
        
        public event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                lock (_lockObject)
                {
                    if (_triggered == null)
                    {
                        _coordinateProvider.CoordinateChanged += CoordinateChangedHandler;
                        _lowLevelHooksWrapper.MouseMoved += OnLowLevelMouseHookEvent;
                        _lowLevelHooksWrapper.MouseDown += OnLowLevelMouseHookEvent;
                        _lowLevelHooksWrapper.MouseUp += OnLowLevelMouseHookEvent;
                        _refreshPump.Refreshed += RefreshedHandler;

                        // Discards any timestamp from an earlier subscription; timing restarts at
                        // the next coordinate or mouse event.
                        _lastTimestamp = DateTime.MaxValue; //Reset last timestamp

                    }
                    _triggered += value;
                }
            }

            remove
            {
                lock (_lockObject)
                {
                    _triggered -= value;
                    if (_triggered == null)
                    {
                        _coordinateProvider.CoordinateChanged -= CoordinateChangedHandler;
                        _lowLevelHooksWrapper.MouseMoved -= OnLowLevelMouseHookEvent;
                        _lowLevelHooksWrapper.MouseDown -= OnLowLevelMouseHookEvent;
                        _lowLevelHooksWrapper.MouseUp -= OnLowLevelMouseHookEvent;
                        _refreshPump.Refreshed -= RefreshedHandler;
                    }
                }
            }
        }
        
        public int TriggerTimeoutMilliseconds { get; set; }

        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            _lastTimestamp = _datetimeProvider.CurrentTime;
        }

        private void OnLowLevelMouseHookEvent(object sender, ZalreRia.SharedComponents.Utilities.LowLevelMouseEventArgs lowLevelMouseEventArgs)
        {
            // Injected mouse events are ignored. A real one pushes the timestamp 5 s ahead, so
            // with a 1000 ms timeout nothing fires until 6 s after it, unless a coordinate arrives
            // first and resets the timestamp to now.
            if (!lowLevelMouseEventArgs.IsInjected)
                _lastTimestamp = _datetimeProvider.CurrentTime.AddSeconds(5); // Postpone the timeout by 5 seconds after real mouse activity
        }
        

        private void RefreshedHandler(object sender, EventArgs e)
        {
           
            // Starvation is detected only on pump ticks, so firing can lag the timeout by up to
            // one refresh interval.
            var currentTimestamp = _datetimeProvider.CurrentTime;

            if(TimeoutIsReached(currentTimestamp))
            {
                // The local copy keeps a concurrent unsubscribe from nulling the delegate between
                // the check and the call.
                var triggered = _triggered;
                if(triggered != null)
                {
                    triggered(this, new TriggeredEventArgs(new Nil()));
                }
            }
        }

        private bool TimeoutIsReached(DateTime currentTime)
        {
            // Example: last coordinate at 10:00:00.000 with a 500 ms timeout. A tick at .400 sees
            // 400 ms and does nothing; a tick at .500 sees exactly 500 ms and fires, because the
            // test is >=.
            TimeSpan timeSinceLastHit = currentTime - _lastTimestamp;
            TimeSpan triggerTimeoutTimeSpan = TimeSpan.FromMilliseconds(TriggerTimeoutMilliseconds);

            // The timestamp is not reset after firing, so each later tick fires again while
            // starvation lasts.
            return timeSinceLastHit >= triggerTimeoutTimeSpan;
        }
    }
}
