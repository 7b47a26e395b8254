/*
 * Builds the application's core: it holds the shared services, publishes them as MEF exports, and
 * owns the workflow state machine and the workflow locator. The constructors chain down to one
 * main constructor, which assigns every service before composing the kernel into the container,
 * and only then creates the locator and optionally preloads workflows. Workflow changes go through
 * TrySetWorkflow, which finds a workflow by name and hands it to the state machine.
 * SetDefaultWorkflow picks either a configured default workflow or idle, and a transfer state
 * inside the idle setup calls it back. Disposing releases the locator and the coordinate provider.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Application;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.EyeTracking;
using Tobii.GazeSelection.Common.Feedback;
using Tobii.GazeSelection.Common.InputArgument;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.StateMachine;
using Tobii.GazeSelection.Common.Triggers;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Localization;
using ZalreRia.SharedComponents.Logging;
using ZalreRia.SharedComponents.Utilities;

#endregion

namespace Tobii.GazeSelection.Core
{
	public class Kernel : DisposableBase, IKernel
	{
		#region Private fields

		private readonly CoreStateMachine _stateMachine;
		private readonly WorkflowLocator _workflowLocator;

		#endregion Private fields

		#region Constructor

        /// <summary>
        /// Builds the MEF catalog by scanning the directory "." once per listed file name, adds the
        /// executing assembly, and passes true so that workflows are preloaded.
        /// </summary>
        public Kernel( Dispatcher dispatcher, IInputArgumentsReader inputArgumentsReader, ILocalizedResources localizedResources,
					   ISettingsStore settingsStore, 
                       IGazeDataProvider gazeDataProvider,
					   ICoordinateProviderFactory coordinateProviderFactory,
					   IDisplayPlaneProvider displayPlaneProvider,
					   ILowLevelHooksWrapper lowLevelHooksWrapper,
                       IEyeTrackedScreenProvider eyeTrackedScreenProvider,
					   IActivationFeedbackProvider activationFeedbackProvider,
                       IInteractionController interactionController,
					   IRestartable restartableApplication,
                       ITaskbarVisibilityMonitor taskbarVisibilityMonitor,
                       IRegionInteractionUiAccessPoint regionInteractionUiAccessPoint )
            : this( dispatcher,
				    inputArgumentsReader,
					localizedResources,
					settingsStore,
					new CompositionFacade( new CompositionContainer(new AggregateCatalog(
                                                                           new DirectoryCatalog( ".", "GazeSelection.exe" ),
																		   new DirectoryCatalog( ".", "Tobii.GazeSelection.Common.dll" ),
																		   new DirectoryCatalog( ".", "Tobii.GazeSelection.SelectionMethods.dll" ),
                                                                           new DirectoryCatalog( ".", "Tobii.GazeSelection.Startup.dll" ),
																		   new DirectoryCatalog( ".", "Tobii.GazeSelection.Core.dll" ),
																		   new DirectoryCatalog( ".", "Tobii.GazeSelection.InputMethods.dll" ),
																		   new DirectoryCatalog( ".", "Tobii.GazeSelection.Tasks.dll" ),
                                                                           new DirectoryCatalog( ".", "Tobii.GazeSelection.Taskbar.dll" ),
																		   new DirectoryCatalog( ".", "Tobii.GazeSelection.Keyboard.dll" ),
                                                                           new AssemblyCatalog(System.Reflection.Assembly.GetExecutingAssembly())))
                                                                    ),
                    gazeDataProvider,
                    coordinateProviderFactory,
					displayPlaneProvider,
					lowLevelHooksWrapper,
					eyeTrackedScreenProvider,
					activationFeedbackProvider,
					interactionController,
					restartableApplication,
					taskbarVisibilityMonitor,
					true,
                    regionInteractionUiAccessPoint)
		{
		}

	    /// <summary>
	    /// Passes an EmptyActivationFeedbackProvider and a null region interaction access point, so
	    /// this path has no activation feedback and no region UI.
	    /// </summary>
	    public Kernel( Dispatcher dispatcher, IInputArgumentsReader inputArgumentsReader, ILocalizedResources localizedResources,
					   ISettingsStore settingsStore, ICompositionFacade compositionFacade, 
                       IGazeDataProvider gazeDataProvider,
	                   ICoordinateProviderFactory coordinateProviderFactory,
					   IDisplayPlaneProvider displayPlaneProvider,
					   ILowLevelHooksWrapper lowLevelHooksWrapper,
					   IEyeTrackedScreenProvider eyeTrackedScreenProvider,
	                   IInteractionController interactionController,
					   IRestartable restartableApplication,
					   ITaskbarVisibilityMonitor taskbarVisibilityMonitor,
                       bool preloadWorkflows)
            :this( dispatcher,
                   inputArgumentsReader,
				   localizedResources,
				   settingsStore,
                   compositionFacade,
                   gazeDataProvider,
                   coordinateProviderFactory,
			       displayPlaneProvider,
			       lowLevelHooksWrapper,
				   eyeTrackedScreenProvider,
				   new EmptyActivationFeedbackProvider(),
                   interactionController,
				   restartableApplication,
				   taskbarVisibilityMonitor,
				   preloadWorkflows,
                   regionInteractionUiAccessPoint: null )
        {
        }

	    /// <summary>
	    /// Every dependency except regionInteractionUiAccessPoint is null-checked, which is what
	    /// allows the constructor above to pass null for it.
	    /// </summary>
	    public Kernel(Dispatcher dispatcher, IInputArgumentsReader inputArgumentsReader,
		    ILocalizedResources localizedResources, ISettingsStore settingsStore,
		    ICompositionFacade compositionFacade,
		    IGazeDataProvider gazeDataProvider, ICoordinateProviderFactory coordinateProviderFactory,
		    IDisplayPlaneProvider displayPlaneProvider, ILowLevelHooksWrapper lowLevelHooksWrapper,
		    IEyeTrackedScreenProvider eyeTrackedScreenProvider, IActivationFeedbackProvider activationFeedbackProvider,
		    IInteractionController interactionController, IRestartable restartableApplication,
		    ITaskbarVisibilityMonitor taskbarVisibilityMonitor, bool preloadWorkflows,
		    IRegionInteractionUiAccessPoint regionInteractionUiAccessPoint )
		{
			if (dispatcher == null) throw new ArgumentNullException("dispatcher");
			if (inputArgumentsReader == null) throw new ArgumentNullException("inputArgumentsReader");
			if (localizedResources == null) throw new ArgumentNullException("localizedResources");
			if (settingsStore == null) throw new ArgumentNullException("settingsStore");
			if (compositionFacade == null) throw new ArgumentNullException("compositionFacade");
			if (gazeDataProvider == null) throw new ArgumentNullException("gazeDataProvider");
			if (coordinateProviderFactory == null) throw new ArgumentNullException("coordinateProviderFactory");
			if (displayPlaneProvider == null) throw new ArgumentNullException("displayPlaneProvider");
			if (lowLevelHooksWrapper == null) throw new ArgumentNullException("lowLevelHooksWrapper");
			if (eyeTrackedScreenProvider == null) throw new ArgumentNullException("eyeTrackedScreenProvider");
			if (activationFeedbackProvider == null) throw new ArgumentNullException("activationFeedbackProvider");
			if (interactionController == null) throw new ArgumentNullException("interactionController");
			if (restartableApplication == null) throw new ArgumentNullException("restartableApplication");
			if (taskbarVisibilityMonitor == null) throw new ArgumentNullException("taskbarVisibilityMonitor");

			// The state machine doubles as the exported workflow change notifier further down.
			_stateMachine = new CoreStateMachine();

			// The idle workflow consists of a single plain state; it is handed to the workflow
			// locator rather than registered here.
			Workflow idleWorkflow = new Workflow(IdleWorkflowName, new StateBase("IdleState"));

			// When the state machine runs this state, it calls SetDefaultWorkflow, which moves to
			// the configured default workflow or back to idle.
			DelegateState<object> toDefaultWorkflowTransferState = new DelegateState<object>("ToDefaultWorkflowTransferState", obj => SetDefaultWorkflow());

			MainDispatcher = dispatcher;
			InputArgumentsReader = inputArgumentsReader;
			LocalizedResources = localizedResources;
			SettingsStore = settingsStore;
            GazeDataProvider = gazeDataProvider;
			DateTimeProvider = new DateTimeProvider();
			DisplayAreaProvider = new DisplayAreaProvider(Dispatcher.CurrentDispatcher, eyeTrackedScreenProvider);
			DisplayPlaneProvider = displayPlaneProvider;
			EyeTrackedScreenProvider = eyeTrackedScreenProvider;
			ActivationFeedbackProvider = activationFeedbackProvider;
            InteractionController = interactionController;

            // DisplayAreaProvider and DisplayPlaneProvider are passed in here, so they must be
            // assigned before this line.
            CoordinateProvider = coordinateProviderFactory.CreateCoordinateProvider( gazeDataProvider, DisplayPlaneProvider, DisplayAreaProvider );

			LowLevelHooksWrapper = lowLevelHooksWrapper;
			RestartableApplication = restartableApplication;
            TaskbarVisibilityMonitor = taskbarVisibilityMonitor;
		    
            // TriggerLocator is created before composition, because ComposeParts below composes it
            // together with the kernel.
            TriggerLocator = new TriggerLocator(compositionFacade, settingsStore);
			WorkflowChangeNotifier = _stateMachine;
		    // This property is get-only and can only be set here; it may be null.
		    RegionInteractionUiAccessPoint = regionInteractionUiAccessPoint;

			// The setting is parsed as a WPF Key name with case ignored, so "f12" yields Key.F12.
			string keyString = settingsStore.GetValueOrDefault<string>( GazeSelectionSettings.KeyboardSwitchTriggerKey );
            Key key = Key.None;
			try
			{
				// If the setting is null or not a valid key name, the exception is only logged and
				// the key stays Key.None.
				key = (Key) Enum.Parse( typeof (Key), keyString, true );
			}
			catch ( ArgumentNullException exception )
			{
				Log.Info( "KeyboardSwitchTriggerKey cannot be null.", exception );
			}
			catch ( ArgumentException exception )
			{
				Log.Info( String.Format( CultureInfo.InvariantCulture, "{0} is not a valid key.", keyString ),
								 exception );
			}

			// Exported under the contract name "KeyboardSwitchKey", so it is resolved by that name
			// and not by the Key type alone.
			KeyboardSwitchKey = key;
			// These two switch keys are fixed at F13 and F14 and do not read any setting.
			KeyboardSwitchKeyEyeMobilePlusAndISeriesOne = Key.F13;
			KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo = Key.F14;

			// Composition runs after all exported properties are set, so imports satisfied from
			// this kernel receive the assigned values. It also satisfies any imports that the
			// kernel and TriggerLocator declare.
			compositionFacade.ComposeParts(this, TriggerLocator);

			// The locator takes the composition facade, the settings, and the idle and transfer
			// states built above, so it must be created after composition.
			_workflowLocator = new WorkflowLocator(compositionFacade, SettingsStore, idleWorkflow, toDefaultWorkflowTransferState);

			// When preloadWorkflows is false, workflows are left to the locator to load later.
			if ( preloadWorkflows )
			{
				_workflowLocator.PreloadWorkflows();
			}
		}

        #endregion Constructor

        #region Properties

		public string IdleWorkflowName
		{
			get { return WorkflowNameDefinitions.IdleWorkflowName; }
		}

		/// <summary>
		/// Lists the names the locator has loaded, which is also what SetDefaultWorkflow checks the
		/// configured default against.
		/// </summary>
		public IEnumerable<string> AvailableWorkflows
		{
			get { return _workflowLocator.LoadedWorkflows; }
		}

		/// <summary>
		/// Each Export property publishes the value assigned in the constructor under its interface
		/// type, so other parts import these shared instances.
		/// </summary>
		[Export(typeof(IRestartable))]
		public IRestartable RestartableApplication { get; private set; }

	    [Export(typeof(ITaskbarVisibilityMonitor))]
	    public ITaskbarVisibilityMonitor TaskbarVisibilityMonitor { get; private set; }

	    [Export(typeof( ILowLevelHooksWrapper ) )]
		public ILowLevelHooksWrapper LowLevelHooksWrapper { get; private set; }

        [Export(typeof(Dispatcher))]
        public Dispatcher MainDispatcher { get; private set; }

        [Export(typeof(IInputArgumentsReader))]
        public IInputArgumentsReader InputArgumentsReader { get; private set; }

        [Export(typeof(ILocalizedResources))]
        public ILocalizedResources LocalizedResources { get; private set; }

        [Export(typeof(ISettingsStore))]
        public ISettingsStore SettingsStore { get; private set; }

		[Export(typeof(ICoordinateProvider))]
        public ICoordinateProvider CoordinateProvider { get; private set; }

        [Export(typeof(IGazeDataProvider))]
        public IGazeDataProvider GazeDataProvider { get; private set; }

        [Export(typeof(IDateTimeProvider))]
        public IDateTimeProvider DateTimeProvider { get; private set; }

        [Export( typeof( IDisplayAreaProvider ) )]
        public IDisplayAreaProvider DisplayAreaProvider { get; private set; }

		[Export(typeof(IDisplayPlaneProvider))]
        public IDisplayPlaneProvider DisplayPlaneProvider { get; private set; }

		[Export(typeof(IEyeTrackedScreenProvider))]
		public IEyeTrackedScreenProvider EyeTrackedScreenProvider { get; private set; }

		[Export( typeof( IActivationFeedbackProvider ) )]
		public IActivationFeedbackProvider ActivationFeedbackProvider { get; private set; }

        [Export(typeof(IInteractionController))]
        public IInteractionController InteractionController { get; private set; }

        [Export(typeof(ITriggerLocator))]
        public ITriggerLocator TriggerLocator { get; private set; }

		[Export(typeof(INotifyWorkflowChanged))]
		public INotifyWorkflowChanged WorkflowChangeNotifier { get; private set; }

		/// <summary>
		/// Importers must use the matching contract name to pick one of the three Key exports.
		/// </summary>
		[Export("KeyboardSwitchKey", typeof(Key))]
		public Key KeyboardSwitchKey { get; private set; }
        [Export("KeyboardSwitchKeyEyeMobilePlusAndISeriesOne", typeof(Key))]
		public Key KeyboardSwitchKeyEyeMobilePlusAndISeriesOne { get; private set; }
        [Export("KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo", typeof(Key))]
		public Key KeyboardSwitchKeyEyeMobilePlusAndISeriesTwo { get; private set; }

        [Export(typeof(IRegionInteractionUiAccessPoint))]
        public IRegionInteractionUiAccessPoint RegionInteractionUiAccessPoint { get; }

        #endregion Properties

        #region Methods

	    public bool TrySetWorkflow(string workflowName)
        {
            // The workflow is located before the current workflow and state are read, so those
            // reads reflect the state machine just before the change.
            IWorkflow workflow = _workflowLocator.Locate(workflowName);
            string beforeWorkflowName = _stateMachine.CurrentWorkflowName;
            // A state machine with no current state is logged as "(null)".
            string beforeStateName = _stateMachine.CurrentState != null ? _stateMachine.CurrentState.Name : "(null)";
            // Whether the change is allowed is up to the state machine; this method only reports a
            // refusal in the log.
            bool result = _stateMachine.TrySetWorkflow(workflow);

            if (result == false)
            {
                Log.Warn("Failed to set workflow: '" + workflowName + "', initial workflow was: '" + beforeWorkflowName +
                         "', initial state was: '" + beforeStateName + "'");
            }

            return result;
        }

        /// <summary>
        /// The default workflow is considered only when all three hold: switch activation, revert
        /// to default for switch enabled, and keyboard dock side None. Any other combination goes
        /// straight to idle.
        /// </summary>
        public void SetDefaultWorkflow()
        {
            if ( SettingsStore.GetValueOrDefault<ActivationMethod>( GazeSelectionSettings.ActivationMethod ) == ActivationMethod.Switch &&
                 SettingsStore.GetValueOrDefault<bool>( GazeSelectionSettings.RevertToDefaultTaskForSwitch ) &&
                 SettingsStore.GetValueOrDefault<KeyboardDockSide>( GazeSelectionSettings.KeyboardDockside ) ==
                 KeyboardDockSide.None )
            {
                string defaultWorkflowName = SettingsStore.GetValueOrDefault<string>(GazeSelectionSettings.DefaultWorkflowForSwitch);

                // If the configured default workflow is not loaded, idle is set as below.
                if ( _workflowLocator.LoadedWorkflows.Contains( defaultWorkflowName ) )
                {
                    // The result of TrySetWorkflow is not checked, so ExecuteWorkflow is called
                    // even if the state machine refused the change.
                    TrySetWorkflow( defaultWorkflowName );
                    // Unlike idle, the default workflow is also started at once.
                    ExecuteWorkflow();
                    return;
                }
            }

            // Unlike the default workflow, idle is only set here and not executed.
            TrySetWorkflow( IdleWorkflowName );
        }

        public void ExecuteWorkflow()
        {
            _stateMachine.ExecuteWorkflow();
        }

        /// <summary>
        /// CoordinateProvider is cast to IDisposable, so the provider returned by the coordinate
        /// factory must implement it.
        /// </summary>
        protected override void Dispose( bool disposeManaged )
        {
            if ( disposeManaged )
            {
                _workflowLocator.Dispose();
				((IDisposable)CoordinateProvider).Dispose();
			}
        }

	    #endregion Methods
	}
}
