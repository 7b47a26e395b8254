/*
 * Extends the base facade so that completing requires the point to have left the maximize area at
 * least once. Initialize finds the maximize area and marks it invalid when the start point lies in
 * it. Update makes it valid again the first time LastArea's dock index differs from the maximize
 * area's.
 */
using System.Linq;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class TargetAreaFacadeWin81 : TargetAreaFacadeBase
    {
        public TargetAreaFacadeWin81(ITargetAreasProvider targetAreasProvider, IDisplayAreaProvider displayAreaProvider)
            : base(targetAreasProvider, displayAreaProvider)
        {
        }

        public override bool CanComplete
        {
            get { return base.CanComplete && HasMovedAwayFromMaximizeArea; }
        }

        private bool HasMovedAwayFromMaximizeArea { get; set; }

        private ITargetArea MaximizeArea { get; set; }

        public override bool Initialize(DiuPoint point)
        {
            if (!base.Initialize(point))
                return false;

            MaximizeArea = TargetAreasProvider.TargetAreas.FirstOrDefault(area => area.AreaType == TargetAreaType.Maximize);

            // Initialization fails when the provider has no area of type Maximize.
            if (MaximizeArea == null)
                return false;

            // Starting outside the maximize area counts as having already moved away, so maximize
            // is valid at once; areas are compared by DockIndex.
            HasMovedAwayFromMaximizeArea = LastArea.DockIndex != MaximizeArea.DockIndex;
            SetAreaValidity(MaximizeArea, HasMovedAwayFromMaximizeArea);

            return true;
        }

        public override bool Update(DiuPoint point)
        {
            var success = base.Update(point);

            // The flag only changes from false to true, so going back to maximize afterwards keeps
            // it valid and leaves CanComplete unaffected.
            if (!HasMovedAwayFromMaximizeArea && LastArea.DockIndex != MaximizeArea.DockIndex)
            {
                HasMovedAwayFromMaximizeArea = true;
                SetAreaValidity(MaximizeArea, true);
            }

            return success;
        }
    }
}
