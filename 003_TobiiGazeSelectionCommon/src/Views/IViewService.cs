/*
 * Maps view model types to view factories: register a factory or a Window type per view model,
 * then get the view for a model instance. A second registration reports DuplicateRegistration.
 */
using System.Windows;

namespace Tobii.GazeSelection.Common.Views
{
    public interface IViewService
    {
        IView GetViewForViewModel<T>(T viewModel) where T : ViewModelBase;
        ViewServiceRegistrationResult RegisterFactoryForViewModel<TViewModel>(IViewFactory factory) where TViewModel : ViewModelBase;
        ViewServiceRegistrationResult RegisterFactoryForViewModel<TViewModel, TView>() where TViewModel : ViewModelBase where TView : Window, new();
    }
}
