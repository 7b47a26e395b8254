/*
 * Adapts a WPF window to IView by forwarding the data context and the show, close and bring-to-top
 * calls directly to the wrapped window, without keeping any state of its own.
 */
using System.Windows;

namespace Tobii.GazeSelection.Common.Views
{
    public class GenericView<T> : IView where T : Window
    {
        private readonly T _view;

        public GenericView(T view)
        {
            _view = view;
        }

        public object DataContext
        {
            get { return _view.DataContext; }
            set { _view.DataContext = value; }
        }

        public void Show()
        {
            _view.Show();
        }

        public void Close()
        {
            _view.Close();
        }

        public void BringToTop()
        {
            _view.BringToTop();
        }
    }
}
