/*
 * An app can be grabbed at a point unless the immersive background window lies under it; the point
 * is first converted to pixels.
 */
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.Win8
{
    public static class MetroHelperExtensions
    {
        public static bool CanGrabAppAtPoint(this IMetroHelper metroHelper, DiuPoint diuPoint)
        {
            return !metroHelper.IsImmersiveBackgroundVisibleAtPoint(diuPoint.ToPixelPoint());
        }
    }
}
