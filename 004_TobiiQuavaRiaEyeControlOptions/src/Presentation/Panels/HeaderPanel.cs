using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Tobii.QuavaRia.EyeControlOptions.PresentationLogic;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation.Panels
{
    /// <summary>
    /// A page of the settings window: its title, info text and image head the page, and its view
    /// model (also its data context) is loaded, applied and reverted by the main view model.
    /// </summary>
    public abstract class HeaderPanel : UserControl
    {
        protected HeaderPanel(ViewModelBase viewModel)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public ViewModelBase ViewModel { get; private set; }

        public abstract string Title { get; }

        public abstract string Info { get; }

        public abstract BitmapImage Image { get; }

        /// <summary>
        /// The texts come from resources of the current culture, so they are read again.
        /// </summary>
        public virtual void OnCurrentCultureChanged()
        {
            if (ViewModel != null)
            {
                ViewModel.OnCurrentCultureChanged();
            }
        }
    }
}
