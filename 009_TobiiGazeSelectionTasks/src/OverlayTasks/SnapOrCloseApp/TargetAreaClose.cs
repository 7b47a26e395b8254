/*
 * Close target: a full-width band along the bottom edge with fixed dock index -1, which
 * TargetAreasProvider uses as its dictionary key. The band continues 300 DIU below the display, so
 * points past the bottom edge still fall inside it.
 */
using System;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class TargetAreaClose : TargetAreaBase
    {
        private const int DiuOffscreenHeight = 300;
        private const int DefaultDiuOnscreenHeight = 300;

        public TargetAreaClose(IDisplayAreaProvider displayAreaProvider)
        {
            DockIndex = -1;
            AreaType = TargetAreaType.Close;
            Area = CalculateBottomArea(displayAreaProvider);
            IsValidTarget = true;
        }

        /// <summary>
        /// Caps the visible part at half the display height. Example: height 1080 gives min(300,
        /// 540) = 300, and height 400 gives min(300, 200) = 200. TargetAreasProvider also uses this
        /// value to end dock areas above the band.
        /// </summary>
        public static int DiuOnscreenHeight(IDisplayAreaProvider displayAreaProvider)
        {
            return (int) Math.Min(DefaultDiuOnscreenHeight, displayAreaProvider.DiuHeight/2);
        }
        
        private static double CloseAppAreaHeight(IDisplayAreaProvider displayAreaProvider)
        {
            return DiuOffscreenHeight + DiuOnscreenHeight(displayAreaProvider);
        }

        private static DiuRect CalculateBottomArea(IDisplayAreaProvider displayAreaProvider)
        {
            var targetAreaHeight = CloseAppAreaHeight(displayAreaProvider);
            // Example for a 1920 x 1080 display: top 780 and height 600, so the band spans Y 780
            // to 1380.
            return new DiuRect(0, displayAreaProvider.DiuHeight - DiuOnscreenHeight(displayAreaProvider), displayAreaProvider.DiuWidth, targetAreaHeight);
        }

    }
}
