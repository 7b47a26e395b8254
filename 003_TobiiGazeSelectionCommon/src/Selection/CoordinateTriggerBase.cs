using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Tobii.GazeSelection.StateMachine;

namespace Tobii.GazeSelection.Common.Selection
{
    /// <summary>
    /// The object that the coordinate triggers uses to determine if the action should be triggered.
    /// (E.g a Button).
    /// </summary>
    public abstract class CoordinateTriggerBase : TriggerBase<UIElement>, IWeakEventListener
    {
        /// <summary>
        /// The minimum update interval of a trigger area, for performance reasons.
        /// </summary>
        private const int MinimumTriggerAreaUpdateIntervalMilliseconds = 100;

        // Fields
        public static readonly DependencyProperty DelayProperty = DependencyProperty.Register("Delay", typeof(TimeSpan), typeof(CoordinateTriggerBase), new UIPropertyMetadata(TimeSpan.Zero));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(CoordinateTriggerBase), new UIPropertyMetadata(new Thickness(0)));
        private readonly Point _zeroZeroPoint = new Point(0, 0);
        /// <summary>
        /// Static and shared by all triggers on the same element; entries are only removed in
        /// OnDetaching.
        /// </summary>
        private static readonly Dictionary<UIElement, DateTime> ElementTriggerAreaGenerationTimestampLookup = new Dictionary<UIElement, DateTime>();
        private static readonly Dictionary<UIElement, Rect> ElementTriggerAreaLookup = new Dictionary<UIElement, Rect>();
        private Rect _screenTriggerArea = Rect.Empty;
        /// <summary>
        /// MinValue means no timestamp yet; CheckTime then starts the delay instead of firing.
        /// </summary>
        private DateTime _latestOk = DateTime.MinValue;
        private Window _parentWindow;
        private WindowInteropHelper _parentWindowInteropHelper;


        /// <summary>
        /// Create a new coordinate trigger base.
        /// </summary>
        protected CoordinateTriggerBase()
        {
            ShouldTriggerOnNextOkCoordinates = true;
        }

        /// <summary>
        /// Checks if the trigger should fire on a specific coordinate
        /// </summary>
        /// <param name="coordinate"></param>
        /// <returns></returns>
        protected abstract bool CheckCoordinate(ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint coordinate);

        /// <summary>
        /// Called upon starvation stop trigger is triggered. This should be overridden by child classes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected abstract void StarvationTriggerOnTriggered(object sender, TriggeredEventArgs e);

        // Properties
        /// <summary>
        /// Stop trigger to determine the time when coordinates are starving. 
        /// Supposed to be shared among all objects using coordinate triggers.
        /// </summary>
        public static ITrigger StarvationTrigger { get; set; }

        /// <summary>
        /// Coordinate provider to determine the gaze position. 
        /// Supposed to be shared among all objects using coordinate triggers.
        /// </summary>
        public static ICoordinateProvider CoordinateProvider { get; set; }

        /// <summary>
        /// Used to convert to and from display independent units.
        /// </summary>
        public static ZalreRia.SharedComponents.DisplayAreaHandling.IDiuConverter DiuConverter { get; set; }

        /// <summary>
        /// The delay coordinates need to be  within the element.
        /// </summary>
        public TimeSpan Delay
        {
            get
            {
                return (TimeSpan)GetValue(DelayProperty);
            }
            set
            {
                SetValue(DelayProperty, value);
            }
        }

        /// <summary>
        /// Padding for the trigger area, specified in display independent units (DIU)
        /// </summary>
        public Thickness Padding
        {
            get
            {
                return (Thickness)GetValue(PaddingProperty);
            }
            set
            {
                SetValue(PaddingProperty, value);
            }
        }

        /// <summary>
        /// States if the trigger is supposed to fire on the next OK coordinate. 
        /// This is initially true and every time a non OK coordinate is detected.
        /// </summary>
        protected bool ShouldTriggerOnNextOkCoordinates { get; set; }

