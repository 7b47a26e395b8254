/*
 * Fallback dock layout that keeps the display-area provider for derived layouts and by default
 * offers no dock areas at all.
 */
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using System;
using System.Collections.Generic;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class DefaultDockLayoutBase : IDefaultDockLayout
    {
        private readonly IDisplayAreaProvider _displayAreaProvider;

        public DefaultDockLayoutBase(IDisplayAreaProvider displayAreaProvider)
        {
            if (displayAreaProvider == null)
            {
                throw new ArgumentNullException("displayAreaProvider");
            }

            _displayAreaProvider = displayAreaProvider;
        }

        /// <summary>
        /// Builds a new empty dictionary on every read. A caller such as TargetAreasProvider can
        /// therefore add its close and maximize areas to the result without changing what later
        /// reads return.
        /// </summary>
        public virtual Dictionary<int, ITargetArea> DockAreas
        {
            get
            {
                return new Dictionary<int, ITargetArea>();
            }
        }

        /// <summary>
        /// Lets derived layouts read the display area passed to the constructor.
        /// </summary>
        protected IDisplayAreaProvider DisplayAreaProvider
        {
            get { return _displayAreaProvider; }
        }
    }
}
