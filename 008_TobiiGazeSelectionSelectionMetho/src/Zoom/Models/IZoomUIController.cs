/*
 * Disposable zoom UI controller whose click-marker and confirmation flags can be changed after
 * creation.
 */
using System;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public interface IZoomUIController : IDisposable
    {
        bool ShouldShowClickMarker { get; set; }
        bool ShouldRequestConfirmationAfterZoom { get; set; }
    }
}
