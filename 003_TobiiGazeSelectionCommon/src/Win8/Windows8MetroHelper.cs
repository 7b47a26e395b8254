using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Forms;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Win8
{
    /// <summary>
    ///     Functionality needed to do basic communication against the Metro AppView
    /// 
    ///     The Metro AppView dividers are windows of the class "ImmersiveGutter". On Windows 8.0 the
    ///     divider window is called "Application Arrangement Bar" and a snapped view is 340 pixels wide.
    ///     On Windows 8.1 the dividers have window titles like "Divider 1", "Divider 2" and so on.
    ///     Divider locations are read using UIAutomation and translated to docking regions.
    /// </summary>
    public sealed class Windows8MetroHelper : MetroHelperBase
    {
        /// <summary>
        /// Windows 8.0 and 8.1 dividers share this window class and differ only in title, so the
        /// class and title are both used to find them.
        /// </summary>
        private const string Win8AppViewDividerClassName  = "ImmersiveGutter";
        private const string Win80AppViewDividerWindowTitle = "Application Arrangement Bar"; 
        /// <summary>
        /// The trailing space matters: the index is appended directly, giving titles such as
        /// "Divider 1".
        /// </summary>
        private const string Win81AppViewDividerWindowTitle = "Divider "; 
        private const int Win80SnappedViewWidth = 340;

        /// <summary>
        /// Only these values mark a Windows 8.0 divider; any other value is handled as a Windows
        /// 8.1 divider located by its bounding rectangle.
        /// </summary>
        private static readonly List<string> Win80DividerValues = new List<string>{"Left","Right","Offscreen"};
        
        public Windows8MetroHelper()
        {
            // when we start, we should check if the launcher is in the front
            OnModeChanged(CheckIfLauncherOrMetroAppIsVisibleOnAnyScreen());
        }

        /// <summary>
        /// Result order follows divider lookup order (8.0 divider first, then 8.1 dividers by
        /// index), and region building assumes that order runs left to right.
        /// </summary>
        public override IEnumerable<DockRegion> GetDockRegions(IDisplayAreaProvider displayAreaProvider)
        {
            //get all divider handles
            var handles = GetAppViewDividerHandles();
            //get the values of the handles as an item between 0 and 100 reprecenting a percentage position
            var percentages = GetDividerPercentageValues(handles, displayAreaProvider);
            //calculate the docking regions based on the dividers percentage locations
            return CalculateDockRegions(percentages);
        }

        /// <summary>
        /// Translate each of the dividers values found in the property ValuePattern.Current.Value as a
        /// percentage location. Win80 dividers has specific values which are translated separately.
        /// Win81 divider values are derived from the bounding rect left position.
        /// </summary>
        private static IEnumerable<int> GetDividerPercentageValues(IEnumerable<IntPtr> dividerHandles, IDisplayAreaProvider displayAreaProvider)
        {
            // A divider that has no value pattern, an empty bounding rectangle or a left edge
            // outside the screen adds nothing, so the list can be shorter than the handle list.
            var dividerPercentages = new List<int>();
            //loop through each of the divider handles to get the value
            foreach (IntPtr divider in dividerHandles)
            {
                //Automate so we can get the value of divider via UIAutomation
                var dividerToAutomate = AutomationElement.FromHandle(divider);
                object pattern;
                if (dividerToAutomate.TryGetCurrentPattern(ValuePattern.Pattern, out pattern))
                {
                    var valuePattern = pattern as ValuePattern;
                    if (valuePattern != null)
                    {
                        var value = valuePattern.Current.Value;
                        if (Win80DividerValues.Contains(value))
                        {
                            dividerPercentages.Add(ParseWin80Value(value, displayAreaProvider));
                        }
                        else
                        {
                            // If this is win8.1 - we should have a bounding rectangle
                            Rect boundingRectangle = (Rect) dividerToAutomate.GetCurrentPropertyValue(AutomationElement.BoundingRectangleProperty);

                            //We don't want to continue if the divider isn't here
                            if (boundingRectangle.Equals(default(Rect)))
                                continue;

                            //Get the current screen for this operation
                            var screen = Screen.AllScreens.FirstOrDefault(s => s.DeviceName.Equals(displayAreaProvider.ScreenDeviceName));
                            if (screen == null)
                            {
                                ZalreRia.SharedComponents.Logging.Log.Error("Divider position calculation: can't find current screen.");
                                screen = Screen.PrimaryScreen;
                            }
                            
                            // Both bounds are strict, so a divider exactly at the screen's left or
                            // right edge is skipped.
                            if (boundingRectangle.Left > screen.Bounds.Left && boundingRectangle.Left < screen.Bounds.Left + screen.Bounds.Width)
                            {
                                // Example: a divider at x=1300 on a screen starting at 1280 and
                                // 1920 wide gives 20/1920*100 = 1.04, rounded up to 2.
                                var perentage = ((boundingRectangle.Left - screen.Bounds.Left) / screen.Bounds.Width) * 100;
                                dividerPercentages.Add((int) Math.Ceiling(perentage));
                            }
                        }
                    }
                }
            }
            return dividerPercentages;
        }

        /// <summary>
        /// Find all divider handles on Windows 8 and Windows 8.1
        /// Windows 8.0 has a single divider window, Windows 8.1 has numbered divider windows.
        /// </summary>
        private static IEnumerable<IntPtr> GetAppViewDividerHandles()
        {
            var dividerHandles = new List<IntPtr>();

            // Windows 8 divider
            //------------------------------------------------
            IntPtr handle = NativeMethods.FindWindow(Win8AppViewDividerClassName, Win80AppViewDividerWindowTitle);
            if (handle != IntPtr.Zero)
                dividerHandles.Add(handle);

            // Windows 8.1 dividers
            //------------------------------------------------
            int index = 1;
            // Titles are probed from "Divider 1" upward and the search stops at the first missing
            // number, so a gap in numbering hides every later divider.
            handle = NativeMethods.FindWindow(Win8AppViewDividerClassName, Win81AppViewDividerWindowTitle + (index++));
            while (handle != IntPtr.Zero)
            {
                dividerHandles.Add(handle);
                handle = NativeMethods.FindWindow(Win8AppViewDividerClassName, Win81AppViewDividerWindowTitle + (index++));
            }

            return dividerHandles;
        }

        /// <summary>
        /// Calculate the regions based on a list of percentage locations (ordered)
        /// </summary>
        private static IEnumerable<DockRegion> CalculateDockRegions(IEnumerable<int> percentages)
        {
            var dockRegions = new List<DockRegion>();

            // Each region spans from the previous divider to the next one, so regions share their
            // edges.
            var start = 0; // 0% of screen is always the start
            var regionId = 1;
            foreach (var percentage in percentages)
            {
                // A percentage of 0 (such as an "Offscreen" 8.0 divider) is skipped and does not
                // start or end a region.
                if (percentage > 0)
                {
                    var end = percentage;
                    var dockRegion = new DockRegion(regionId++, start, end);
                    dockRegions.Add(dockRegion);
                    start = end;
                }
            }

            // When all dockings have been set, end the last rectangle with 100
            if (start > 0)
            {
                var end = 100;
                var dockRegion = new DockRegion(regionId, start, end);
                dockRegions.Add(dockRegion);
            }

            return dockRegions;
        }

        /// <summary>
        /// Calculate percentage location of the Win80 divider value specified, based on the
        /// width of a snapped view. Other values give 0.
        /// </summary>
        private static int ParseWin80Value(string value, IDisplayAreaProvider displayAreaProvider)
        {
            switch (value)
            {
                case "Left": // The divider is a snapped view width from the left edge of the screen
                    // 34000 is 100 times the 340 snapped width; integer division truncates, e.g. a
                    // width of 1366 gives 24.
                    return 34000 / (int)displayAreaProvider.DiuWidth;
                case "Right": // The divider is a snapped view width from the right edge of the screen
                    // Example: a width of 1366 gives 100*1026/1366 = 75 after truncation. A width
                    // of 0 throws DivideByZeroException.
                    return (100 * ((int)displayAreaProvider.DiuWidth - Win80SnappedViewWidth)) / (int)displayAreaProvider.DiuWidth;
                default:
                    return 0;
            }
        }
    }
}
