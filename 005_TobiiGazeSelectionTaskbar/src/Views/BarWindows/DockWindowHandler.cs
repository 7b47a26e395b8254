/*
 * Owns one docked bar window for its subclasses. The subclass builds the window through
 * CreateDockedWindowOverride the first time Window is read, and features are attached to that same
 * instance. Visibility toggling is moved onto the UI thread before it reads or changes the window.
 * Subclasses may also override Close and Windows.
 */
namespace Tobii.GazeSelection.Taskbar.Views.BarWindows
{
    using System.Collections.Generic;
    using System.Windows;
    using Common.DisplayAreaHandling;

    public abstract class DockWindowHandler : IDockWindowHandler
    {
        public DockedWindow Window
        {
            // The ?? assignment creates the window once, and every later read returns that same
            // instance.
            get { return _dockedWindow ?? (_dockedWindow = CreateDockedWindow()); }
        }

        protected IDisplayAreaProvider DisplayAreaProvider { get; private set; }

        private readonly IList<IDockWindowFeature> _windowFeatures = new List<IDockWindowFeature>();
        private DockedWindow _dockedWindow;

        protected DockWindowHandler(IDisplayAreaProvider displayAreaProvider)
        {
            DisplayAreaProvider = displayAreaProvider;
        }

        public void AddFeature(IDockWindowFeature feature)
        {
            _windowFeatures.Add(feature);
            // Reading Window here can trigger creation, so a feature added before anything else
            // still gets the real window.
            feature.AddFeatureToWindow(Window);
        }

        public void ToggleVisibility()
        {
            // If this method is called on a thread not owning the GUI, redirect the call.
            // This can happen for example when the call originates from gaze selection while doing normal mouse
            // interaction with the bar.
            if (!Application.Current.CheckAccess())
            {
                // BeginInvoke queues the same call on the UI thread and returns at once, so the
                // toggle happens after ToggleVisibility has returned.
                Application.Current.Dispatcher.BeginInvoke(new System.Action(this.ToggleVisibility) );
                return;
            }

            if (Window.IsVisible)
            {
                // The true argument asks the hide to show the show window; what that does is up to
                // the window's override.
                Window.HideDockWindow(true);
            }
            else
            {
                Window.ShowDockWindow();
            }
        }

        public virtual void Close()
        {
        }

        public virtual IList<Window> Windows()
        {
            return new List<Window>
            {
                Window
            };
        }

        protected internal abstract DockedWindow CreateDockedWindowOverride();

        private DockedWindow CreateDockedWindow()
        {
            return this.CreateDockedWindowOverride();
        }
    }
}
