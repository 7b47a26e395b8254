/*
 * Contract for showing a mark at a given DiuPoint.
 */
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.SelectionMethods.ClickMarker
{
    public interface IClickMarker
    {
        void Mark(DiuPoint point);
    }
}
