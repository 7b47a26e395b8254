/*
 * Adds a Windows 10 rule on top of the base target-area handling: while the last area is the
 * maximize area, the gesture cannot complete and the maximize area stays marked invalid.
 * Initialize finds the maximize area and sets the flag from the last area the base recorded.
 * Update sets the flag on the first update whose last area is a different one, and after that it
 * stays set.
 */
using System.Linq;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class TargetAreaFacadeWin10 : TargetAreaFacadeBase
    {
        public TargetAreaFacadeWin10(ITargetAreasProvider targetAreasProvider, IDisplayAreaProvider displayAreaProvider) :
            base(targetAreasProvider, displayAreaProvider)
        {
        }

        public override bool CanComplete
        {
            // Both the base rule and the leave-maximize rule must hold.
            get { return base.CanComplete && HasMovedAwayFromMaximizeArea; }
        }

        private bool HasMovedAwayFromMaximizeArea { get; set; }

        private ITargetArea MaximizeArea { get; set; }

        public override bool Initialize(ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint point)
        {
            if (!base.Initialize(point))
            {
                return false;
            }

            MaximizeArea = TargetAreasProvider.TargetAreas.FirstOrDefault(area =>
                area.AreaType == TargetAreaType.Maximize);

            // Without a maximize area there is nothing to gate, so Initialize reports failure.
            if (MaximizeArea == null)
            {
                return false;
            }
            
            HasMovedAwayFromMaximizeArea = LastArea.DockIndex != MaximizeArea.DockIndex;
            
            SetAreaValidity(MaximizeArea, HasMovedAwayFromMaximizeArea);

            return true;
        }

        /// <summary>
        /// Expects a successful Initialize first, since it reads the DockIndex of MaximizeArea.
        /// </summary>
        public override bool Update(ZalreRia.SharedComponents.DisplayAreaHandling.DiuPoint point)
        {
            var updated = base.Update(point);

            // Nothing changes once the flag is set, or while the last area is still the maximize
            // area.
            if (HasMovedAwayFromMaximizeArea || LastArea.DockIndex == MaximizeArea.DockIndex)
            {
                return updated;
            }

            HasMovedAwayFromMaximizeArea = true;
            SetAreaValidity(MaximizeArea, true);

            return updated;
        }
    }
}
