/*
 * Builds the set of target areas for a snap-or-close drag, keyed by dock index, from the docked
 * regions reported for the display. UpdateTargetAreas first clears the previous set. It then lays
 * out docks from the reported regions, uses a version-specific default layout, or adds a single
 * region when snapping is unsupported. The close area is added on every update, and the maximize
 * area is added on 8.1 or 10. Some layouts move the trigger point to a dock centre and return that
 * point, and lookups and validity changes act on whatever the last update built.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Win8;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Logging;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class TargetAreasProvider : ITargetAreasProvider
    {
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private readonly IDefaultDockLayoutProvider _defaultDockLayoutProvider;

        /// <summary>
        /// A default layout may replace this with the dictionary it returns, and the close and
        /// maximize areas are then added to that dictionary.
        /// </summary>
        private Dictionary<int, ITargetArea> _targetAreasDictionary;
        private IEnumerable<DockRegion> _dockRegions;

        /// <summary>
        /// The point passed to the last update, and the point returned for it, which some layouts
        /// move to a dock centre.
        /// </summary>
        private DiuPoint _inputTriggerPoint;
        private DiuPoint _adjustedTriggerPoint;

        public TargetAreasProvider(IDisplayAreaProvider displayAreaProvider) : this(displayAreaProvider, new DefaultDockLayoutProvider(displayAreaProvider))
        {
        }

        public TargetAreasProvider(IDisplayAreaProvider displayAreaProvider, IDefaultDockLayoutProvider defaultDockLayoutProvider)
        {
            if (displayAreaProvider == null)
            {
                throw new ArgumentNullException("displayAreaProvider");
            }

            if (defaultDockLayoutProvider == null)
            {
                throw new ArgumentNullException("defaultDockLayoutProvider");
            }

            _displayAreaProvider = displayAreaProvider;
            _defaultDockLayoutProvider = defaultDockLayoutProvider;

            _targetAreasDictionary = new Dictionary<int, ITargetArea>();
            _dockRegions = new List<DockRegion>();
        }

        /// <summary>
        /// Copies the dictionary values into a new list on every read.
        /// </summary>
        public IList<ITargetArea> TargetAreas
        {
            get { return _targetAreasDictionary.Values.ToList(); }
        }

        /// <summary>
        /// Maximize is offered only on Windows 8.1 and 10. When it is offered, dock areas also
        /// start below the maximize band.
        /// </summary>
        private static bool IsMaximizeAvailable
        {
            get { return Environment.OSVersion.IsWindows81() || Environment.OSVersion.IsWindows10(); }
        }

        /// <summary>
        /// Indexes not in the current set are ignored.
        /// </summary>
        public void SetTargetAreaValid(int areaIndex, bool valid)
        {
            if (_targetAreasDictionary.ContainsKey(areaIndex))
            {
                _targetAreasDictionary[areaIndex].IsValidTarget = valid;
            }
        }

        /// <summary>
        /// Returns the first area whose rectangle holds the point, or null if none does; where
        /// areas overlap, the first one in the list wins.
        /// </summary>
        public ITargetArea GetAreaFromPoint(DiuPoint target)
        {
            return TargetAreas.FirstOrDefault(area => area.Area.ContainsWithBorders(target));
        }

        /// <summary>
        /// Docks are built before close and maximize are added, because the default layouts replace
        /// the dictionary and would drop anything added earlier. Dictionary.Add throws if a dock
        /// already uses -1 or -2.
        /// </summary>
        public DiuPoint UpdateTargetAreas(DiuPoint targetPoint)
        {
            _inputTriggerPoint = targetPoint;

            ClearCurrentValues();

            if (_displayAreaProvider.IsSnappingSupported)
            {
                GetDockedRegions();
                CreateTargetAreas();
            }
            else
            {
                DockRegion dockRegion = new DockRegion(1, 0, 100);
                AddRegionToTargetAreasDictionary(dockRegion);
            }

            AddCloseAreaToTargetAreasDictionary();
            
            if (IsMaximizeAvailable)
            {
                AddMaximizeAreaToTargetAreasDictionary();
            }

            // Equals the input point unless a one-app layout or a Windows 8.0 two-app layout moved
            // it.
            return _adjustedTriggerPoint;
        }

        private void ClearCurrentValues()
        {
            _targetAreasDictionary.Clear();
            _dockRegions = Enumerable.Empty<DockRegion>();
            // Resetting to the input point means any layout that does not adjust it returns the
            // input unchanged.
            _adjustedTriggerPoint = _inputTriggerPoint;
        }

        private void GetDockedRegions()
        {
            _dockRegions = MetroHelper.Instance.GetDockRegions(_displayAreaProvider);
        }

        private void CreateTargetAreas()
        {
            // Picks the layout from the number of reported regions. With 0, it uses the default
            // layout. With 1, it uses the default layout on Windows 10 and adds no docks
            // elsewhere. With 2, it uses the one-app layout when only one app is visible, the
            // Windows 8.0 layout on 8.0, or one dock per region. With 3 or more, it builds one
            // dock per region.
            switch (_dockRegions.Count())
            {
                case 0:
                    CreateDefaultLayout();
                    break;
                case 1:
                    if (Environment.OSVersion.IsWindows10())
                    {
                        CreateDefaultLayout();
                        break; // Windows 10
                    }
                    break;
                case 2:
                    if (IsTargetAreaTheOnlyAppOnScreen())
                    {
                        CreateDefaultLayoutForOneDockedApp();
                        break;
                    }

                    if (Environment.OSVersion.IsWindows80())
                    {
                        CreateWin80TwoAppsLayout();
                        break;
                    }

                    CreateLayoutFromDockRegions();
                    break;
                default:
                    CreateLayoutFromDockRegions();
                    break;
            }
        }

        private void AddMaximizeAreaToTargetAreasDictionary()
        {
            var targetAreaMaximize = new TargetAreaMaximize(_displayAreaProvider);
            _targetAreasDictionary.Add(targetAreaMaximize.DockIndex, targetAreaMaximize);
        }

        private void AddCloseAreaToTargetAreasDictionary()
        {
            var targetAreaClose = new TargetAreaClose(_displayAreaProvider);
            _targetAreasDictionary.Add(targetAreaClose.DockIndex, targetAreaClose);
        }

        /// <summary>
        /// Only reached with two regions here. The answer comes from probing whether the immersive
        /// background is visible beside the region under the trigger point.
        /// </summary>
        private bool IsTargetAreaTheOnlyAppOnScreen()
        {
            if (_dockRegions.Count() > 2)
            {
                return false;
            }

            if (_dockRegions.Count() <= 1)
            {
                return true;
            }

            var dockRegion = GetDockRegionFromPoint(_inputTriggerPoint);

            if (dockRegion == null)
            {
                return false;
            }

            var pixelConverter = new DiuConverter();
            // Probes 20 pixels plus the configured taskbar width in from one side, at mid height.
            // The probe sits near the right edge when the app's region starts at 0%, and near the
            // left edge otherwise. Example: a converted taskbar width of 60 px gives 80, so on a
            // 1920 px display the probe X is 1840 or 80.
            var pixelWidth = 20 + (int)pixelConverter.ConvertDiuToPixel(SettingsStore.Instance.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarWidth));
            var x = dockRegion.StartPercentage == 0 ? _displayAreaProvider.PixelWidth - pixelWidth : pixelWidth;
            var immersiveBackgroundVisiblePoint = new PixelPoint(x, _displayAreaProvider.PixelHeight/2);

            return MetroHelper.Instance.IsImmersiveBackgroundVisibleAtPoint(immersiveBackgroundVisiblePoint);
        }

        private DockRegion GetDockRegionFromPoint(DiuPoint target)
        {
            // Example: X 480 on a 1920 DIU display is 25%. Both region edges count as inside, and
            // null is returned if no region matches.
            var xPercent = 100*(target.X/_displayAreaProvider.DiuWidth);

            var dockRegion = _dockRegions.FirstOrDefault(region => (xPercent >= region.StartPercentage) && (xPercent <= region.EndPercentage));

            return dockRegion;
        }

        /// <summary>
        /// Uses the layout's own dictionary as the target set.
        /// </summary>
        private void CreateDefaultLayout()
        {
            _targetAreasDictionary = _defaultDockLayoutProvider.DefaultDockLayout.DockAreas;
        }

        private void CreateDefaultLayoutForOneDockedApp()
        {
            var dockRegion = GetDockRegionFromPoint(_inputTriggerPoint);
            // With no region at the trigger point, the set holds only close and maximize and the
            // trigger point stays unchanged.
            if (dockRegion == null)
            {
                return;
            }

            _targetAreasDictionary = _defaultDockLayoutProvider.DefaultDockLayout.DockAreas;
            // Moves the trigger point to the centre of dock 1 when the app is in region 1, and to
            // dock 3 otherwise. The default layout must contain keys 1 and 3, or the lookup throws
            // KeyNotFoundException.
            _adjustedTriggerPoint = dockRegion.DockIndex == 1 ? _targetAreasDictionary[1].CenterPoint : _targetAreasDictionary[3].CenterPoint;
        }

        private void CreateWin80TwoAppsLayout()
        {
            var dockRegion = GetDockRegionFromPoint(_inputTriggerPoint);
            if (dockRegion == null)
            {
                return;
            }
            
            _targetAreasDictionary = _defaultDockLayoutProvider.DefaultDockLayout.DockAreas;
            // Dock 2 stays in the set but is not a valid target; keys 1, 2 and 3 must exist.
            _targetAreasDictionary[2].IsValidTarget = false;
            _adjustedTriggerPoint = dockRegion.DockIndex == 1 ? _targetAreasDictionary[1].CenterPoint : _targetAreasDictionary[3].CenterPoint;
        }

        private void CreateLayoutFromDockRegions()
        {
            foreach (DockRegion region in _dockRegions)
            {
                AddRegionToTargetAreasDictionary(region);
            }
        }

        private void AddRegionToTargetAreasDictionary(DockRegion dockRegion)
        {
            var screenWidth = _displayAreaProvider.DiuWidth;
            // Example on a 1920 x 1080 DIU display with maximize available and a region from 50%
            // to 100%: x 960, width 960, y 300, and height 1080 - 300 - 300 = 480. The dock
            // therefore sits between the maximize and close bands; without maximize, y is 0 and
            // height is 780.
            var x = (dockRegion.StartPercentage * screenWidth) / 100;
            var width = ((dockRegion.EndPercentage - dockRegion.StartPercentage) * screenWidth) / 100;
            var y = IsMaximizeAvailable ? TargetAreaMaximize.DiuOnscreenHeight(_displayAreaProvider) : 0;
            var height = _displayAreaProvider.DiuHeight - TargetAreaClose.DiuOnscreenHeight(_displayAreaProvider) - y;
            var area = new DiuRect(x, y, width, height);

            var targetAreaDock = new TargetAreaDock(dockRegion.DockIndex, area);
            // Dictionary.Add throws if two regions share a dock index.
            _targetAreasDictionary.Add(targetAreaDock.DockIndex, targetAreaDock);
        }
    }
}
