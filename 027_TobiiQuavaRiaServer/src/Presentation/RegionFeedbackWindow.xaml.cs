/*
 * Positions a non-activating, click-through window over the bounding rect of the interaction
 * object being looked at, and switches between a feedback indicator and an activation indicator
 * inside it. Public entry points that touch the window re-dispatch themselves synchronously onto
 * the UI thread at Send priority. ShowFeedback records the current bounding rect, which
 * ShowActivation then reuses, and HideFeedback clears it so the next ShowFeedback sees a change
 * and repositions. SetDwellProgress restarts the dwell animation for objects that use dwell
 * activation. After Dispose, ShowFeedback, ShowActivation, HideFeedback and SetDwellProgress
 * return without effect.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using Tobii.QuavaRia.Server.Interaction;
using Tobii.QuavaRia.Common;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.PlatformServices.Win32;
using System.Windows.Threading;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.Presentation
{
    /// <summary>
    /// Window that shows the feedback, downsampling and motor function area visualization.
    /// </summary>
    public partial class RegionFeedbackWindow : Window, IRegionFeedbackWindow, IDisposable
    {
        private readonly ServerInteractionManager _interactionManager;
        private readonly IProvideSettings _settingsProvider;
        private readonly IErrorReportingService _errorReportingService;
        private Boolean _disposed;
        /// <summary>
        /// Last rect applied to the window, in logical units before DPI scaling; HideFeedback sets
        /// it to Rect.Empty.
        /// </summary>
        private Rect _currentBoundingRect;
        /// <summary>
        /// Native window handle, captured once the HWND exists in SourceInitialized.
        /// </summary>
        private IntPtr _handle;
        /// <summary>
        /// Multiplier from logical rect to window units; UpdateBoundsToBoundingRectAndShow re-reads
        /// it when it falls outside 0..1.
        /// </summary>
        private double _dpiFactor = 1;

        /// <summary>
        /// Initializes a new instance of the RegionFeedbackWindow class.
        /// </summary>
        /// <param name="interactionManager">The interaction manager.</param>
        /// <param name="settingsProvider">Collects the provided settings.</param>
        /// <param name="errorReportingService">The error reporting service.</param>
        public RegionFeedbackWindow(ServerInteractionManager interactionManager, IProvideSettings settingsProvider, IErrorReportingService errorReportingService)
        {
            if (interactionManager == null)
            {
                throw new ArgumentNullException("interactionManager");
            }

            if (settingsProvider == null)
            {
                throw new ArgumentNullException("settingsProvider");
            }

            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            _disposed = false;
            _interactionManager = interactionManager;
            _settingsProvider = settingsProvider;
            _errorReportingService = errorReportingService;
            this._errorReportingService.LogInfoFormat("RegionFeedbackWindow Initialize");

            InitializeComponent();

            // Always start non active to avoid accidental activations (internal special handling to avoid activation _findings_).
            SourceInitialized += (sender, args) =>
                                 {
                                     // SourceInitialized is the earliest point the HWND exists.
                                     // The read-modify-write keeps existing extended styles;
                                     // WS_EX_NOACTIVATE keeps the window from taking focus when
                                     // shown, and WS_EX_TRANSPARENT lets mouse input pass through
                                     // to windows below.
                                     this._handle = WindowExtensions.GetHandle(this);

                                     int style = User32.GetWindowLong(this._handle, (int)WindowLongFlags.GWL_EXSTYLE);
                                     style |= (int)WindowStyles.WS_EX_NOACTIVATE;
                                     style |= (int)WindowStyles.WS_EX_TRANSPARENT;
                                     User32.SetWindowLong(this._handle, (int)WindowLongFlags.GWL_EXSTYLE, style);
                                 };

            Loaded += (s, e) => NativeMethods.SetHiddenOwnerTopmost(this);

            this._dpiFactor = ScreenUtilities.GetScreenDpiScaleFactor();
            // Only the feedback indicator gets initial settings here; the activation indicator
            // receives settings only through the FeedbackSettings setter.
            _feedbackIndicator.FeedbackSettings = new FeedbackSettings();
        }

        /// <summary>
        /// Gets or sets the feedback settings
        /// </summary>
        public FeedbackSettings FeedbackSettings
        {
            get
            {
                return _feedbackIndicator.FeedbackSettings;
            }
            set
            {
                // Both indicators get the same settings instance, so later changes to it affect
                // both.
                _feedbackIndicator.FeedbackSettings = value;
                _activationIndicator.FeedbackSettings = value;
            }
        }

        /// <summary>
        /// Shows feedback for the ClientInteractionObject.
        /// </summary>
        /// <param name="interactionObject">The interaction object that feedback shall be provided for.</param>
        /// <param name="state">The feedback state.</param>
        public void ShowFeedback(ClientInteractionObject interactionObject, FeedbackState state)
        {
            if (interactionObject == null)
            {
                throw new ArgumentNullException("interactionObject");
            }

            if (this._disposed)
            {
                return;
            }

            // Called off the UI thread, the call is replayed on the dispatcher and the caller
            // blocks until it finishes.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Send, new Action<ClientInteractionObject, FeedbackState>(this.ShowFeedback), interactionObject, state);
                return;
            }
            // Activation does not update the window bounds; it reuses the rect left by the
            // previous feedback call.
            if (state == FeedbackState.Activation)
            {
                ShowActivation(interactionObject);
                return;
            }
            
            this._errorReportingService.LogDebug(string.Format("SERVER: ShowFeedback() called with state {0}.", state));

            // Runs before the mute check, so a muted region can still change the indicator
            // template.
            this.UpdateFeedbackIndicatorTemplate(interactionObject);

            if (interactionObject is InteractionRegion && interactionObject.CanActivate == false)
            {
                // No feedback for mute region.
                return;
            }

            // An identical rect skips all repositioning, so repeated calls for the same object
            // leave the window as it is.
            if (!this._currentBoundingRect.Equals(interactionObject.BoundingRect))
            {
                this._currentBoundingRect = interactionObject.BoundingRect;
                // Clearing through HideFeedback resets the stored rect to Rect.Empty, so the next
                // non-empty rect counts as a change.
                if (this._currentBoundingRect.IsEmpty || this._interactionManager.CurrentInteractionMethod == InteractionMethod.Disabled)
                {
                    this.HideFeedback();
                    return;
                }

                if (interactionObject is InteractionRegion)
                {
                    this.EnforceMinimumRegionFeedbackSize();
                }

                if (this.UpdateBoundsToBoundingRectAndShow())
                {
                    // Geometry is translated so the rect's top-left becomes the window origin: a
                    // rect at (100,50) of size 200x80 yields geometry at (0,0) of size 200x80.
                    if (interactionObject is InteractionGroup)
                    {
                        this._feedbackIndicator.SelectTemplateByName("Group");
                        var translate = new TranslateTransform(-this._currentBoundingRect.Left, -this._currentBoundingRect.Top);
                        this._feedbackIndicator.Bounds = new RectangleGeometry(this._currentBoundingRect, 0, 0, translate);
                    }
                }
                else
                {
                    // The new rect is already stored at this point, so a repeated call with the
                    // same rect will not retry showing.
                    this._errorReportingService.LogErrorFormat("Failed to show feedback for region: '{0}', with bounding rect: {1}, in client: '{2}'{3}{4}", interactionObject.Id, interactionObject.BoundingRect, interactionObject.Owner != null ? interactionObject.Owner.ClientName : "null", Environment.NewLine, new StackTrace());
                }
            }
        }

        private void ShowActivation(ClientInteractionObject interactionObject)
        {
            if (interactionObject == null)
            {
                throw new ArgumentNullException("interactionObject");
            }

            if (this._disposed)
            {
                return;
            }

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Send, new Action<ClientInteractionObject>(this.ShowActivation), interactionObject);
                return;
            }
            this._errorReportingService.LogDebug("SERVER: ShowActivation() called");

            if (interactionObject is InteractionRegion && interactionObject.CanActivate == false)
            {
                // No feedback for mute region.
                return;
            }

            // The window keeps its last position; only the visible indicator is swapped.
            if (this._currentBoundingRect.IsEmpty || this._interactionManager.CurrentInteractionMethod == InteractionMethod.Disabled)
            {
                this.HideActivation();
                return;
            }

            this._feedbackIndicator.Visibility = Visibility.Hidden;
            this._activationIndicator.Visibility = Visibility.Visible;
            Show();

            // Z-order is re-asserted on every show, after Show().
            WindowExtensions.BringToTop(this);
            NativeMethods.SetHiddenOwnerTopmost(this);
        }

        private void UpdateFeedbackIndicatorTemplate(ClientInteractionObject interactionObject)
        {
            // Dwell regions keep their template here; the dwell template is selected in
            // SetDwellProgress. Non-region objects are left unchanged.
            if ((interactionObject as InteractionRegion != null) && !this.GetUsesDwell(interactionObject))
            {
                this._feedbackIndicator.SelectStaticTemplate();
            }
        }

        /// <summary>
        /// Inflate grows each side by half the shortfall, keeping the center fixed. With
        /// FeedbackSize 40 and a 20x60 rect: diffWidth 10, diffheight -10 clamped to 0, giving
        /// 40x60. Without a FeedbackSize the rect is untouched.
        /// </summary>
        private void EnforceMinimumRegionFeedbackSize()
        {
            if (this._feedbackIndicator.FeedbackSettings.FeedbackSize.HasValue)
            {
                var size = this._feedbackIndicator.FeedbackSettings.FeedbackSize.Value;
                var diffWidth = (size - this._currentBoundingRect.Width) / 2;
                var diffheight = (size - this._currentBoundingRect.Height) / 2;
                this._currentBoundingRect.Inflate(diffWidth > 0 ? diffWidth : 0, diffheight > 0 ? diffheight : 0);
            }
        }
        private bool UpdateBoundsToBoundingRectAndShow()
        {
            if ((Math.Abs(this._currentBoundingRect.Width - this.Width) > double.Epsilon) ||
                (Math.Abs(this._currentBoundingRect.Height - this.Height) > double.Epsilon))
            {
                this._feedbackIndicator.Visibility = Visibility.Hidden;
            }
            // A factor outside 0..1 is re-read from the screen; an infinite result falls back to
            // 1.
            if (this._dpiFactor > 1 || this._dpiFactor < 0)
            {
                this._errorReportingService.LogWarnFormat("DPI factor not correct in Update bounds to bounding rect, dpi factor value: {0}", this._dpiFactor);
                var temporaryDpiFactor = ScreenUtilities.GetScreenDpiScaleFactor();
                this._dpiFactor = double.IsInfinity(temporaryDpiFactor) ? 1 : temporaryDpiFactor;
            }
            // Logical rect scaled to window units, e.g. a factor of 0.8 turns (100,50) of size
            // 200x80 into left 80, top 40, width 160, height 64.
            var width = this._currentBoundingRect.Width * this._dpiFactor;
            var height = this._currentBoundingRect.Height * this._dpiFactor;
            var top = this._currentBoundingRect.Top * this._dpiFactor;
            var left = this._currentBoundingRect.Left * this._dpiFactor;
            // Infinite bounds return false without moving the window; ShowFeedback then logs the
            // failure.
            if (double.IsInfinity(width) || double.IsInfinity(height) || double.IsInfinity(top) || double.IsInfinity(left))
            {
                this._errorReportingService.LogErrorFormat("Infinite value detected when trying to show feedback window with bounds: {0}, compensated for dpi: {1};{2};{3};{4}, dpi factor: {5}", this._currentBoundingRect, width, height, top, left, this._dpiFactor);
                return false;
            }
            this.Width = width;
            this.Height = height;
            this.Top = top;
            this.Left = left;
            this._feedbackIndicator.Visibility = Visibility.Visible;
            this._activationIndicator.Visibility = Visibility.Hidden;
            Show();

            WindowExtensions.BringToTop(this);
            NativeMethods.SetHiddenOwnerTopmost(this);
            return true;
        }
        #region IRegionFeedbackWindow implementation

        /// <summary>
        /// Hides the feedback.
        /// </summary>
        public void HideFeedback()
        {
            if (this._disposed)
            {
                return;
            }

            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Send, new Action(this.HideFeedback));
                return;
            }

            // The window itself stays shown; only the indicator is blanked and hidden. Clearing
            // the rect makes the next ShowFeedback reposition.
            this._feedbackIndicator.SelectTemplateByName("Nothing");
            this._feedbackIndicator.Visibility = Visibility.Hidden;
            this._currentBoundingRect = Rect.Empty;
        }

        /// <summary>
        /// Hides the activation.
        /// </summary>
        public void HideActivation()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Send, new Action(this.HideActivation));
                return;
            }
            this._activationIndicator.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Updates the <paramref name="dwellObject"/> dwell progress.
        /// </summary>
        /// <param name="remainingFraction">The new dwell progress; a number from 0.0 to 1.0.</param>
        /// <param name="dwellObject">The dwell object.</param>
        public void SetDwellProgress(double remainingFraction, ClientInteractionObject dwellObject)
        {
            if (this._disposed)
            {
                return;
            }

            this._errorReportingService.LogDebug("SetDwellProgress() called.");
            // The object must use dwell activation and carry a dwell time; otherwise the call only
            // logs.
            if (this.GetUsesDwell(dwellObject) && dwellObject.DwellTime.HasValue)
            {
                var dwellTime = dwellObject.DwellTime.Value;
                // The running animation is stopped before the start value is set. With
                // remainingFraction 0.25, progress starts at 0.75 and the animation runs over the
                // rest from there.
                this._feedbackIndicator.StopDwellAnimation();
                this._feedbackIndicator.DwellProgress = 1 - remainingFraction;
                this._feedbackIndicator.SelectDwellTemplate();
                this._feedbackIndicator.BeginDwellAnimation(dwellTime, remainingFraction);
            }
        }

        private bool GetUsesDwell(ClientInteractionObject @object)
        {
            // In mouse mode with MouseEngineAlwaysUsesSwitch set, dwell is off regardless of the
            // object's settings.
            if (this._interactionManager.CurrentInteractionMethod == InteractionMethod.Mouse &&
                this._settingsProvider.GetServerSettings().MouseEngineAlwaysUsesSwitch)
            {
                return false;
            }
            // The object's own ActivationMethod takes precedence; the owner's effective settings
            // are read only when it is null.
            return (@object.ActivationMethod ?? @object.Owner.EffectiveInteractionSettings.ActivationMethod)
                   == ActivationMethod.Dwell;
        }
        #endregion

        #region IDisposable implementation
        /// <summary>
        /// _disposed is set before Close, so calls arriving while the window closes return early; a
        /// second Dispose does nothing.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!this._disposed && disposing)
            {
                this._disposed = true;
                Close();
            }
        }

        /// <summary>
        /// Disposes the RegionFeedbackWindow instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because cleanup already ran through Dispose(true).
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
