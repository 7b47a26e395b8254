/*
 * Common state for a place an app can be dragged to: its dock index, kind, rectangle, and whether
 * it is currently a valid target. The centre point and target X are derived from the rectangle on
 * every read. The area can also raise an event to report that it was triggered by hand.
 */
using System;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class TargetAreaBase : ITargetArea
    {
        /// <summary>
        /// Starts invalid; the derived area types shown here set themselves valid after setting
        /// their rectangle.
        /// </summary>
        public TargetAreaBase()
        {
            IsValidTarget = false;
        }

        public event EventHandler TargetAreaManuallyTriggered;

        /// <summary>
        /// Setters are internal, so only this assembly can place or classify an area.
        /// </summary>
        public int DockIndex { get; internal set; }

        public TargetAreaType AreaType { get; internal set; }

        public DiuRect Area { get; internal set; }

        public bool IsValidTarget { get; set; }
        
        public virtual DiuPoint CenterPoint
        {
            get { return new DiuPoint(Area.ToRect().Center()); }
        }

        /// <summary>
        /// The int cast truncates toward zero, so a centre X of 479.7 gives 479 and -0.5 gives 0.
        /// </summary>
        public virtual int TargetPointX
        {
            get { return (int) CenterPoint.X; }
        }

        /// <summary>
        /// Raises TargetAreaManuallyTriggered through the Raise extension, passing this area.
        /// </summary>
        public void ManuallyTriggerTargetArea()
        {
            TargetAreaManuallyTriggered.Raise(this);
        }
    }
}
