/*
 * Base WPF window for bars docked to a screen edge, keeping track of a dock side, a visibility
 * state and a flag for covering the Windows taskbar. Changes to the dock side and to visibility
 * each raise a pair of events, a "changing" event before the change and a "changed" event after
 * it; the taskbar flag raises one event, and only when its value differs. The constructor makes
 * the window non-resizable and non-activating, and it calls SetAsToolWindow once the window has
 * loaded. Subclasses use DockSideLock and IsDockSideChanging to coordinate with SetDockSide, and
 * they override the empty Refresh hook.
 */
using System;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Mouse;
using Tobii.GazeSelection.Common.Views;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    public class DockedWindow : TopmostBugFixWindow
    {
        /// <summary>
        /// Subclasses reach this lock through DockSideLock so their own code can synchronize with
        /// SetDockSide.
        /// </summary>
        private readonly object _dockSideLock = new object();

        protected DockedWindow()
        {
            Title = "DockedBar";
            ResizeMode = ResizeMode.NoResize;
            ShowActivated = false;
            // Any mouse press on the bar restores the default cursors.
            MouseDown += (sender, args) => CursorUtils.ResetAllDefaultCursors();
            // Only the two-argument HideDockWindow sets this to false, and every ShowDockWindow
            // sets it back to true.
            DisableTasksOnHide = true;
            Loaded += OnLoaded;
        }

        public TaskbarDockSide DockSide { get; protected set; }

        public bool DisableTasksOnHide { get; protected set; }

        public event EventHandler<DockSideChangeEventArgs> DockSideChanging;
        public event EventHandler<DockSideChangeEventArgs> DockSideChanged;

        public event EventHandler<VisibilityChangeEventArgs> VisibilityChanging;
        public event EventHandler<VisibilityChangeEventArgs> VisibilityChanged;

        private bool _coverWindowsTaskbar;

        public event EventHandler<CoverWindowsTaskbarChangedEventArgs> CoverWindowsTaskbarChanged;

        public bool CoverWindowsTaskbar
        {
            get { return _coverWindowsTaskbar; }

            set
            {
                // Assigning the current value returns early, so no CoverWindowsTaskbarChanged
                // event is raised.
                if (_coverWindowsTaskbar == value)
                {
                    return;
                }

                _coverWindowsTaskbar = value;

                var args = new CoverWindowsTaskbarChangedEventArgs(_coverWindowsTaskbar);
                var handler = CoverWindowsTaskbarChanged;
                if (handler != null)
                {
                    handler(this, args);
                }
            }
        }

        /// <summary>
        /// True only between the two dock-side events inside SetDockSide.
        /// </summary>
        protected bool IsDockSideChanging { get; set; }

        protected object DockSideLock
        {
            get { return _dockSideLock; }
        }

        public virtual void SetDockSide(TaskbarDockSide newTaskbarDockSide)
        {
            lock (DockSideLock)
            {
                if (DockSide == newTaskbarDockSide)
                    return;

                var oldDockSide = DockSide;

                // C# locks can be re-entered on the same thread, so a DockSideChanging or
                // DockSideChanged handler that calls SetDockSide gets past the lock; this flag
                // makes that nested call return without doing anything.
                if (IsDockSideChanging)
                {
                    return;
                }

                IsDockSideChanging = true;

                // Handlers of the changing event still see the old DockSide, and handlers of the
                // changed event see the new one.
                OnDockSideChanging(oldDockSide, newTaskbarDockSide);

                DockSide = newTaskbarDockSide;

                OnDockSideChanged(oldDockSide, newTaskbarDockSide);

                IsDockSideChanging = false;
            }
        }

        public virtual void HideDockWindow(bool showTheShowWindow, bool disableTasks)
        {
            // The value remains in effect after the hide, until the next ShowDockWindow.
            DisableTasksOnHide = disableTasks;
            HideDockWindow(showTheShowWindow);
        }

        public virtual void HideDockWindow(bool showTheShowWindow)
        {
            // When called off the UI thread, the hide is queued with BeginInvoke and the method
            // returns before the window is hidden; the two-argument overload has already set
            // DisableTasksOnHide on the calling thread.
            if (CheckAccess() == false)
            {
                Dispatcher.BeginInvoke(new Action<bool>(HideDockWindow), showTheShowWindow);
                return;
            }

            bool oldIsVisible = IsVisible;
            // The new visibility is always false, so both events fire even if the window is
            // already hidden.
            OnVisibilityChanging(oldIsVisible, false);

            Hide();

            OnVisibilityChanged(oldIsVisible, false);
        }

        public virtual void ShowDockWindow()
        {
            // Clears any earlier hide that passed disableTasks false.
            DisableTasksOnHide = true;

            // One args object, holding IsVisible from before Show, is passed to both events;
            // unlike HideDockWindow, this method makes no dispatcher check, so it runs on whatever
            // thread calls it.
            var visibilityChangeEventArgs = new VisibilityChangeEventArgs(IsVisible, true);
            EventHandler<VisibilityChangeEventArgs> visibilityHandler = VisibilityChanging;
            if (visibilityHandler != null)
            {
                visibilityHandler(this, visibilityChangeEventArgs);
            }

            Show();

            EventHandler<VisibilityChangeEventArgs> visibilityChangedHandler = VisibilityChanged;
            if (visibilityChangedHandler != null)
            {
                visibilityChangedHandler(this, visibilityChangeEventArgs);
            }
        }

        /// <summary>
        /// In this class the hook does nothing.
        /// </summary>
        public virtual void Refresh(bool instant)
        {
        }

        /// <summary>
        /// These raisers create a new args object for each raise, and only when at least one
        /// handler is attached.
        /// </summary>
        protected void OnDockSideChanging(TaskbarDockSide oldTaskbarDockSide, TaskbarDockSide newTaskbarDockSide)
        {
            var handler = DockSideChanging;
            if (handler != null)
            {
                var eventArgs = new DockSideChangeEventArgs(oldTaskbarDockSide, newTaskbarDockSide);
                handler(this, eventArgs);
            }
        }

        protected void OnDockSideChanged(TaskbarDockSide oldTaskbarDockSide, TaskbarDockSide newTaskbarDockSide)
        {
            var handler = DockSideChanged;
            if (handler != null)
            {
                var eventArgs = new DockSideChangeEventArgs(oldTaskbarDockSide, newTaskbarDockSide);
                handler(this, eventArgs);
            }
        }

        protected void OnVisibilityChanging(bool oldVisibility, bool newVisibility)
        {
            var handler = VisibilityChanging;
            if (handler != null)
            {
                var eventArgs = new VisibilityChangeEventArgs(oldVisibility, newVisibility);
                handler(this, eventArgs);
            }
        }

        protected void OnVisibilityChanged(bool oldVisibility, bool newVisibility)
        {
            var handler = VisibilityChanged;
            if (handler != null)
            {
                var eventArgs = new VisibilityChangeEventArgs(oldVisibility, newVisibility);
                handler(this, eventArgs);
            }
        }

        /// <summary>
        /// An override that does not call the base method skips SetAsToolWindow.
        /// </summary>
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SetAsToolWindow();
        }
    }
}
