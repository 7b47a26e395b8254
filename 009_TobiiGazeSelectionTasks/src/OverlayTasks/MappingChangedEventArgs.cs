/*
 * Event data that carries a geometry mapping, set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class MappingChangedEventArgs : EventArgs
    {
        #region Constructors

        public MappingChangedEventArgs(IOverlayTaskGeometryMapping mapping)
        {
            Mapping = mapping;
        }

        #endregion

        #region Public Properties

        public IOverlayTaskGeometryMapping Mapping { get; private set; }

        #endregion
    }
}
