/*
 * Tracks a drag across the target areas supplied by an ITargetAreasProvider and decides when the
 * drag may complete. Initialize records the dock under the start point and marks it invalid, so at
 * first that dock is not offered. Update follows the point, and once the point reaches the close
 * area or a different dock, it makes the starting dock valid again and CanComplete turns true.
 * Dock lookups probe mid-screen at the point's X, while the plain area lookup uses the point as
 * given. UpdateTargetAreas has to run before Initialize; otherwise the provider holds no areas and
 * Initialize returns false.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using System.Collections.Generic;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class TargetAreaFacadeBase : ITargetAreaFacade
    {
        private readonly IDisplayAreaProvider _displayAreaProvider;

        public TargetAreaFacadeBase(ITargetAreasProvider targetAreasProvider, IDisplayAreaProvider displayAreaProvider)
        {
            TargetAreasProvider = targetAreasProvider;
            _displayAreaProvider = displayAreaProvider;
        }

        /// <summary>
        /// Here completion only needs the point to have left the starting dock; derived facades can
        /// override this.
        /// </summary>
        public virtual bool CanComplete { get { return HasMovedAwayFromInitialDockArea; } }

        public IList<ITargetArea> TargetAreas { get { return TargetAreasProvider.TargetAreas; } }

        public ITargetArea InitialDockArea { get; private set; }

        public ITargetArea LastArea { get; private set; }

        protected internal ITargetAreasProvider TargetAreasProvider { get; set; }

        protected internal bool HasMovedAwayFromInitialDockArea { get; set; }

        /// <summary>
        /// Returns false when either the start point's column or the point itself lies in no target
        /// area. InitialDockArea and LastArea are still overwritten in that case.
        /// </summary>
        public virtual bool Initialize(DiuPoint point)
        {
            HasMovedAwayFromInitialDockArea = false;
            InitialDockArea = GetDockAreaFromPoint(point);
            LastArea = GetAreaFromPoint(point);

            if (InitialDockArea == null || LastArea == null)
            {
                return false;
            }

            // HasMovedAwayFromInitialDockArea is false at this point, so this marks the starting
            // dock invalid on the object and in the provider's dictionary.
            SetAreaValidity(InitialDockArea, HasMovedAwayFromInitialDockArea);
            
            return true;
        }

        /// <summary>
        /// Returns true only when the point has entered a valid area other than the last one, with
        /// areas compared by DockIndex.
        /// </summary>
        public virtual bool Update(DiuPoint point)
        {
            var area = GetAreaFromPoint(point);
            var dockArea = GetDockAreaFromPoint(point);

            if (area == null)
            {
                return false;
            }

            // Staying in the same area is not a change. LastArea is dereferenced here, so Update
            // needs a successful Initialize first.
            if (area.DockIndex == LastArea.DockIndex)
            {
                return false;
            }

            // Recorded even for an invalid area, so moving back out of it later counts as a
            // change.
            LastArea = area;

            if (!area.IsValidTarget)
            {
                return false;
            }

            // Example: start in dock 1. Reaching the close area (-1), or a point whose mid-screen
            // column is dock 3, sets the flag and makes dock 1 valid again. Entering the maximize
            // area (-2) above dock 1 does not.
            if (!HasMovedAwayFromInitialDockArea)
            {
                if (area.AreaType == TargetAreaType.Close)
                {
                    MoveAwayFromInitialDockArea();
                }
                else if (dockArea != null)
                {
                    if (dockArea.DockIndex != InitialDockArea.DockIndex)
                    {
                        MoveAwayFromInitialDockArea();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the provider's areas around the point and returns the trigger point, which the
        /// provider may have moved.
        /// </summary>
        public DiuPoint UpdateTargetAreas(DiuPoint point)
        {
            return TargetAreasProvider.UpdateTargetAreas(point);
        }

        /// <summary>
        /// Keeps the area object and the provider's dictionary entry in step; the provider ignores
        /// indexes it does not hold.
        /// </summary>
        protected internal void SetAreaValidity(ITargetArea area, bool validity)
        {
            area.IsValidTarget = validity;
            TargetAreasProvider.SetTargetAreaValid(area.DockIndex, validity);
        }

        private ITargetArea GetAreaFromPoint(DiuPoint point)
        {
            return TargetAreasProvider.GetAreaFromPoint(point);
        }

        private void MoveAwayFromInitialDockArea()
        {
            HasMovedAwayFromInitialDockArea = true;
            SetAreaValidity(InitialDockArea, true);
        }

        /// <summary>
        /// Probes at half the display height in the point's column, so the result depends on the
        /// point's X and not on how high the point is.
        /// </summary>
        private ITargetArea GetDockAreaFromPoint(DiuPoint point)
        {
            var dockRegionCenterPoint = GetScreenMidAtDiuX(point);
            return TargetAreasProvider.GetAreaFromPoint(dockRegionCenterPoint);
        }

        private DiuPoint GetScreenMidAtDiuX(DiuPoint p)
        {
            return new DiuPoint(p.X, _displayAreaProvider.DiuHeight/2);
        }
    }
}
