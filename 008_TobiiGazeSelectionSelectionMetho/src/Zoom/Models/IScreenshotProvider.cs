/*
 * Contract for capturing a screen rectangle as a bitmap, with a DiuConverter supplied for its
 * coordinates.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.Zoom.Models
{
    public interface IScreenshotProvider
    {
        BitmapSource CaptureScreenRegion(Rect screenRect, IDiuConverter diuConverter);
    }
}