        /// <summary>
        /// States if the trigger is subscribing to the starvation stop trigger.
        /// Since the subscription will not be removed upon coordinate provider pausation, 
        /// it must be initiated when the backend is running (coordinates will be provided).
        /// </summary>
        protected bool IsSubscribedToStarvationTrigger { get; private set; }

        /// <summary>
        /// The parent window of the associated UI-element
        /// </summary>
        protected Window ParentWindow
        {
            get
            {
                if (_parentWindow == null && AssociatedObject != null)
                {
                    // Cached after the first lookup, so moving the element to another window is
                    // not picked up.
                    _parentWindow = Window.GetWindow(AssociatedObject);
                }
                return _parentWindow;
            }
        }

        /// <summary>
        /// The interop helper of the parent window of the associated UI-element
        /// </summary>
        protected WindowInteropHelper ParentWindowInteropHelper
        {
            get
            {
                if (_parentWindowInteropHelper == null && ParentWindow != null)
                {
                    _parentWindowInteropHelper = new WindowInteropHelper(ParentWindow);
                }

                return _parentWindowInteropHelper;
            }
        }

        /// <summary>
        /// The on-screen rectangle of the associated UI-element. 
        /// This property should be used instead of calculating this on each received coordinate (for performance reasons).
        /// </summary>
        protected Rect TriggerArea
        {
            get
            {
                if (AssociatedObject != null)
                {
                    var now = DateTime.UtcNow;

                    var latestGenerationTimestamp = ElementTriggerAreaGenerationTimestampLookup.ContainsKey(AssociatedObject) ? ElementTriggerAreaGenerationTimestampLookup[AssociatedObject] : DateTime.MinValue;

                    // Within 100 ms of the last computation the cached rectangle is returned; for
                    // example, calls at 0, 50 and 99 ms reuse one result.
                    if (now.Subtract(latestGenerationTimestamp).TotalMilliseconds < MinimumTriggerAreaUpdateIntervalMilliseconds)
                    {
                        if (ElementTriggerAreaLookup.ContainsKey(AssociatedObject) && ElementTriggerAreaLookup[AssociatedObject] == _screenTriggerArea)
                            return ElementTriggerAreaLookup[AssociatedObject];
                    }

                    var shape = AssociatedObject as Shape;
                    var positionInDiu = new Point();
                    var sizeInDiu = new Size();

                    if (shape != null)
                    {
                        // For shapes the geometry bounds are used, which can be offset from the
                        // element origin.
                        var geometryInDiu = shape.RenderedGeometry.Bounds;
                        positionInDiu = geometryInDiu.TopLeft;
                        sizeInDiu = geometryInDiu.Size;
                    }
                    else
                    {
                        positionInDiu = _zeroZeroPoint;
                        sizeInDiu = RenderedSize;
                    }

                    // Convert to pixels
                    var screenPosition = AssociatedObject.PointToScreen(positionInDiu);
                    var relativeTriggerArea = GetPaddedRelativeTriggerArea(sizeInDiu);

                    // Padding is in DIU and converted to pixels; for example a left padding of 10
                    // DIU at a 1.5 factor moves Left by 15 pixels.
                    _screenTriggerArea = new Rect(
                        screenPosition.X + DiuConverter.ConvertDiuToPixel(relativeTriggerArea.Left),
                        screenPosition.Y + DiuConverter.ConvertDiuToPixel(relativeTriggerArea.Top),
                        DiuConverter.ConvertDiuToPixel(relativeTriggerArea.Width),
                        DiuConverter.ConvertDiuToPixel(relativeTriggerArea.Height));

                    ElementTriggerAreaGenerationTimestampLookup[AssociatedObject] = now;
                    ElementTriggerAreaLookup[AssociatedObject] = _screenTriggerArea;
                    return _screenTriggerArea;
                }
                return Rect.Empty;
            }
        }

        /// <summary>
        /// Gets the rendered size of the associated UI-element.
        /// Is meant to be overridden by child classes to get the correct size.
        /// </summary>
        protected virtual Size RenderedSize
        {
            get { return AssociatedObject.RenderSize; }
        }

