/*
 * Maps each view model type to a factory that builds its window. GetViewForViewModel builds a new
 * view on every call and sets the view model as its DataContext. The map and the instance are
 * static, so registrations are shared process-wide.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Tobii.GazeSelection.Common.Views
{
    public class ViewService : IViewService
    {
        private ViewService() { }

        public static ViewService Instance { get { return SingletonInstance; } }

        public IView GetViewForViewModel<TViewModel>(TViewModel viewModel) where TViewModel : ViewModelBase
        {
            // The lookup uses the compile-time type argument, not the runtime type. An
            // unregistered type makes the Dictionary indexer throw KeyNotFoundException.
            var view = ViewModelToViewMap[typeof(TViewModel)].ConstructView();
            view.DataContext = viewModel;
            return view;
        }

        public ViewServiceRegistrationResult RegisterFactoryForViewModel<TViewModel>(IViewFactory factory) where TViewModel : ViewModelBase
        {
            // A second registration for the same view model type is refused, and the first factory
            // stays in place.
            if (ViewModelToViewMap.ContainsKey(typeof(TViewModel))) return ViewServiceRegistrationResult.DuplicateRegistration;
            ViewModelToViewMap.Add(typeof(TViewModel), factory);
            return ViewServiceRegistrationResult.Success;
        }

        public ViewServiceRegistrationResult RegisterFactoryForViewModel<TViewModel, TView>() where TViewModel : ViewModelBase where TView : Window, new()
        {
            // The factory lambda creates a new TView each time it runs, so each
            // GetViewForViewModel call wraps a fresh window.
            return RegisterFactoryForViewModel<TViewModel>(new GenericViewFactory(() => new GenericView<TView>(new TView())));
        }

        private static readonly ViewService SingletonInstance = new ViewService();
        private static readonly Dictionary<Type, IViewFactory> ViewModelToViewMap = new Dictionary<Type, IViewFactory>();
    }
}
