/*
 * Owns a native firmware-upgrade progress reporter and turns its three native callbacks into
 * managed events. The constructor creates the native object with delegates to the private Handle
 * methods, and the finalizer destroys it. CanCancel, Progress and Cancel query or act on the
 * native object, each passing an error pointer that is then checked by
 * EyeTrackerException.ThrowOnError. Events are raised directly inside the native callbacks with no
 * change of thread; ProgressReporter is the layer that posts them to a synchronization context.
 */
using System;
using System.Runtime.InteropServices;

namespace Tobii.EyeTracking.IO.Glue
{
    internal class ProgressReporterWrapper
    {
        private readonly IntPtr _progressReporter;
        /// <summary>
        /// The delegates are stored in fields so they stay reachable as long as this object does; a
        /// delegate used only as a call argument could be collected once the call returns.
        /// </summary>
        private readonly CoreExternals.tobii_sdk_upgrade_completed_handler_t _completionHandler;
        private readonly CoreExternals.tobii_sdk_upgrade_progress_handler_t _progressHandler;
        private readonly CoreExternals.tobii_sdk_upgrade_cancancel_changed_handler_t _canCancelHandler;

        public event EventHandler<UpgradeCompletedEventArgs> UpgradeCompleted;
        public event EventHandler<ProgressEventArgs> UpgradeProgress;
        public event EventHandler<CanCancelEventArgs> CanCancelChanged;
        
        public ProgressReporterWrapper()
        {
            this._completionHandler = HandleUpgradeCompleted;
            this._progressHandler = HandleProgress;
            this._canCancelHandler = HandleCanCancelChanged;
            
            IntPtr result = IntPtr.Zero;
            this._progressReporter = CoreExternals.tobii_sdk_upgrade_progress_reporter_create(this._completionHandler,
                this._progressHandler,
                this._canCancelHandler, IntPtr.Zero, 
                ref result);
            
            EyeTrackerException.ThrowOnError(result);
        }

        ~ProgressReporterWrapper()
        {
             CoreExternals.tobii_sdk_upgrade_progress_reporter_destroy(_progressReporter);
        }

        public bool CanCancel
        {
            get
            {
                IntPtr error = IntPtr.Zero;
                uint result = CoreExternals.tobii_sdk_upgrade_progress_get_can_cancel(this.RawProgressReporter,
                                                                                      ref error);
                EyeTrackerException.ThrowOnError(error);
                // Convert.ToBoolean on a uint treats any nonzero value as true.
                return Convert.ToBoolean(result);
            }
        }

        public UpgradeProgress Progress
        {
            get
            {
                // The three outputs start at 0 and are filled by the native call through ref.
                uint currentStep = 0;
                uint numberOfSteps = 0;
                uint percentage = 0;
                IntPtr coreError = IntPtr.Zero;

                CoreExternals.tobii_sdk_upgrade_progress_reporter_get_progress(this.RawProgressReporter,
                                                                               ref currentStep,
                                                                               ref numberOfSteps,
                                                                               ref percentage,
                                                                               ref coreError);

                EyeTrackerException.ThrowOnError(coreError);
                
                // Casting uint to int wraps values above int.MaxValue to negative numbers in an
                // unchecked context.
                return new UpgradeProgress((int) currentStep, (int) numberOfSteps, (int) percentage);
            }
        }

        public bool Cancel()
        {
            IntPtr coreError = IntPtr.Zero;
            uint result = CoreExternals.tobii_sdk_upgrade_progress_cancel(this.RawProgressReporter, ref coreError);
            EyeTrackerException.ThrowOnError(coreError);

            return Convert.ToBoolean(result);
        }

        internal HandleRef RawProgressReporter
        {
            // HandleRef keeps this wrapper reachable for the duration of the native call that uses
            // the handle, so the finalizer cannot destroy the native reporter mid-call.
            get { return new HandleRef(this, this._progressReporter); }
        }

        private void HandleCanCancelChanged(IntPtr progressReporter, uint canCancel, IntPtr userData)
        {
            if(CanCancelChanged != null)
            {
                CanCancelChanged(this, new CanCancelEventArgs(Convert.ToBoolean(canCancel)));
            }
        }

        private void HandleProgress(IntPtr progressReporter, uint currentStep, uint numberOfSteps, uint percentage, IntPtr userData)
        {
            if(UpgradeProgress != null)
            {
                UpgradeProgress(this, new ProgressEventArgs( (int)currentStep, (int)numberOfSteps, (int)percentage) );
            }
        }

        private void HandleUpgradeCompleted(IntPtr progressReporter, IntPtr error, IntPtr userData)
        {
            // With no subscriber, the native error pointer is not read at all.
            if (UpgradeCompleted != null)
            {
                if (error != IntPtr.Zero)
                {
                    var code = CoreExternals.tobii_sdk_error_get_code(error);
                    var message = EyeTrackerException.GetMessageFromError(error);
                    UpgradeCompleted(this, new UpgradeCompletedEventArgs((int) code, message));
                }
                else
                {
                    // A null error pointer becomes code 0 with an empty message, which
                    // UpgradeCompletedEventArgs.UpgradeSucceeded reports as success.
                    UpgradeCompleted(this, new UpgradeCompletedEventArgs(0, string.Empty));
                }
                
            }
        }
    }
}
