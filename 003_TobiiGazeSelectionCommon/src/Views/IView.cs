// ReSharper disable once CheckNamespace
namespace Tobii.GazeSelection.Common.Views
{
    /// <summary>
    /// A showable, closable view with a settable DataContext that can be brought to the top.
    /// </summary>
    public interface IView
    {
        object DataContext { get; set; }
        void Show();
        void Close();
        void BringToTop();
    }
}
