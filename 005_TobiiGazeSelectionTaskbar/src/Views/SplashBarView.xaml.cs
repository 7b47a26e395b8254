namespace Tobii.GazeSelection.Taskbar.Views
{
    /// <summary>
    /// Interaction logic for SplashBarView.xaml
    /// </summary>
    public partial class SplashBarView
    {
        /// <summary>
        /// All content comes from the XAML; the constructor only loads it.
        /// </summary>
        public SplashBarView()
        {
            InitializeComponent();
        }
    }
}
