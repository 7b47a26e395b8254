/*
 * Computes the TriggerArea rectangle for GazeAreaTriggerBase: the display area minus a taskbar
 * strip and an adjacent buffer strip on the taskbar's side. Taskbar width and dock side come from
 * the settings store and stay current through change listeners. Display-area changes also
 * recompute the area. Which constructor is used decides whether the buffer strip has a fixed width
 * or follows the taskbar width. Dispose removes the listeners and the display-area handler.
 */
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class DesktopGazeAreaTrigger : GazeAreaTriggerBase
    {
        private readonly ISettingsStore _settingsStore;
        private readonly IDisplayAreaProvider _displayAreaProvider;
        private int _taskbarWidth;
        private TaskbarDockSide _taskbarDockSide;

        /// <summary>
        /// The chained constructor has already computed the area with a zero buffer width, so it is
        /// computed again here once BufferAreaWidth is set.
        /// </summary>
        public DesktopGazeAreaTrigger(ISettingsStore settingsStore, IDisplayAreaProvider displayAreaProvider, ICoordinateProvider coordinateProvider, int bufferAreaWidth) : this(settingsStore, displayAreaProvider, coordinateProvider)
        {
            BufferAreaWidth = bufferAreaWidth;
            TriggerArea = CalculateTriggerArea();
        }

        /// <summary>
        /// The chained constructor ran with this flag still false, so the area is computed again
        /// once the flag is set.
        /// </summary>
        public DesktopGazeAreaTrigger(ISettingsStore settingsStore, IDisplayAreaProvider displayAreaProvider, ICoordinateProvider coordinateProvider, bool isTaskbarWidthBufferArea) : this(settingsStore, displayAreaProvider, coordinateProvider)
        {
            IsTaskbarWidthBufferArea = isTaskbarWidthBufferArea;
            TriggerArea = CalculateTriggerArea();
        }

        /// <summary>
        /// Used on its own, this constructor leaves BufferAreaWidth at 0 and the flag false, so the
        /// buffer strip has zero width.
        /// </summary>
        public DesktopGazeAreaTrigger(ISettingsStore settingsStore, IDisplayAreaProvider displayAreaProvider, ICoordinateProvider coordinateProvider) : base(coordinateProvider)
        {
            // Both fields are assigned before the properties below, because the property setters
            // call CalculateTriggerArea, which reads _displayAreaProvider.
            _settingsStore = settingsStore;
            _displayAreaProvider = displayAreaProvider;

            // Assigning through the property recomputes the area only if the stored setting
            // differs from the field's default; the listener registered next keeps the value in
            // sync afterwards.
            TaskbarWidth = _settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth);
            _settingsStore.RegisterSettingsChangedListener(GazeSelectionSettings.TaskbarWidth, OnTaskbarWidthChanged);

            TaskbarDockSide = _settingsStore.GetValueOrDefault(GazeSelectionSettings.TaskbarDockSide);
            _settingsStore.RegisterSettingsChangedListener(GazeSelectionSettings.TaskbarDockSide, OnTaskbarDockSideChanged);

            _displayAreaProvider.DisplayAreaChanged += OnDisplayAreaChanged;
        }

        private bool IsTaskbarWidthBufferArea { get; set; }

        private int BufferAreaWidth { get; set; }

        private int TaskbarWidth
        {
            get { return _taskbarWidth; }
            set
            {
                // The equality guard skips the recompute when a setting event repeats the current
                // value.
                if (_taskbarWidth != value)
                {
                    _taskbarWidth = value;
                    TriggerArea = CalculateTriggerArea();
                }
            }
        }

        private TaskbarDockSide TaskbarDockSide
        {
            get { return _taskbarDockSide; }
            set
            {
                if (_taskbarDockSide != value)
                {
                    _taskbarDockSide = value;
                    TriggerArea = CalculateTriggerArea();
                }
            }
        }

        /// <summary>
        /// Unregisters the same handler methods that the constructor registered, with type
        /// arguments matching each setting's value type.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            base.Dispose(disposeManaged);

            if (_settingsStore != null)
            {
                _settingsStore.UnregisterSettingsChangedListener<int>(GazeSelectionSettings.TaskbarWidth, OnTaskbarWidthChanged);
                _settingsStore.UnregisterSettingsChangedListener<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide, OnTaskbarDockSideChanged);
            }

            if (_displayAreaProvider != null)
            {
                _displayAreaProvider.DisplayAreaChanged -= OnDisplayAreaChanged;
            }
        }

        private Rect CalculateTriggerArea()
        {
            // Width of the buffer strip only; the taskbar strip itself always uses TaskbarWidth.
            var width = IsTaskbarWidthBufferArea ? TaskbarWidth : BufferAreaWidth;
            // A Rect built from a Size has its origin at 0,0, so all positions are measured from
            // the display area's top-left in DiuSize units.
            var totalDesktopArea = new Rect(_displayAreaProvider.DiuSize);
            // Any dock side other than Left is handled as the right side.
            var taskbarDockX = TaskbarDockSide == TaskbarDockSide.Left
                                   ? totalDesktopArea.Left
                                   : totalDesktopArea.Left + totalDesktopArea.Width - TaskbarWidth;
            var taskbarDockArea = new Rect(new Point(taskbarDockX, totalDesktopArea.Top), new Size(TaskbarWidth, totalDesktopArea.Height));
            // Example: a 1920x1080 area, a 60-wide taskbar on the right and a fixed buffer of 100
            // give a taskbar strip at x 1860 and a buffer strip at x 1760. Docked Left, the
            // taskbar is at x 0 and the buffer at x 60.
            var bufferDockX = TaskbarDockSide == TaskbarDockSide.Left
                                   ? taskbarDockX + TaskbarWidth
                                   : taskbarDockX - width;
            var bufferDockArea = new Rect(new Point(bufferDockX, totalDesktopArea.Top), new Size(width, totalDesktopArea.Height));
            var gazeArea = totalDesktopArea.Subtract(taskbarDockArea).Subtract(bufferDockArea);

            return gazeArea;
        }

        private void OnTaskbarWidthChanged(object sender, SettingsChangedEventArgs<int> e)
        {
            TaskbarWidth = e.NewValue;
        }

        private void OnTaskbarDockSideChanged(object sender, SettingsChangedEventArgs<TaskbarDockSide> e)
        {
            TaskbarDockSide = e.NewValue;
        }

        private void OnDisplayAreaChanged(object sender, DisplayAreaChangedEventArgs e)
        {
            // Right-docked strips move when the display size changes, so every change event
            // triggers a recompute, without comparing values.
            TriggerArea = CalculateTriggerArea();
        }
    }
}
