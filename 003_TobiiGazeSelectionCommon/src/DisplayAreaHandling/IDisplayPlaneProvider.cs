/*
 * Exposes a display plane's physical size in millimetres, as one Size and per axis, with an event
 * for size updates.
 */
using System;
using System.Windows;

// ReSharper disable once CheckNamespace
namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public interface IDisplayPlaneProvider
    {
        event EventHandler<SizeUpdatedEventArgs> SizeUpdated;
        Size MillimeterSize { get; }
        double MillimeterWidth { get; }
        double MillimeterHeight { get; }
    }
}