        /// <summary>
        /// Method for receiving weak events.
        /// </summary>
        /// <param name="managerType">The event type.</param>
        /// <param name="sender">The object that fired the event.</param>
        /// <param name="e">The arguments.</param>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CoordinateChangedEventWeakEventManager))
            {
                // Returning true tells WeakEventManager the event was handled; other manager types
                // return false.
                CoordinateChangedHandler(sender, (CoordinateChangedEventArgs)e);
            }
            else
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Gets the window handle for the top-most window at a given coordinate within a specified window
        /// </summary>
        /// <param name="coordinate"></param>
        /// <param name="window"></param>
        /// <returns></returns>
        protected static IntPtr GetHitTestWindowHandle(ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint coordinate, Window window)
        {
            // Exclude window border
            var innerWindowRect = new Rect(window.Left + 1, window.Top + 1, window.Width - 2, window.Height - 2);

            // The coordinate is clamped into the window rectangle so WindowFromPoint samples
            // inside this window.
            var x = coordinate.X < innerWindowRect.Left ? innerWindowRect.Left : coordinate.X;
            x = x > innerWindowRect.Right ? innerWindowRect.Right : x;
            var y = coordinate.Y < innerWindowRect.Top ? innerWindowRect.Top : coordinate.Y;
            y = y > innerWindowRect.Bottom ? innerWindowRect.Bottom : y;

            return NativeMethods.WindowFromPoint(new NativeMethods.POINT(new ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint(x, y).ToPixelPoint()));
        }

        protected static IntPtr GetTopmostParentWindowHandle(IntPtr window)
        {
            // The step calls GetParent on the last handle reached, so the loop ends at the window
            // that has no parent.
            for (var hwndParent = window; hwndParent != IntPtr.Zero; hwndParent = NativeMethods.GetParent(window))
            {
                window = hwndParent;
            }

            return window;
        }


        /// <summary>
        /// Gets a padded trigger area for a specific (rendered) size of a UIElement.
        /// </summary>
        /// <param name="sizeInDiu"></param>
        /// <returns></returns>
        protected Rect GetPaddedRelativeTriggerArea(Size sizeInDiu)
        {
            return new Rect(
                -Padding.Left, -Padding.Top,
                sizeInDiu.Width + Padding.Left + Padding.Right, sizeInDiu.Height + Padding.Top + Padding.Bottom);
        }

        /// <summary>
        /// Method for setting up event listeners upon attachment to an object.
        /// </summary>
        protected override void OnAttached()
        {
            // Throws when the static provider is not set, so CoordinateProvider must be assigned
            // before any trigger is attached.
            if (CoordinateProvider == null)
            {
                throw new ArgumentException("Coordinate provider is not set");
            }

            // Add to weak event manager
            CoordinateChangedEventWeakEventManager.AddListener(CoordinateProvider, this);

            // Call base implementation
            base.OnAttached();
        }

        /// <summary>
        /// Method for removing event listeners upon detachment from an object.
        /// </summary>
        protected override void OnDetaching()
        {
            // Remove weak listener
            CoordinateChangedEventWeakEventManager.RemoveListener(CoordinateProvider, this);

            // Unsubscribe from stop trigger
            StarvationTrigger.Triggered -= StarvationTriggerOnTriggered;
            IsSubscribedToStarvationTrigger = false;

            // Remove trigger area from lookups
            if (AssociatedObject != null)
            {
                if (ElementTriggerAreaGenerationTimestampLookup.ContainsKey(AssociatedObject))
                    ElementTriggerAreaGenerationTimestampLookup.Remove(AssociatedObject);

                if (ElementTriggerAreaLookup.ContainsKey(AssociatedObject))
                    ElementTriggerAreaLookup.Remove(AssociatedObject);
            }

            // Call base implementation
            base.OnDetaching();
        }

        /// <summary>
        /// Invokes actions (in correct thread context).
        /// </summary>
        /// <param name="parameter">Parameter to be passed to the action.</param>
        protected virtual void TriggerActions(object parameter)
        {
            if (Dispatcher.CheckAccess())
            {
                InvokeActions(parameter);
            }
            else
            {
                // A coordinate event might enter this method from a different thread than the main thread. Invoke beginning again with correct thread context
                Dispatcher.BeginInvoke(new Action<object>(TriggerActions), parameter);
            }
        }

