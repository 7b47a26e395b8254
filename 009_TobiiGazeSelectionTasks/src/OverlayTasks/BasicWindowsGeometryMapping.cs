/*
 * Divides the overlay into four gaze-selectable polygons arranged around the Center rectangle, and
 * binds each one to a task and an icon name. The base class calls CalculateTaskAreasInternal only
 * after CalculatePositions has set Bounds, OffScreen and Center, and after clearing earlier areas.
 * Each lambda runs twice: once with Bounds and AreaPadding (3), giving polygons inset by 3 units,
 * and once with OffScreen and 0, giving polygons whose corners meet exactly.
 */
namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    using System.Windows;

    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.Common.DisplayAreaHandling;
    using Tobii.GazeSelection.Common.Keyboard;
    using Tobii.GazeSelection.Common.Settings;

    public class BasicWindowsGeometryMapping : GeometryMappingBase
    {
        #region Fields

        private readonly IOverlayTask _hideTaskbarTask;

        private readonly IOverlayTask _showOpenApplicationsTask;

        private readonly IOverlayTask _moveBarTask;

        private readonly IOverlayTask _gotoLauncherTask;

        private readonly IKeyboardEmulator _keyboardEmulator;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicWindowsGeometryMapping"/> class.
        /// </summary>
        /// <param name="displayAreaProvider">
        /// The display area provider. 
        /// </param>
        /// <param name="settingsStore">
        /// The settings store.
        /// </param>
        public BasicWindowsGeometryMapping(IDisplayAreaProvider displayAreaProvider, ISettingsStore settingsStore)
            : base(displayAreaProvider, settingsStore)
        {
            // A single emulator instance is created here and shared by the two keyboard-driven
            // tasks. The taskbar and move-bar tasks take no emulator.
            this._keyboardEmulator = new KeyboardEmulator();
            this._showOpenApplicationsTask = new ShowOpenApplicationsTask(this._keyboardEmulator);
            this._hideTaskbarTask = new HideTaskbarTask();
            this._moveBarTask = new MoveBarTask();
            this._gotoLauncherTask = new GotoLauncherTask(this._keyboardEmulator);
        }

        #endregion Constructors and Destructors

        #region Methods

        /// <summary>The calculate task areas internal.</summary>
        protected override void CalculateTaskAreasInternal()
        {
            // This polygon covers the strip between the top screen edge and the top of Center, and
            // it also contains the Center rectangle itself. GetMappedTask returns the last area
            // whose hit test matches, so any overlapping area added later takes priority over this
            // one.
            this.AddTaskAreaMapping(
                (rect, padding) => new[]
                {
                    rect.TopLeft.WithOffset(padding, 0),
                    this.Center.TopLeft.WithOffset(padding, 0),
                    this.Center.BottomLeft.WithOffset(padding, -padding),
                    this.Center.BottomRight.WithOffset(-padding, -padding),
                    this.Center.TopRight.WithOffset(-padding, 0),
                    rect.TopRight.WithOffset(-padding, 0),
                },
                this._showOpenApplicationsTask,
                "OverlayIconRecentAppsWin7",
                new Point(this.ScreenCenter.X, -1),
                GeometryMappingBase.SelectedAreaOpacityDefault);

            // Right-hand region, bounded by the right screen edge and the right side of Center.
            // The inner corners are pushed out by padding, and this overload takes no icon
            // position.
            this.AddTaskAreaMapping(
                (rect, padding) => new[]
                {
                    rect.TopRight.WithOffset(0, padding),
                    this.Center.TopRight.WithOffset(padding, padding),
                    this.Center.BottomRight.WithOffset(padding, -padding),
                    rect.BottomRight.WithOffset(0, -padding),
                },
                this._moveBarTask,
                "OverlayIconMoveTaskbar",
                GeometryMappingBase.SelectedAreaOpacityDefault);

            // Bottom strip between the bottom screen edge and the bottom of Center. The inner
            // corners are offset by +padding downward, away from Center.
            this.AddTaskAreaMapping(
                (rect, padding) => new[]
                {
                    rect.BottomLeft.WithOffset(padding, 0),
                    rect.BottomRight.WithOffset(-padding, 0),
                    this.Center.BottomRight.WithOffset(-padding, padding),
                    this.Center.BottomLeft.WithOffset(padding, padding),
                },
                this._hideTaskbarTask,
                "OverlayIconHideTaskbar",
                new Point(this.ScreenCenter.X, -1),
                GeometryMappingBase.SelectedAreaOpacityDefault);

            // Left-hand region, the mirror of the right one, with its inner corners moved out to
            // the left by padding.
            this.AddTaskAreaMapping(
                (rect, padding) => new[]
                {
                    rect.TopLeft.WithOffset(0, padding),
                    rect.BottomLeft.WithOffset(0, -padding),
                    this.Center.BottomLeft.WithOffset(-padding, -padding),
                    this.Center.TopLeft.WithOffset(-padding, padding),
                },
                this._gotoLauncherTask,
                "OverlayIconGotoLauncher",
                GeometryMappingBase.SelectedAreaOpacityDefault);
        }

        #endregion Methods
    }
}
