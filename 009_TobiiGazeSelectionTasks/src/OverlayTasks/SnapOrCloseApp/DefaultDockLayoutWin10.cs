/*
 * Builds the three Windows 10 dock target areas: left, centre and right. They are columns that
 * fill the screen height between the maximize strip at the top and the close strip at the bottom.
 * The dictionary is rebuilt on every read. It is empty when the display provider reports that
 * snapping is unsupported.
 */
using System.Collections.Generic;
using Tobii.GazeSelection.Common.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class DefaultDockLayoutWin10 : DefaultDockLayoutBase
    {
        public DefaultDockLayoutWin10(IDisplayAreaProvider displayAreaProvider) : base(displayAreaProvider)
        {
        }

        public override Dictionary<int, ITargetArea> DockAreas
        {
            get
            {
                var areaDictionary = new Dictionary<int, ITargetArea>();
                if (!DisplayAreaProvider.IsSnappingSupported)
                {
                    return areaDictionary;
                }

                var maximizeHeight = TargetAreaMaximize.DiuOnscreenHeight(DisplayAreaProvider);
                var closeHeight = TargetAreaClose.DiuOnscreenHeight(DisplayAreaProvider);
                
                // Dock height is what remains between the two strips; for a 1080 high display with
                // both strips 100 high it is 880.
                var dockHeight = DisplayAreaProvider.DiuHeight - maximizeHeight - closeHeight;
                // Each side column is 20 narrower than the recommended minimum app width, so a
                // minimum of 500 gives 480.
                var thirdWidth = DisplayAreaProvider.Win10RecommendedMinimumAppWidth - 20;

                var leftSideArea = new TargetAreaDock(1, new DiuRect(0, maximizeHeight, thirdWidth, dockHeight));
                // The centre column takes the width left between the sides; on a 1920 wide display
                // with 480 wide sides it starts at 480 and is 960 wide.
                var centerArea = new TargetAreaDock(2,
                    new DiuRect(thirdWidth, maximizeHeight, DisplayAreaProvider.DiuWidth - 2 * thirdWidth, dockHeight));
                var rightSideArea = new TargetAreaDock(3,
                    new DiuRect(DisplayAreaProvider.DiuWidth - thirdWidth, maximizeHeight, thirdWidth, dockHeight));

                // Keys are the dock indices 1 to 3; Dictionary.Add throws on a repeated key, so
                // these indices must stay distinct.
                areaDictionary.Add(leftSideArea.DockIndex, leftSideArea);
                areaDictionary.Add(centerArea.DockIndex, centerArea);
                areaDictionary.Add(rightSideArea.DockIndex, rightSideArea);

                return areaDictionary;
            }
        }
    }
}
