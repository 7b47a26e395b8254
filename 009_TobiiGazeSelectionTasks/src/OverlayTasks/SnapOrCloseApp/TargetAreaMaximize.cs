/*
 * Maximize target: a full-width band along the top edge with fixed dock index -2. It starts 300
 * DIU above the display, so points past the top edge still fall inside it.
 */
using System;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class TargetAreaMaximize : TargetAreaBase
    {
        private const int DiuOffscreenHeight = 300;
        private const int DefaultDiuOnscreenHeight = 300;

        public TargetAreaMaximize(IDisplayAreaProvider displayAreaProvider)
        {
            DockIndex = -2;
            AreaType = TargetAreaType.Maximize;
            Area = CalculateTopArea(displayAreaProvider);
            IsValidTarget = true;
        }

        /// <summary>
        /// Uses the same cap as the close band, min(300, height / 2), for example 300 on a 1080 DIU
        /// display. TargetAreasProvider uses it as the top edge of dock areas.
        /// </summary>
        public static int DiuOnscreenHeight(IDisplayAreaProvider displayAreaProvider)
        {
            return (int)Math.Min(DefaultDiuOnscreenHeight, displayAreaProvider.DiuHeight/2);
        }

        private static double MaximizeAppAreaHeight(IDisplayAreaProvider displayAreaProvider)
        {
            return DiuOffscreenHeight + DiuOnscreenHeight(displayAreaProvider);
        }

        private static DiuRect CalculateTopArea(IDisplayAreaProvider displayAreaProvider)
        {
            var targetAreaHeight = MaximizeAppAreaHeight(displayAreaProvider);
            // Example on a 1920 x 1080 display: Y -300 and height 600, so the band spans Y -300 to
            // 300.
            return new DiuRect(0, -DiuOffscreenHeight, displayAreaProvider.DiuWidth, targetAreaHeight);
        }
    }
}
