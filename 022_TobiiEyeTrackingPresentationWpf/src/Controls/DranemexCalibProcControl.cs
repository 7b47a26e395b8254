/*
 * Draws a calibration stimulus that a calibration procedure steers across the control. A view
 * model built from an IDranemexCalibProc holds the settings and raises Starting, MoveToPoint,
 * ActivateStimuli, DeactivateStimuli and Completing. This control answers each event by animating
 * its StimuliPosition and StimuliSize dependency properties, or by loading and looping a video in
 * the template. The handlers run the UI work through Dispatcher.Invoke, then block their own
 * calling thread on a ManualResetEvent until an animation ends or media loads, so the procedure
 * advances only once the screen has caught up. Assign the proxy settings after SetCalibProc,
 * because without a view model they are dropped.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Tobii.EyeTracking.Presentation.Wpf.Controls
{
    /// <summary>
    /// The template must supply PART_Stimuli as a ContentControl; OnStarting throws when it is
    /// missing.
    /// </summary>
    [TemplatePart(Name = "PART_Stimuli", Type = typeof(ContentControl))]
    public class DranemexCalibProcControl : Control
    {        
        /// <summary>
        /// Null until SetCalibProc gets a non-null procedure; every proxy property and handler
        /// checks it first.
        /// </summary>
        private DranemexCalibProcControlViewModel _viewModel;
        /// <summary>
        /// Becomes true the first time a video start attaches the Completing cleanup, and is never
        /// reset.
        /// </summary>
        private bool _isInitialized;
        private ContentControl _partStimuli;

		/// <summary>
		/// Target of the move animation in OnMoveToPoint; starts at (0,0).
		/// </summary>
		public static readonly DependencyProperty StimuliPositionProperty = DependencyProperty.Register("StimuliPosition", typeof(Point), typeof(DranemexCalibProcControl), new PropertyMetadata(new Point(0, 0)));
        /// <summary>
        /// Target of the shrink-and-pulse animation in OnActivateStimuli; has no explicit default.
        /// </summary>
        public static readonly DependencyProperty StimuliSizeProperty = DependencyProperty.Register("StimuliSize", typeof(Size), typeof(DranemexCalibProcControl));

        private double _screenRotation;

        static DranemexCalibProcControl()
        {
            // Points the default style lookup at this type, so the theme's style and template are
            // applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DranemexCalibProcControl), new FrameworkPropertyMetadata(typeof(DranemexCalibProcControl)));
        }

        public DranemexCalibProcControl()
        {
            // The mouse cursor is hidden while the pointer is over the control.
            Cursor = Cursors.None;

            // Keeps the view model's ViewSize in step with later layout changes; the first value
            // is seeded in SetCalibProc.
            SizeChanged += (s, e) => {
                if (_viewModel != null)
                    _viewModel.ViewSize = e.NewSize;
            };
        }

        public DranemexCalibProcControl(IDranemexCalibProc calibProc)
            : this()
        {
            SetCalibProc(calibProc);
        }

        /// <summary>
        /// Replaces the procedure. Passing null detaches the old view model and clears DataContext.
        /// </summary>
        public void SetCalibProc(IDranemexCalibProc calibProc)
        {
            // Detaches from the previous view model first, so its events no longer reach this
            // control.
            if (_viewModel != null)
                Unsubscribe();

            _viewModel = calibProc != null ? new DranemexCalibProcControlViewModel(calibProc) : null;

            if (_viewModel != null)
            {
                // SizeChanged fires only on later changes, so the current actual size is copied in
                // now; before the first layout this is 0 by 0.
                _viewModel.ViewSize = new Size(ActualWidth, ActualHeight);
                Subscribe();
            }

            // Template bindings then resolve against the view model, or against nothing when it is
            // null.
            DataContext = _viewModel;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Cached for OnStarting; the field stays null if the part is missing or is not a
            // ContentControl.
            _partStimuli = GetTemplateChild("PART_Stimuli") as ContentControl;
        }

        public Point StimuliPosition
		{
            get { return (Point)GetValue(StimuliPositionProperty); }
            set { SetValue(StimuliPositionProperty, value); }
        }

		public Size StimuliSize
		{
            get { return (Size)GetValue(StimuliSizeProperty); }
            set { SetValue(StimuliSizeProperty, value); }
        }

        /// <summary>
        /// Each proxy property below follows one pattern. The getter returns the view model's
        /// value, or the shown fallback when there is none. The setter silently discards the value
        /// when there is no view model.
        /// </summary>
        public TimeSpan MediaLoadTimeout
        {
            get { return _viewModel != null ? _viewModel.MediaLoadTimeout : TimeSpan.FromSeconds(10); }
            set
            {
                if (_viewModel == null) return;
                _viewModel.MediaLoadTimeout = value;
            }
        }

        public Brush BackgroundBrush
        {
            get { return _viewModel != null ? _viewModel.BackgroundBrush : Brushes.Black; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.BackgroundBrush = value;
            }
        }

        public Brush StimuliBrush
        {
            get { return _viewModel != null ? _viewModel.StimuliBrush : Brushes.White; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.StimuliBrush = value;
            }
        }

        public Brush StimuliCenterBrush
        {
            get { return _viewModel != null ? _viewModel.StimuliCenterBrush : Brushes.Black; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.StimuliCenterBrush = value;
            }
        }

        public Size StimuliCenterSize
        {
            get { return _viewModel != null ? _viewModel.StimuliCenterSize : new Size(4, 4); }
            set
            {
                if (_viewModel == null) return;
                _viewModel.StimuliCenterSize = value;
            }
        }

        public Size OriginalStimuliSize
        {
            get { return _viewModel != null ? _viewModel.OriginalStimuliSize : new Size(35, 35); }
            set
            {
                if (_viewModel == null) return;
                _viewModel.OriginalStimuliSize = value;
            }
        }

        public double StimuliSizeShrinkFactor
        {
            get { return _viewModel != null ? _viewModel.StimuliSizeShrinkFactor : 0.8; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.StimuliSizeShrinkFactor = value;
            }
        }

        public bool AnimateStimuliSize
        {
            // Reads false when no view model is set.
            get { return _viewModel != null && _viewModel.AnimateStimuliSize; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.AnimateStimuliSize = value;
            }
        }

        public bool AnimateStimuliMove
        {
            get { return _viewModel != null && _viewModel.AnimateStimuliMove; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.AnimateStimuliMove = value;
            }
        }

        public TimeSpan StimuliMoveDuration
        {
            get { return _viewModel != null ? _viewModel.StimuliMoveDuration : TimeSpan.FromSeconds(1.2); }
            set
            {
                if (_viewModel == null) return;
                _viewModel.StimuliMoveDuration = value;
            }
        }

        public bool UseFixedStimuliMoveDuration
        {
            // Unlike the other flags, this reads true when no view model is set.
            get { return _viewModel == null || _viewModel.UseFixedStimuliMoveDuration; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.UseFixedStimuliMoveDuration = value;
            }
        }

        /// <summary>
        /// Used in OnMoveToPoint as position units per second when the move duration is not fixed.
        /// </summary>
        public int StimuliMoveSpeed
        {
            get { return _viewModel != null ? _viewModel.StimuliMoveSpeed : 800; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.StimuliMoveSpeed = value;
            }
        }

        public double DpiScaleFactor
        {
            get { return _viewModel != null ? _viewModel.DpiScaleFactor : 1; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.DpiScaleFactor = value;
            }
        }

        public DranemexCalibStimuliType StimuliType
        {
            get { return _viewModel != null ? _viewModel.StimuliType : DranemexCalibStimuliType.Dot; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.StimuliType = value;
            }
        }

        public Uri StimuliSource
        {
            get { return _viewModel != null ? _viewModel.StimuliSource : null; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.StimuliSource = value;
            }
        }

        public double ScreenRotation
        {
            get { return _viewModel != null ? _viewModel.ScreenRotation : 0; }
            set
            {
                if (_viewModel == null) return;
                _viewModel.ScreenRotation = value;
            }
        }

        /// <summary>
        /// Calls the view model's own Subscribe and then attaches the five handlers; Unsubscribe
        /// undoes both halves.
        /// </summary>
        private void Subscribe()
        {
            if (_viewModel == null) return;

            _viewModel.Subscribe();
            _viewModel.Starting += OnStarting;
            _viewModel.MoveToPoint += OnMoveToPoint;
            _viewModel.ActivateStimuli += OnActivateStimuli;
            _viewModel.DeactivateStimuli += OnDeactivateStimuli;
            _viewModel.Completing += OnCompleting;
        }

        private void Unsubscribe()
        {
            if (_viewModel == null) return;

            _viewModel.Unsubscribe();
            _viewModel.Starting -= OnStarting;
            _viewModel.MoveToPoint -= OnMoveToPoint;
            _viewModel.ActivateStimuli -= OnActivateStimuli;
            _viewModel.DeactivateStimuli -= OnDeactivateStimuli;
            _viewModel.Completing -= OnCompleting;
        }

        /// <summary>
        /// Checks the stimulus settings on the UI thread. For video, it starts playback and blocks
        /// this thread until the media opens, fails or MediaLoadTimeout passes. Any error is
        /// collected and rethrown here, after cleanup, to whoever raised Starting.
        /// </summary>
        private void OnStarting(object sender, EventArgs e)
        {
            var exception = default(Exception);

			// A ManualResetEvent will be used to timeout the dispatcher if the media fails to load in a timely manner
            var waitHandle = new ManualResetEvent(false);
            MediaElement loadHost = null;
            RoutedEventHandler onOpened = null;
            EventHandler<ExceptionRoutedEventArgs> onFailed = null;
            
            // Invoke runs synchronously, so exception, loadHost and the handlers are already
            // assigned when it returns.
            Dispatcher.Invoke((Action<EventArgs>)((args) => {
                if (_partStimuli == null)
                {
                    exception = new InvalidOperationException("Stimuli control part not found");
                }

                // A dot needs no setup beyond the PART_Stimuli check.
                switch (StimuliType)
                {
                    case DranemexCalibStimuliType.Dot:
                        break;
                    case DranemexCalibStimuliType.Video:
                    case DranemexCalibStimuliType.Image:

                        if (StimuliSource == null)
                        {
                            exception = new InvalidOperationException("Stimuli source not specified");
                            return;
                        }

                        // The extension is lowercased and includes the dot, so "Stim.MP4" is
                        // matched as ".mp4" against the view model's format lists.
                        var extension = (Path.GetExtension(StimuliSource.OriginalString) ?? string.Empty).ToLower();

                        if (StimuliType == DranemexCalibStimuliType.Image && !_viewModel.ImageFormats.Contains(extension))
                        {
                            exception = new NotSupportedException("Unsupported stimuli source image format");
                            return;
                        }

                        if (StimuliType == DranemexCalibStimuliType.Video && !_viewModel.VideoFormats.Contains(extension))
                        {
                            exception = new NotSupportedException("Unsupported stimuli source video format");
                            return;
                        }

                        if (StimuliType == DranemexCalibStimuliType.Video)
                        {
                            // If PART_Stimuli or its PART_MediaHost MediaElement is missing,
                            // nothing plays and no exception is set, so the wait below runs the
                            // full MediaLoadTimeout and ends in a TimeoutException.
                            var partStimuli = GetTemplateChild("PART_Stimuli") as ContentControl;

                            if (partStimuli != null)
                            {
                                var mediaHost = partStimuli.Template.FindName("PART_MediaHost", partStimuli) as MediaElement;

                                if (mediaHost != null)
                                {
                                    try
                                    {
                                        // The completion handler is attached only on the first
                                        // video start, so repeated starts do not stack it.
                                        if (!_isInitialized)
                                        {
                                            // This lambda holds the first media host found, and on
                                            // completion it stops that host's replay loop.
                                            _viewModel.Completing += (object o, DranemexCalibProcCompletedEventArgs eventArgs) =>
                                            {
                                                mediaHost.MediaEnded -= MediaHostOnMediaEnded;
                                            };

                                            _isInitialized = true;
                                        }

                                        // Safely clean up event subscription
                                        mediaHost.MediaEnded -= MediaHostOnMediaEnded;
                                        // Removing a handler that is not attached does nothing, so
                                        // this pair always leaves exactly one MediaEnded
                                        // subscription.
                                        mediaHost.MediaEnded += MediaHostOnMediaEnded;

                                        // These handlers belong to this call's wait handle and
                                        // are detached once the wait ends.
                                        onOpened = (s, arg) => waitHandle.Set();
                                        // A load failure is recorded and wakes the waiting thread,
                                        // which then rethrows it.
                                        onFailed = (s, arg) =>
                                        {
                                            exception = arg.ErrorException;
                                            waitHandle.Set();
                                        };
                                        mediaHost.MediaOpened += onOpened;
                                        mediaHost.MediaFailed += onFailed;
                                        loadHost = mediaHost;
                                        
                                        // Both load handlers are attached before Play, so an open
                                        // or a failure raised by Play is not missed.
                                        mediaHost.Play();

                                    }
                                    catch (Exception ex)
                                    {
                                        // Anything thrown while hooking up or starting playback is
                                        // rethrown after the wait is skipped.
                                        exception = ex;
                                    }
                                }
                            }
                        }

                        break;
                }
            }), e);

			// Wait until the media is loaded or the timeout occurs
            if (StimuliType == DranemexCalibStimuliType.Video && exception == null)
            {
                // This thread can block here without blocking the Dispatcher
                bool loadWasSuccessful = waitHandle.WaitOne(MediaLoadTimeout);
                
                // WaitOne returns false only when the timeout passed before either load handler
                // fired.
                if (!loadWasSuccessful)
                {
                    exception = new TimeoutException("Failed to load media in a timely manner");
                }
            }

            // loadHost is set only when the load handlers were attached. Detaching them on the UI
            // thread stops a later open of the same element from touching the disposed wait
            // handle.
            if (loadHost != null)
            {
                Dispatcher.Invoke((Action)(() => {
                    loadHost.MediaOpened -= onOpened;
                    loadHost.MediaFailed -= onFailed;
                }));
            }

            waitHandle.Dispose();

            if (exception != null)
            {
                // Rethrown on the calling thread, not inside the Dispatcher call.
                throw exception;
            }    
        }

        /// <summary>
        /// Rewinds and replays the video each time it ends, looping it until Completing detaches
        /// this handler.
        /// </summary>
        private void MediaHostOnMediaEnded(object sender, RoutedEventArgs routedEventArgs)
        {
            var mediaHost = sender as MediaElement;

            if (mediaHost == null)
            {
                return;
            }

            mediaHost.Position = TimeSpan.Zero;
            mediaHost.Play();
        }

        /// <summary>
        /// Moves the stimulus from StimuliPos to NextStimuliPos and returns only after the move
        /// time has passed, whether or not the move is animated.
        /// </summary>
        private void OnMoveToPoint(object sender, DranemexCalibPointEventArgs e)
        {
            if (_viewModel == null) return;

            // Straight-line distance, e.g. (100,100) to (400,500) gives dx 300, dy 400 and a
            // distance of 500.
            var distance = Math.Sqrt(Math.Pow(_viewModel.StimuliPos.X - _viewModel.NextStimuliPos.X, 2) + Math.Pow(_viewModel.StimuliPos.Y - _viewModel.NextStimuliPos.Y, 2));
            // With speed-based timing, that distance of 500 at a StimuliMoveSpeed of 800 gives
            // 0.625 seconds.
            var duration = UseFixedStimuliMoveDuration ? _viewModel.StimuliMoveDuration : TimeSpan.FromSeconds(distance / _viewModel.StimuliMoveSpeed);
            
			// Animated moves keep the stimulus visible while it travels, eased in for the first
			// half and out for the second.
			if (_viewModel.AnimateStimuliMove)
            {
				_viewModel.StimuliVisibility = Visibility.Visible;
			
				var waitHandle = new ManualResetEvent(false);

				Dispatcher.Invoke((Action<DranemexCalibPointEventArgs>)((arg) => {
					var anim = new PointAnimation
					{
						From = _viewModel.StimuliPos,
						To = _viewModel.NextStimuliPos,
						Duration = duration,
						AccelerationRatio = 0.5,
						DecelerationRatio = 0.5
					};

					anim.Completed += (s, empty) => 
					{ 
						// If the animation completed then signal the event, otherwise the control stimuli might never be shown
						waitHandle.Set();
					};

					// The running animation overrides any local StimuliPosition value until it is
					// replaced or cleared.
					BeginAnimation(StimuliPositionProperty, anim);
				}), new [] { e });

				// Blocks the procedure's thread until the animation's Completed event fires.
				waitHandle.WaitOne();
				waitHandle.Dispose();
			}
			else
			{
				// Without animation the stimulus is hidden and the thread just waits out the same
				// duration.
				_viewModel.StimuliVisibility = Visibility.Hidden;
                Thread.Sleep(duration);               
			}
		}

        /// <summary>
        /// Shows the stimulus. When size animation is on, it also shrinks the stimulus and then
        /// pulses it until deactivated.
        /// </summary>
        private void OnActivateStimuli(object sender, EventArgs e)
        {
            if (_viewModel == null) return;
            
			_viewModel.StimuliVisibility = Visibility.Visible;

            if (!_viewModel.AnimateStimuliSize) return;

			// With an OriginalStimuliSize of 35 by 35 and a factor of 0.8, the smallest size is 35
			// × 0.2 = 7.
			var minSize = new Size(
				_viewModel.OriginalStimuliSize.Width * (1 - _viewModel.StimuliSizeShrinkFactor),
				_viewModel.OriginalStimuliSize.Height * (1 - _viewModel.StimuliSizeShrinkFactor)
			);

			// With the same numbers, the largest size is 35 × (1 − 0.56) = 15.4, so the pulse
			// stays between 7 and 15.4.
			var maxSize = new Size(
				_viewModel.OriginalStimuliSize.Width * (1 - (_viewModel.StimuliSizeShrinkFactor * 0.7)),
				_viewModel.OriginalStimuliSize.Height * (1 - (_viewModel.StimuliSizeShrinkFactor * 0.7))
			);
			
			//transition to smaller size
			var waitHandle = new ManualResetEvent(false);

			Dispatcher.Invoke((Action)(() => {
				var anim = new SizeAnimation
				{
					From = _viewModel.OriginalStimuliSize,
					To = minSize,
					Duration = TimeSpan.FromSeconds(0.4),
					AccelerationRatio = 0.5,
					DecelerationRatio = 0.5
				};

				anim.Completed += (s, empty) => waitHandle.Set();
								BeginAnimation(StimuliSizeProperty, anim);
			}));

			// The handler returns only after the 0.4 second shrink, so the pulse always starts
			// from minSize.
			waitHandle.WaitOne();
			waitHandle.Dispose();

			//then transition to bigger size and bounce infinitely
			Dispatcher.Invoke((Action)(() => {
				var anim = new SizeAnimation
				{
					From = minSize,
					To = maxSize,
					Duration = TimeSpan.FromSeconds(0.5),
					AutoReverse = true,
					RepeatBehavior = RepeatBehavior.Forever,
					AccelerationRatio = 0.5,
					DecelerationRatio = 0.5
				};			
								// This animation replaces the shrink and repeats until
								// OnDeactivateStimuli or OnCompleting clears it.
								BeginAnimation(StimuliSizeProperty, anim);
			}));
        }

        private void OnDeactivateStimuli(object sender, EventArgs e)
        {
            Dispatcher.Invoke((Action)(() => {
                // Passing null removes the pulse animation, and StimuliSize falls back to its base
                // value.
                BeginAnimation(StimuliSizeProperty, null);
                if (_viewModel != null) {
                    // With animated moves the stimulus stays visible so it can be seen travelling
                    // to the next point.
                    _viewModel.StimuliVisibility = AnimateStimuliMove ? Visibility.Visible : Visibility.Hidden;
                }
            }));
        }

        /// <summary>
        /// Ends the session by stopping any size animation and hiding the stimulus.
        /// </summary>
        private void OnCompleting(object sender, DranemexCalibProcCompletedEventArgs e)
        {
            Dispatcher.Invoke((Action<DranemexCalibProcCompletedEventArgs>)((arg) => {
                BeginAnimation(StimuliSizeProperty, null);
                if (_viewModel != null) {
                    _viewModel.StimuliVisibility = Visibility.Hidden;
                }
            }), new[] { e });
        }
    }
}
