/*
 * Public-facing progress reporter for a firmware upgrade. It relays the events of a
 * ProgressReporterWrapper through a SynchronizationContext chosen by EventThreadingOptions, and
 * passes CanCancel, Progress and Cancel straight to the wrapper. Each native event arrives in an
 * _internalReporter_ handler and is posted asynchronously to the context. The matching On method
 * then raises it on that context. The three EventArgs classes carry the data: step counts and
 * percent, the cancel flag, and an error code with a message, where code 0 means success.
 */
using System;
using Tobii.EyeTracking.IO.Glue;

namespace Tobii.EyeTracking.IO
{
    internal class ProgressReporter : IProgressReporter
    {
        private readonly SynchronizationContextManager _contextManager;
        private readonly ProgressReporterWrapper _internalReporter;

        public event EventHandler<ProgressEventArgs> UpgradeProgress;

        public event EventHandler<CanCancelEventArgs> CanCancelChanged;

        public event EventHandler<UpgradeCompletedEventArgs> UpgradeCompleted;


        public ProgressReporter(EventThreadingOptions threadingOptions)
        {
            // The context manager is created first, so a CallingThread option on a thread without
            // a context throws before any native reporter exists.
            this._contextManager = new SynchronizationContextManager(threadingOptions);
            this._internalReporter = new ProgressReporterWrapper();
            // Subscribed in the constructor, before the reporter can be handed to a native upgrade
            // call such as the one in UpgradeManager.BeginUpgrade.
            this._internalReporter.CanCancelChanged += _internalReporter_CanCancelChanged;
                
            this._internalReporter.UpgradeProgress += _internalReporter_UpgradeProgress;
            this._internalReporter.UpgradeCompleted += _internalReporter_UpgradeCompleted;
        }

        ~ProgressReporter()
        {
            // Stop only affects a fallback context started for BackgroundThread; a context
            // captured from the calling thread is left running.
            this._contextManager.Stop();
        }

        public bool CanCancel
        {
            get { return _internalReporter.CanCancel; }
        }

        public UpgradeProgress Progress
        {
            get { return _internalReporter.Progress; }
        }

        public bool Cancel()
        {
            return this._internalReporter.Cancel();
        }

        internal ProgressReporterWrapper InternalProgressReporter
        {
            get { return this._internalReporter; }
        }

        void _internalReporter_UpgradeCompleted(object sender, UpgradeCompletedEventArgs e)
        {
            var context = this._contextManager.GetCurrentContext();
            // Post queues the call and returns at once, so subscribers receive the event on the
            // chosen context rather than on the native callback's thread.
            context.Post(obj => OnUpgradeCompleted(e), null);
        }

        void _internalReporter_UpgradeProgress(object sender, ProgressEventArgs e)
        {
            var context = this._contextManager.GetCurrentContext();
            context.Post(obj => OnProgressChanged(e), null);
        }

        void _internalReporter_CanCancelChanged(object sender, CanCancelEventArgs e)
        {
            var context = this._contextManager.GetCurrentContext();
            context.Post(obj => OnCanCancelChanged(e), null);
        }

        private void OnUpgradeCompleted(UpgradeCompletedEventArgs e)
        {
            // The delegate is copied to a local so an unsubscribe on another thread between the
            // null check and the call cannot turn it into null.
            EventHandler<UpgradeCompletedEventArgs> handler = this.UpgradeCompleted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnCanCancelChanged(CanCancelEventArgs e)
        {
            EventHandler<CanCancelEventArgs> handler = this.CanCancelChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnProgressChanged(ProgressEventArgs e)
        {
            EventHandler<ProgressEventArgs> handler = this.UpgradeProgress;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
    
    /// <summary>
    /// EventArgs for the IProgressReporter.UpgradeProgress event.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// ProgressReporterWrapper fills these from native unsigned counters cast to int.
        /// </summary>
        private readonly int _currentStep;
        private readonly int _numberOfSteps;
        private readonly int _percent;

        public ProgressEventArgs(int currentStep, int numberOfSteps, int percent)
        {
            this._currentStep = currentStep;
            this._numberOfSteps = numberOfSteps;
            this._percent = percent;
        }

        /// <summary>
        /// Current step of upgrade progress.
        /// </summary>
        public int CurrentStep
        {
            get { return _currentStep; }
        }

        /// <summary>
        /// Total number of steps in upgrade progress.
        /// </summary>
        public int NumberOfSteps
        {
            get { return _numberOfSteps; }
        }

        /// <summary>
        /// The estimated upgrade progress in percent (%).
        /// </summary>
        public int Percent
        {
            get { return _percent; }
        }
    }

    /// <summary>
    /// EventArgs for the IProgressReporter.CanCancel event.
    /// </summary>
    public class CanCancelEventArgs : EventArgs
    {
        private readonly bool _canCancel;

        public CanCancelEventArgs(bool canCancel)
        {
            this._canCancel = canCancel;
        }

        /// <summary>
        /// Whether the upgrade can be cancelled or not.
        /// </summary>
        public bool CanCancel
        {
            get { return _canCancel; }
        }
    }

    /// <summary>
    /// EventArgs for the IProgressReporter.UpgradeCompleted event.
    /// </summary>
    public class UpgradeCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// As filled by ProgressReporterWrapper, zero means success and any other value is the
        /// native error code.
        /// </summary>
        private readonly int _error;
        private readonly string _message;

        public UpgradeCompletedEventArgs(int error, string message)
        {
            this._error = error;
            this._message = message;
        }

        public bool UpgradeSucceeded {
            // Only Error decides success. Message is empty on success but is not consulted here.
            get { return Error == 0; }
        }

        public int Error
        {
            get { return _error; }
        }

        public string Message
        {
            get { return _message; }
        }
    }
}
