/*
 * Scrolls an element through its UI Automation scroll pattern, one small increment or decrement at
 * a time. The number of steps grows with the scroll weight, and no steps are sent past 0 or 100
 * percent. Scroll records the time of each burst it sends and ignores later calls until a pause
 * has passed; the pause shrinks as the weight grows. StartScrollSequence resets that clock. The
 * constructor reads which directions the element can scroll and falls back to both when the
 * pattern is absent or the read fails. Automation and COM failures surface as ScrollException.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using interop.UIAutomationCore;
using ScrollAmount = interop.UIAutomationCore.ScrollAmount;

namespace Tobii.QuavaRia.WindowsControl.Scroll.Scrollables
{
    /// <summary>
    /// A scrollable control which supports UI automation scroll-pattern.
    /// </summary>
    public class AutomationScrollable : Scrollable
    {
        private readonly IUIAutomationElement _element;
        private readonly IUIAutomationScrollPattern _pattern;
        /// <summary>
        /// Starting at MaxValue makes UtcNow minus it hugely negative, so Scroll does nothing until
        /// StartScrollSequence sets a real time.
        /// </summary>
        private DateTime _lastScrollPatternTime = DateTime.MaxValue;
        private string _description = "";

        internal AutomationScrollable(
            IUIAutomationElement element,
            IUIAutomationElement startElement,
            IUIAutomationScrollPattern pattern,
            string description,
            Rect boundingRect) : base (description, startElement, boundingRect)
        {
            _description = description;
            BoundingRectangle = boundingRect;
            // The null check runs after the base constructor and the BoundingRectangle assignment,
            // but before any field is stored.
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            if (pattern != null)
            {
                try
                {
                    // Reads the current values of the pattern's horizontal and vertical scrollable
                    // properties by their automation ids.
                    HasHorizontalScroll = element.GetCurrentPropertyValue(ScrollPattern.HorizontallyScrollableProperty.Id);
                    HasVerticalScroll = element.GetCurrentPropertyValue(ScrollPattern.VerticallyScrollableProperty.Id);
                }
                catch (Exception)
                {
                    // If access to HasHorizontalScroll/HasVerticalScroll fails,
                    // in this case a ComNotAvailableException which
                    // happens for example with electron-based apps, then fall back to old behavior where scrolling is
                    // allowed all directions.
                    HasHorizontalScroll = true;
                    HasVerticalScroll = true;
                }
            }
            else
            {
                // No scroll pattern, accept all scroll horizontalities, since we fake scrolling using wheel stimulation.
                HasHorizontalScroll = true;
                HasVerticalScroll = true;
            }

            _element = element;
            _pattern = pattern;
        }

        /// <summary>
        /// Gets a value indicating whether this scrollable supports vertical scrolling.
        /// </summary>
        public override bool HasVerticalScroll { get; protected set; }

        /// <summary>
        /// Gets a value indicating whether this scrollable supports horizontal scrolling.
        /// </summary>
        public override bool HasHorizontalScroll { get; protected set; }

        /// <summary>
        /// Set at the start of every Scroll call and read by ScrollPercent and both step methods to
        /// pick the axis.
        /// </summary>
        private bool IsVertical { get; set; }

        /// <summary>
        /// Gets the window handle for the control containing this scrollable.
        /// </summary>
        public IntPtr NativeWindowHandle
        {
            get
            {
                try
                {
                    // Reads the cached handle; an ElementNotAvailableException yields IntPtr.Zero
                    // instead of propagating.
                    return _element.CachedNativeWindowHandle;
                }
                catch (ElementNotAvailableException)
                {
                    return IntPtr.Zero;
                }
            }
        }

        private double ScrollPercent
        {
            get
            {
                try
                {
                    // Gives the percent on the axis chosen by IsVertical; Scroll compares it with
                    // 0 and 100 to stop at the ends.
                    if (IsVertical)
                    {
                        return _pattern.CurrentVerticalScrollPercent;
                    }
                    else
                    {
                        return _pattern.CurrentHorizontalScrollPercent;
                    }
                }
                catch (Exception exception)
                {
                    Trace.WriteLine(string.Format(
                        CultureInfo.InvariantCulture,
                        "{0} caught in ScrollableElement.ScrollPercent.",
                        exception.GetType()));

                    // Known automation failures are turned into ScrollException here; any other
                    // exception is rethrown by throw with its original stack.
                    ThrowUIAutomationExceptionIfApplicable(exception);
                    throw;
                }
            }
        }

        private void ScrollSmallIncrement()
        {
            try
            {
                if (IsVertical)
                {
                    // The pattern's Scroll takes the horizontal amount first and the vertical
                    // second, so the unused axis gets NoAmount.
                    _pattern.Scroll(ScrollAmount.ScrollAmount_NoAmount, ScrollAmount.ScrollAmount_SmallIncrement);
                }
                else
                {
                    _pattern.Scroll(ScrollAmount.ScrollAmount_SmallIncrement, ScrollAmount.ScrollAmount_NoAmount);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} caught in ScrollableElement.ScrollSmallIncrement.",
                    exception.GetType()));

                ThrowUIAutomationExceptionIfApplicable(exception);
                throw;
            }
        }

        private void ScrollSmallDecrement()
        {
            try
            {
                if (IsVertical)
                {
                    _pattern.Scroll(ScrollAmount.ScrollAmount_NoAmount, ScrollAmount.ScrollAmount_SmallDecrement);
                }
                else
                {
                    _pattern.Scroll(ScrollAmount.ScrollAmount_SmallDecrement, ScrollAmount.ScrollAmount_NoAmount);
                }
            }
            catch (Exception exception)
            {
                Trace.WriteLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} caught in ScrollableElement.ScrollSmallDecrement.",
                    exception.GetType()));

                ThrowUIAutomationExceptionIfApplicable(exception);
                throw;
            }
        }

        private static void ThrowUIAutomationExceptionIfApplicable(Exception ex)
        {
            //check the exception type to see if the System.Windows.Automation.Automation.Element is no longer available
            //if so, throw a new UIAutomationException so that calling code can handle it easily
            if (ex is ElementNotAvailableException ||
                ex is InvalidOperationException ||
                ex is Win32Exception ||
                ex is System.Runtime.InteropServices.COMException)
            {
                // The original exception is kept as the inner exception, so callers need to catch
                // only ScrollException.
                throw new ScrollException("Operation failed.", ex);
            }
        }

        private static int GetScrollRepeatCount(double weight)
        {
            // Maps weight to a step count: above 0.75 gives 6, above 0.5 gives 3, otherwise 1. For
            // example, 0.6 gives 3, and exactly 0.75 also gives 3.
            if (weight > 0.75)
            {
                return 6;
            }

            if (weight > 0.5)
            {
                return 3;
            }
            return 1;
        }

        public override void Scroll(double scrollWeight, bool isVertical)
        {
            IsVertical = isVertical;

            // This is a time to check if the scrollable is auto scrolled. This happens when moving
            // files to trash bin in windows explorer.
            var threshold = 0.3 - Math.Abs(scrollWeight);

            // The pause is 0.3 minus the weight's size. Weight 0.2 waits 0.1 s after the last
            // burst; from a size of 0.3 on, the pause is zero or negative, so every call after a
            // real time is set passes.
            if (DateTime.UtcNow - _lastScrollPatternTime > TimeSpan.FromSeconds(threshold))
            {
                var oldScrollPercent = ScrollPercent;

                // A positive weight steps up unless already at 100, and a negative one steps down
                // unless at 0. Weight 0 does nothing, and the time stamp moves only when steps
                // were sent.
                if (scrollWeight > 0.0 && oldScrollPercent < 100.0)
                {
                    var repeatCount = GetScrollRepeatCount(scrollWeight);
                    for (var i = 0; i < repeatCount; i++)
                    {
                        ScrollSmallIncrement();
                    }

                    _lastScrollPatternTime = DateTime.UtcNow;
                }
                else if (scrollWeight < 0.0 && oldScrollPercent > 0.0)
                {
                    // The weight is negated so GetScrollRepeatCount works on its size; weight -0.8
                    // gives 6 decrements.
                    var repeatCount = GetScrollRepeatCount(-scrollWeight);
                    for (var i = 0; i < repeatCount; i++)
                    {
                        ScrollSmallDecrement();
                    }

                    _lastScrollPatternTime = DateTime.UtcNow;
                }
            }
        }

        public override string ScrollMethod
        {
            get { return "Automation"; }
        }

        public override void StartScrollSequence()
        {
            // Gives the first Scroll of a sequence a real reference time; without this call, the
            // MaxValue start blocks every Scroll.
            _lastScrollPatternTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Returns the description passed to the constructor, stored in this class's own field.
        /// </summary>
        public override string Description { get { return _description; } }
    }
}
