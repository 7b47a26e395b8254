/*
 * Turns a set of snap-or-close target areas into marker view models, one per area. Each marker
 * gets the icon for its area type and a position: x from the area's centre, y from its type and
 * the display height. SetTargetAreas can be called again and swaps in a whole new collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.ViewModel
{
    public class SnapOrCloseViewModel : ViewModelBase
    {
        /// <summary>
        /// Every area type passed in needs an entry; the indexer throws KeyNotFoundException
        /// otherwise.
        /// </summary>
        private readonly IDictionary<TargetAreaType, string> _iconNameFromTargetAreaType = new Dictionary<TargetAreaType, string>
        {
            { TargetAreaType.Maximize, "SnapOrCloseIconMaximize" },
            { TargetAreaType.Close, "SnapOrCloseIconClose" },
            { TargetAreaType.Dock, "SnapOrCloseIconDock" }
        };

        /// <summary>
        /// Both offsets equal half of the 100-unit marker size. This puts the maximize icon's top
        /// edge at 0 and the close icon's bottom edge at the display height.
        /// </summary>
        private const int MaximizeIconPositionOffset = 50;
        private const int CloseIconPositionOffset = 50;

        private readonly IDisplayAreaProvider _displayAreaProvider;

        private ObservableCollection<SnapOrCloseMarkerViewModel> _snapOrCloseMarkerViewModels;

        public SnapOrCloseViewModel(
            IDisplayAreaProvider displayAreaProvider,
            IEnumerable<ITargetArea> targetAreas)
        {
            _displayAreaProvider = displayAreaProvider;
            SetTargetAreas(targetAreas);
        }

        public ObservableCollection<SnapOrCloseMarkerViewModel> SnapOrCloseMarkerViewModels
        {
            get { return _snapOrCloseMarkerViewModels; }
            private set
            {
                _snapOrCloseMarkerViewModels = value;
                NotifyPropertyChanged(() => SnapOrCloseMarkerViewModels);
            }
        }

        /// <summary>
        /// Builds the new collection first and assigns it once, raising a single change
        /// notification.
        /// </summary>
        public void SetTargetAreas(IEnumerable<ITargetArea> targetAreas)
        {
            var snapOrCloseMarkerViewModels = new ObservableCollection<SnapOrCloseMarkerViewModel>();

            foreach (var targetArea in targetAreas)
            {
                var iconPosition = CalculateIconPosition(targetArea);
                var iconName = _iconNameFromTargetAreaType[targetArea.AreaType];
                snapOrCloseMarkerViewModels.Add(new SnapOrCloseMarkerViewModel(targetArea, iconName, 
                    iconPosition.AsPoint()));
            }

            SnapOrCloseMarkerViewModels = snapOrCloseMarkerViewModels;
        }

        /// <summary>
        /// On a 1080 high display, close markers centre at y 1030, maximize markers at y 50 and
        /// dock markers at y 540, each at the area's centre x. Any type other than close or
        /// maximize is placed as a dock.
        /// </summary>
        private DiuPoint CalculateIconPosition(ITargetArea targetArea)
        {
            double iconVerticalPosition;

            if (targetArea.AreaType == TargetAreaType.Close)
            {
                iconVerticalPosition = _displayAreaProvider.DiuHeight - CloseIconPositionOffset;
            }
            else if (targetArea.AreaType == TargetAreaType.Maximize)
            {
                iconVerticalPosition = MaximizeIconPositionOffset;
            }
            else // Docking
            {
                iconVerticalPosition = _displayAreaProvider.DiuHeight/2;
            }

            return new DiuPoint(targetArea.CenterPoint.X, iconVerticalPosition);
        }
    }
}
