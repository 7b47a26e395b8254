/*
 * Produces an IView on request, and IViewService registers these per view model type.
 */
namespace Tobii.GazeSelection.Common.Views
{
    public interface IViewFactory
    {
        IView ConstructView();
    }
}
