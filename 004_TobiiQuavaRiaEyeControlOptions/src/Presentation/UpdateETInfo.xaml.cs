/*
 * A dialog window whose close button is removed once it loads, so it is closed through the
 * CloseWindow handler instead.
 */
using System.Windows;
using System.Windows.Controls;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation
{
    /// <summary>
    /// Interaction logic for UpdateETInfo.xaml
    /// </summary>
    public partial class UpdateETInfo
    {
        public UpdateETInfo()
        {
            Loaded += (sender, args) => NativeMethodsWrapper.RemoveCloseButton(this);
            InitializeComponent();
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
