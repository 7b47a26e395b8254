/*
 * Code-behind for a keyboard page control. It refreshes its Height and Width bindings whenever the
 * shared KeyboardSizeCalculator instance raises PropertyChanged. It subscribes in the constructor
 * and unsubscribes in Dispose, so after disposal that instance no longer holds a reference to the
 * control.
 */
namespace Tobii.GazeSelection.Keyboard.Views
{
    using System;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Data;
    using ViewModels;

    public partial class KeyboardPageView : UserControl, IDisposable
    {
        private bool _isDisposed;

        public KeyboardPageView()
        {
            this.InitializeComponent();
            KeyboardSizeCalculator.Instance.PropertyChanged += this.InstanceOnPropertyChanged;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManaged)
        {
            // Calls after the first do nothing.
            if (this._isDisposed) return;

            this._isDisposed = true;

            if (disposeManaged)
            {
                KeyboardSizeCalculator.Instance.PropertyChanged -= this.InstanceOnPropertyChanged;
            }
        }

        private void InstanceOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The event may arrive on another thread. In that case the handler re-posts itself to
            // the control's dispatcher and returns, so the refresh runs on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(() => this.InstanceOnPropertyChanged(sender, propertyChangedEventArgs)));
                return;
            }

            // Re-reads each binding from its source; a size that has no binding is left as it is.
            var height_binding = BindingOperations.GetBindingExpression(this, HeightProperty);
            if (height_binding != null)
            {
                height_binding.UpdateTarget();
            }

            var width_binding = BindingOperations.GetBindingExpression(this, WidthProperty);
            if (width_binding != null)
            {
                width_binding.UpdateTarget();
            }
        }
    }
}
