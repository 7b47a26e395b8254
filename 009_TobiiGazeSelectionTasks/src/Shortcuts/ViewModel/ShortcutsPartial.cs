/*
 * Exports through MEF a partial workflow that shows the shortcuts window while its start state is
 * active. The constructor builds the states: entering the start state shows the view, a manual
 * go-to-end trigger leads to an intermediate success state, and callers chain the success and
 * failure continuations. Leaving through the success state, a workflow change or the view model's
 * Close hides the view and drops the workflow-changing listener; Close also fires the success
 * trigger. The view, view model and shortcut executers are created once in the constructor and
 * reused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Common.Triggers;
using Tobii.GazeSelection.Keyboard;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Tasks.Shortcuts.Model;
using Tobii.GazeSelection.Tasks.Shortcuts.View;
using ZalreRia.SharedComponents.FontSize;
using ZalreRia.SharedComponents.IO.Keyboard;
using ZalreRia.SharedComponents.Localization;
using ZalreRia.SharedComponents.Shortcuts;
using ZalreRia.SharedComponents.Shortcuts.Executers.File;
using ZalreRia.SharedComponents.Shortcuts.Executers.Key;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.Shortcuts.ViewModel
{
    [Export(typeof(IPartialWorkflow))]
    [ExportMetadata("Id", "ShortcutsPartial")]
    public class ShortcutsPartial : DisposableBase, IPartialWorkflow
    {
        /// <summary>
        /// A composite of the single _manualFailure trigger. It drives the transition added by
        /// ChainContinuationOnFailure.
        /// </summary>
        private readonly ITrigger _fail;
        private readonly ManualTrigger<object> _success;
        private readonly ManualTrigger<object> _manualFailure;
        private readonly ManualTrigger _manualGotoEndTrigger;
        private readonly ISettingsStore _settingsStore;
        private readonly INotifyWorkflowChanged _notifyWorkflowChanged;
        private readonly ILowLevelHooksWrapper _lowLevelHooksWrapper;
        private readonly ILocalizedResources _localizedResources;
        private readonly IGazeType _gazeType;

        private IKeyboard _keyboard;
        private ShortcutsView _shortcutsView;
        private ShortcutsViewModel _shortcutsViewModel;
        private ShortcutsInteractionManager _shortcutsComponent;

        /// <summary>
        /// Entry point of this partial workflow. Its transitions come from the constructor and the
        /// two Chain methods.
        /// </summary>
        public StateBase<object> StartState { get; private set; }

        private StateBase IntermediateSuccessState { get; set; }
        private StateBase IntermediateFailureState { get; set; }
        private IDisplayAreaProvider DisplayAreaProvider { get; set; }

        [ImportingConstructor]
        public ShortcutsPartial(ISettingsStore settingsStore, INotifyWorkflowChanged notifyWorkflowChanged, ILowLevelHooksWrapper lowLevelHooksWrapper, IDisplayAreaProvider displayAreaProvider, ILocalizedResources localizedResources, 
            IGazeType gazeType)
        {
            _settingsStore = settingsStore;
            _notifyWorkflowChanged = notifyWorkflowChanged;
            _lowLevelHooksWrapper = lowLevelHooksWrapper;
            _localizedResources = localizedResources;
            _gazeType = gazeType;

            _success = new ManualTrigger<object>();
            _manualFailure = new ManualTrigger<object>();
            _manualGotoEndTrigger = new ManualTrigger();

            DisplayAreaProvider = displayAreaProvider;

            _fail = new CompositeTrigger(new List<ITrigger>(){_manualFailure});
            var gotoEnd = new CompositeTrigger(new List<ITrigger> { _manualGotoEndTrigger});

            IntermediateSuccessState = new DelegateState("ShortcutsPartialWorkflow.IntermediateSuccessState", SuccessAction);
            IntermediateFailureState = new DelegateState("ShortcutsPartialWorkflow.IntermediateFailureState", FailureAction);

            StartState = new DelegateState<object>("ShortcutsPartialWorkflow.StartState", EnterAction);
            // Registered in the constructor, so it is in place before any continuation is chained.
            StartState.AddTransition(new Transition(gotoEnd, IntermediateSuccessState));
            
            // The font size provider is keyed on the current screen's name and kept in step by
            // OnDisplayAreaChanged.
            ResolutionBasedFontSizeProvider.Instance.ScreenName = DisplayAreaProvider.ScreenDeviceName;
            DisplayAreaProvider.DisplayAreaChanged += OnDisplayAreaChanged;
            _localizedResources.CultureChanged += LocalizedResourcesOnCultureChanged;

            // Runs last, because the view model it creates needs the display-area provider and
            // localized resources assigned above.
            CreateView();
        }

        public void ChainContinuationOnSuccess(StateBase<object> nextState)
        {
            // Each call adds another transition, so calling it twice chains two continuations on
            // the same trigger.
            StartState.AddTransition(new Transition<object>(_success, nextState));
        }

        public void ChainContinuationOnFailure(StateBase<object> failureState)
        {
            StartState.AddTransition(new Transition<object>(_fail, failureState));
        }

        /// <summary>
        /// Unsubscribes the three handlers and disposes the view model. The view is not disposed
        /// here.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);

            _localizedResources.CultureChanged -= LocalizedResourcesOnCultureChanged;
            DisplayAreaProvider.DisplayAreaChanged -= OnDisplayAreaChanged;
            _notifyWorkflowChanged.CurrentWorkflowChanging -= OnCurrentWorkflowChanging;

            if (_shortcutsViewModel != null)
            {
                _shortcutsViewModel.Dispose();
            }
        }

        private void OnDisplayAreaChanged(object sender, EventArgs e)
        {
            ResolutionBasedFontSizeProvider.Instance.ScreenName = DisplayAreaProvider.ScreenDeviceName;
        }

        private void LocalizedResourcesOnCultureChanged(object sender, CultureChangedEventArgs cultureChangedEventArgs)
        {
            // Rebuilds the predefined shortcuts with the newly selected culture's localized
            // resources.
            GazeSelectionPredefinedShortcutsInitializer.InitializeShortcuts(_shortcutsComponent, _localizedResources);
        }

        private void SuccessAction()
        {
            LeaveAction();
        }

        private void FailureAction()
        {
            LeaveAction();
        }

        private void EnterAction(object o)
        {
            // Subscribed on each entry and removed in LeaveAction, so matched enter/leave pairs
            // keep at most one subscription.
            _notifyWorkflowChanged.CurrentWorkflowChanging += OnCurrentWorkflowChanging;
            ChangeViewVisibility(true);
        }

        private void LeaveAction()
        {
            _notifyWorkflowChanged.CurrentWorkflowChanging -= OnCurrentWorkflowChanging;
            ChangeViewVisibility(false);
        }

        private void OnCurrentWorkflowChanging(object sender, CurrentWorkflowChangingEventArgs currentWorkflowChangingEventArgs)
        {
            LeaveAction();
        }

        private void ChangeViewVisibility(bool visible)
        {
            // Falls back to the calling thread's dispatcher when there is no WPF Application.
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;

            Action visibilitySetter = () =>
            {
                if (_shortcutsView == null) return;

                if (visible)
                    _shortcutsView.Show();
                else
                    _shortcutsView.Hide();
            };

            // On the dispatcher thread the change runs inline. From elsewhere it is queued with
            // BeginInvoke, so the caller does not wait for it.
            if (dispatcher.CheckAccess())
            {
                visibilitySetter();
            }
            else
            {
                dispatcher.BeginInvoke(visibilitySetter);
            }
        }

        private void CreateView()
        {
            // One keyboard instance is shared by the predefined and key shortcut executers.
            _keyboard = new ZalreRia.SharedComponents.IO.Keyboard.Keyboard();

            _shortcutsComponent = new ShortcutsInteractionManager(
                new PredefinedGazeSelectionShortcutExecuter(_keyboard, _settingsStore, _gazeType),
                new FileShortcutExecuter(),
                new KeyShortcutExecuter(_keyboard));

            GazeSelectionPredefinedShortcutsInitializer.InitializeShortcuts(_shortcutsComponent, _localizedResources);

            _shortcutsViewModel = new ShortcutsViewModel(_shortcutsComponent, _lowLevelHooksWrapper, DisplayAreaProvider, _localizedResources);
            _shortcutsViewModel.Close += (sender, args) =>
            {
                // Hides the view and drops the listener first, then fires success with a Nil
                // payload so a chained next state is entered.
                LeaveAction();
                _success.Trigger(new Nil());
            };
            // DataContext is set before the window loads, as OnLoaded requires it to be a
            // ShortcutsViewModel.
            _shortcutsView = new ShortcutsView(_settingsStore) { DataContext = _shortcutsViewModel };
        }
    }
}
