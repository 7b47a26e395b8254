/*
 * Shared base for the mouse actions here. It holds the injected IUserInteraction, a transparent
 * cursor created for each instance and a hide-cursor flag read from settings. It raises
 * PerformingDone and PerformingAborted, which state-machine transitions subscribe to.
 */
using System;
using Tobii.GazeSelection.Common.Mouse;
using Tobii.GazeSelection.Common.Tasks;
using Tobii.GazeSelection.Common.Settings;
using ZalreRia.SharedComponents.DisplayAreaHandling;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.MouseClicks {
    public class MouseActionBase : DisposableBase {
        /// <summary>
        /// The constructor is protected, so only derived classes create instances; the hide-cursor
        /// setting is read once here, so a later change to it does not reach existing actions.
        /// </summary>
        protected MouseActionBase(IUserInteraction userInteraction) {
            UserInteraction = userInteraction;
            ShouldHideCursor = SettingsStore.Instance.GetValueOrDefault<bool>(GazeSelectionSettings.HideCursorWhilePerformingTasks);
            TransparentCursor = new TransparentCursor();
        }

        protected IUserInteraction UserInteraction { get; private set; }
        protected bool ShouldHideCursor { get; private set; }

        protected ITransparentCursor TransparentCursor { get; private set; }

        public event EventHandler<PerformingDoneEventArgs> PerformingDone;
        public event EventHandler<PerformingAbortedEventArgs> PerformingAborted;
        /// <summary>
        /// Copying the delegate to a local first means an unsubscribe on another thread between the
        /// null check and the call cannot cause a NullReferenceException; handlers get this action
        /// as sender.
        /// </summary>
        protected virtual void OnPerformingDone(PerformingDoneEventArgs e) {
            EventHandler<PerformingDoneEventArgs> handler = PerformingDone;
            if (handler != null) {
                handler(this, e);
            }
        }

        protected virtual void OnPerformingAborted(PerformingAbortedEventArgs e) {
            EventHandler<PerformingAbortedEventArgs> handler = PerformingAborted;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// TransparentCursor is set to null after disposal, so a repeated Dispose does nothing and
        /// derived classes must not use it afterwards.
        /// </summary>
        protected override void Dispose(bool disposeManaged) {
            if (disposeManaged && TransparentCursor != null) {
                TransparentCursor.Dispose();
                TransparentCursor = null;
            }
        }
    }
}
