/*
 * Builds, caches and disposes gaze selection workflows by name. Each workflow is assembled on
 * first request: its definition's part ids are resolved through the composition facade and queued
 * into a WorkflowBuilder. The cache starts with only the idle workflow. A change to the activation
 * method or bypass-zoom setting resets the cache to that state and rebuilds every loaded workflow,
 * because each workflow's stickiness is read from settings only when it is built.
 */
namespace Tobii.GazeSelection.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    using Common.Settings;

    using ZalreRia.SharedComponents.Utilities;

    using StateMachine;

    public class WorkflowLocator : DisposableBase
    {
        private readonly ICompositionFacade _container;

        private readonly ISettingsStore _settingsStore;

        private readonly IWorkflow _idleWorkflow;

        private readonly StateBase<object> _setDefaultWorkflow;

        /// <summary>
        /// Cache keyed by workflow name; after each reset it holds only the idle workflow, and
        /// other entries are added by Locate or PreloadWorkflows.
        /// </summary>
        private readonly IDictionary<string, IWorkflow> _workflows;

        private readonly WorkflowDefinitionReader _definitionReader;

        /// <summary>
        /// Serializes each access to _workflows from Locate, PreloadWorkflows and
        /// RecreateWorkflows.
        /// </summary>
        private readonly object _workflowCreatorLock = new object();

        public WorkflowLocator(
            ICompositionFacade container,
            ISettingsStore settingsStore,
            IWorkflow idleWorkflow,
            StateBase<object> setDefaultWorkflow)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            if (settingsStore == null)
            {
                throw new ArgumentNullException("settingsStore");
            }

            if (idleWorkflow == null)
            {
                throw new ArgumentNullException("idleWorkflow");
            }

            if (setDefaultWorkflow == null)
            {
                throw new ArgumentNullException("setDefaultWorkflow");
            }

            this._container = container;
            this._settingsStore = settingsStore;
            this._idleWorkflow = idleWorkflow;
            this._setDefaultWorkflow = setDefaultWorkflow;
            this._definitionReader = new WorkflowDefinitionReader();

            this._workflows = new Dictionary<string, IWorkflow>();

            // Seeds the cache with the idle workflow before the listeners below can trigger a
            // reset.
            this.RecreateWorkflows();

            settingsStore.RegisterSettingsChangedListener<ActivationMethod>(
                GazeSelectionSettings.ActivationMethod,
                this.ActivationMethodChangedHandler);
            settingsStore.RegisterSettingsChangedListener<bool>(
                GazeSelectionSettings.BypassZoom,
                this.BypassZoomChangedHandler);

            // The idle name comes first, followed by every name the definition reader knows; a
            // name present in both appears twice, which the ContainsKey filter in PreloadWorkflows
            // tolerates.
            var loadedWorkflows = new List<string> { idleWorkflow.Name };
            loadedWorkflows.AddRange(this._definitionReader.DefinedWorkflowNames);
            this.LoadedWorkflows = loadedWorkflows;
        }


        public IEnumerable<string> LoadedWorkflows { get; private set; }

        /// <summary>
        /// Returns the cached workflow, or builds and caches it under the lock; if building throws,
        /// nothing is stored, so the next call retries. For example, a second Locate("X") returns
        /// the same instance as the first until a setting change clears the cache.
        /// </summary>
        public IWorkflow Locate(string name)
        {

            lock (this._workflowCreatorLock)
            {
                if (!this._workflows.ContainsKey(name))
                {
                    this._workflows[name] = this.CreateWorkflow(name);
                }
                return this._workflows[name];
            }
        }

        /// <summary>
        /// Builds every loaded workflow not yet cached. The lazy filter is re-checked as entries
        /// are added, and a failing name stops the loop with CreateWorkflow's ArgumentException,
        /// keeping the earlier ones cached.
        /// </summary>
        public void PreloadWorkflows()
        {
            lock (_workflowCreatorLock)
            {
                var goToPreload = this.LoadedWorkflows.Where(loadedWorkflowName => !this._workflows.ContainsKey(loadedWorkflowName));
                foreach (var workflowName in goToPreload)
                {
                    this._workflows[workflowName] = this.CreateWorkflow(workflowName);
                }
            }
        }

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                foreach (var disposableWorkflow in this._workflows.Values.OfType<IDisposable>())
                {
                    disposableWorkflow.Dispose();
                }
            }
        }

        private void RecreateWorkflows()
        {
            lock (this._workflowCreatorLock)
            {
                this._workflows.Clear();

                this._workflows.Add(this._idleWorkflow.Name, this._idleWorkflow);
            }
        }

        /// <summary>
        /// The reset and the preload take the lock separately, so a Locate between them may build a
        /// workflow first; preloading then skips it.
        /// </summary>
        private void ActivationMethodChangedHandler(object sender, SettingsChangedEventArgs<ActivationMethod> settingsChangedEventArgs)
        {
            this.RecreateWorkflows();
            this.PreloadWorkflows();
        }

        private void BypassZoomChangedHandler(object sender, SettingsChangedEventArgs<bool> settingsChangedEventArgs)
        {
            this.RecreateWorkflows();
            this.PreloadWorkflows();
        }

        /// <summary>
        /// Reads the activation method setting once. If the definition lists it as sticky, the
        /// workflow is built from its parts alone; otherwise _setDefaultWorkflow is passed for both
        /// extra states.
        /// </summary>
        private IWorkflow CreateWorkflow(string workflowName)
        {
            var builder = new WorkflowBuilder();
            bool stickyActivationMethod;
            try
            {
                var definition = this._definitionReader.GetDefinition(workflowName);
                stickyActivationMethod = definition.StickyActivationMethods.Contains(this._settingsStore.GetValueOrDefault(GazeSelectionSettings.ActivationMethod));

                foreach (var workflowPart in definition.WorkflowParts)
                {
                    builder.EnqueuePartial(this._container.GetExportWithId<IPartialWorkflow>(workflowPart));
                }
            }
            catch (ArgumentException argumentException)
            {
                // Also catches ArgumentNullException and other ArgumentException subtypes,
                // wrapping them so the message names the workflow.
                throw new ArgumentException(
                    string.Format(CultureInfo.InvariantCulture, "Can't create workflow with name {0}", workflowName),
                    argumentException);
            }
            catch (ReflectionTypeLoadException reflectionTypeLoadingException)
            {
                // Each loader exception message is quoted and placed on its own line after
                // "Errors:"; for two loader messages A and B, the text ends with a newline, 'A', a
                // newline and 'B'.
                throw new ArgumentException(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Failed to create workflow with name '{0}'. Errors: {1}{2}",
                        workflowName,
                        Environment.NewLine,
                        string.Join(Environment.NewLine, reflectionTypeLoadingException.LoaderExceptions.Select(ex => string.Format(CultureInfo.InvariantCulture, "'{0}'", ex.Message)))),
                    reflectionTypeLoadingException);
            }

            if (stickyActivationMethod)
            {
                return builder.BuildWorkflow(workflowName);
            }

            // Not sticky - reset after deactivation
            return builder.BuildWorkflow(workflowName, this._setDefaultWorkflow, this._setDefaultWorkflow);
        }
    }
}
