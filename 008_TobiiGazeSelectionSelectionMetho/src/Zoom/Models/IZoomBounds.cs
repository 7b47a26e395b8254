/*
 * Contract for zoom window placement within a working area. It exposes the bounds, size and
 * margin, raises WorkingAreaChanged, and can centre the window on a point.
 */
using System;
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public interface IZoomBounds
    {
        event EventHandler WorkingAreaChanged;

        Rect ZoomWindowBounds { get; }

        Size ZoomWindowSize { get; }

        Rect WorkingBounds { get; }
        
        int BoundsMargin { get; }

        /// <summary>
        /// Restricted areas are keyed by identifier, so RemoveRestrictedArea takes the same string
        /// that was used to add the area.
        /// </summary>
        void AddRestrictedArea(string identifier, Rect area);
        void RemoveRestrictedArea(string identifier);

        bool WithinWorkingAreaMargin(DiuPoint point);

        void PlaceZoomWindowBoundsAround(DiuPoint centerPoint);
    }
}