        /// <summary>
        /// Triggers action if the internal ShouldTriggerOnNextOkCoordinates flag is set
        /// </summary>
        protected void Trigger()
        {
            if (ShouldTriggerOnNextOkCoordinates)
            {
                // Cleared before invoking so each entry fires only once until the flag is set
                // again.
                ShouldTriggerOnNextOkCoordinates = false;
                TriggerActions(null);
            }
        }

        /// <summary>
        /// Subscribes to the starvation stop trigger (if not already subscribed to it)
        /// </summary>
        protected void SubscribeToStarvationTriggerIfNotAlreadySubscribed()
        {
            if (!IsSubscribedToStarvationTrigger)
            {
                IsSubscribedToStarvationTrigger = true;

                StarvationTrigger.Triggered += StarvationTriggerOnTriggered;
            }
        }

        /// <summary>
        /// Pads a coordinate rectangle with the specified padding. 
        /// </summary>
        /// <param name="coordinate">The coordinate in WPF window coordinates, relative to the associated object </param>
        /// <returns>A geometry of the padded coordinate</returns>
        protected Geometry PadCoordinate(Point coordinate)
        {
            // A box the size of the total padding around the point, used to test whether the
            // padded point touches the shape.
            return
                new RectangleGeometry(new Rect(
                    coordinate.X - Padding.Right,
                    coordinate.Y - Padding.Bottom,
                    Padding.Left + Padding.Right,
                    Padding.Top + Padding.Bottom
                    ));
        }


        /// <summary>
        /// Handles coordinate changes and starts the invocation of actions if they are inside the associated object.
        /// </summary>
        private void CoordinateChangedHandler(object sender, CoordinateChangedEventArgs e)
        {
            InvokeActionsIfCoordinatesIsInsideAssociatedObject(e.Coordinate, e.Timestamp);
        }

        /// <summary>
        /// Checks if a coordinate is inside the current window (or other type of object). 
        /// If the object is UIElement the check is also made that the mouse is precisely above the UIElement and not only in it's bounding box.
        /// If the method returns true  this behavior invokes the actions.
        /// </summary>
        /// <param name="coordinate">The displayindependent coordinate.</param>
        /// <param name="timeStamp">The timestamp (in UTC) for when the coordinate was captured.</param>
        private void InvokeActionsIfCoordinatesIsInsideAssociatedObject(ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint coordinate, DateTime timeStamp)
        {
            if (CheckCoordinate(coordinate))
            {
                if (CheckTime(timeStamp))
                {
                    Trigger();
                }
            }
            else
            {
                // A coordinate outside re-arms the trigger and restarts the delay from this
                // timestamp.
                ShouldTriggerOnNextOkCoordinates = true;
                SetTimeStamp(timeStamp);
            }
        }

        /// <summary>
        /// Checks if the delay has been reached
        /// </summary>
        /// <param name="timeStamp">The timestamp to check. This must be the timestamp of when the coordinate was captured.</param>
        /// <returns></returns>
        private bool CheckTime(DateTime timeStamp)
        {
            // A zero delay fires on the first coordinate inside.
            if (Delay == TimeSpan.Zero)
            {
                return true;
            }

            if (_latestOk == DateTime.MinValue)
            {
                SetTimeStamp(timeStamp);
                return false;
            }

            // Fires only after more than Delay has passed; for example with a 300 ms delay from
            // 10.000 s, a sample at 10.301 s fires.
            if (_latestOk.Add(Delay) < timeStamp)
            {
                // The start moves to this sample, so while inside, a fire is only possible when
                // the flag has been re-armed.
                _latestOk = timeStamp;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets coordinate timestamp
        /// </summary>
        /// <param name="timeStamp"></param>
        private void SetTimeStamp(DateTime timeStamp)
        {
            _latestOk = timeStamp;
        }
    }
}
