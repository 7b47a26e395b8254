/*
 * Lays out the overlay task areas for the Windows 8 style screen and binds each one to a task. The
 * constructor builds the tasks, with one keyboard emulator shared by the keyboard-driven ones. It
 * picks a target-area facade by OS version for the snap-or-close task. CalculateTaskAreasInternal
 * registers each area as a function of the outer rect and a padding, using the base class's
 * Snapped, Center and Bounds rectangles. The result is a set of areas tiled around the central
 * switch-app rectangle. Dispose releases the snap-or-close task before the base class runs its own
 * disposal.
 */
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Utilities;
using System.Linq;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class Windows8GeometryMapping : GeometryMappingBase
    {
        private readonly CharmsTask _charmsTask;
        private readonly RecentAppsTask _recentAppsTask;
        private readonly SwitchAppTask _switchAppTask;
        private readonly AppBarTask _appBarTask;
        private readonly GotoLauncherTask _gotoLauncherTask;
        private readonly SnapOrCloseAppTask _snapOrCloseMainAppTask;
        private readonly MoveBarTask _moveTaskbarTask;
        private readonly HideTaskbarTask _hideTaskbarTask;

        public Windows8GeometryMapping(IDisplayAreaProvider displayAreaProvider, ICoordinateProvider coordinateProvider, ITriggerLocator triggerLocator, ISettingsStore settingsStore, ILowLevelHooksWrapper mouseHook)
            : base(displayAreaProvider, settingsStore)
        {
            // Instantiate task
            var keyboardEmulator = new KeyboardEmulator();
            // The five keyboard-driven tasks share this one emulator instance; the two taskbar
            // tasks are built without one.
            _charmsTask = new CharmsTask(keyboardEmulator);
            _recentAppsTask = new RecentAppsTask(keyboardEmulator);
            _switchAppTask = new SwitchAppTask(keyboardEmulator);
            _appBarTask = new AppBarTask(keyboardEmulator);
            _gotoLauncherTask = new GotoLauncherTask(keyboardEmulator);
            _moveTaskbarTask = new MoveBarTask();
            _hideTaskbarTask = new HideTaskbarTask();

            // This provider and the facade below are used only by the snap-or-close task.
            var targetAreasProvider = new TargetAreasProvider(displayAreaProvider);
            // Windows 8.1 gets the Win81 facade, and every other OS version gets the base facade.
            var targetAreaFacade = OperatingSystemExtensions.IsWindows81(System.Environment.OSVersion) ? new TargetAreaFacadeWin81(targetAreasProvider, displayAreaProvider) : new TargetAreaFacadeBase(targetAreasProvider, displayAreaProvider);
            // This task alone also receives the mouse hook and the base class's
            // TabletModeListener.
            _snapOrCloseMainAppTask = new SnapOrCloseAppTask(displayAreaProvider, coordinateProvider, triggerLocator, true, targetAreaFacade, TabletModeListener, mouseHook);
        }

        /// <summary>
        /// Only the snap-or-close task is disposed here, and only on the managed path; the base
        /// disposal runs in both cases.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                _snapOrCloseMainAppTask.Dispose();
            }
            base.Dispose(disposeManaged);
        }

        /// <summary>
        /// Each mapping pairs a function of (outer rect, padding) that returns polygon vertices
        /// with a task, an icon key, an optional icon position and a selected opacity. Padding
        /// offsets move the vertices toward the inside of their own area, which leaves a gap
        /// between neighbouring areas. The corner areas border the Snapped rectangle, the side
        /// areas run between Snapped.Top and Snapped.Bottom, and the centre area is Center itself.
        /// </summary>
        protected override void CalculateTaskAreasInternal()
        {
            // Bottom-left: goto launcher
            AddTaskAreaMapping(
                (rect, padding) => new Rect(rect.BottomLeft, Snapped.BottomLeft).WithPadding(padding).ToPoints(),
                _gotoLauncherTask, "OverlayIconGotoLauncher", SelectedAreaOpacityDefault);

            // Bottom-right: Move taskbar
            var moveBottom = new Rect(Snapped.BottomRight, Bounds.BottomRight).SplitVertical(0.6).Item1.Bottom;
            // moveBottom is the Bottom of the first part that SplitVertical(0.6) returns for the
            // rect between Snapped.BottomRight and Bounds.BottomRight. The move-taskbar area ends
            // at that y and the hide-taskbar area starts there, so the two share one horizontal
            // edge in the bottom-right corner.
            AddTaskAreaMapping(
                (rect, padding) => new Rect(Snapped.BottomRight, new Point(rect.Right, moveBottom)).WithPadding(padding).ToPoints(),
                _moveTaskbarTask, "OverlayIconMoveTaskbar", SelectedAreaOpacityDefault);

            // Bottom-right: Hide taskbar
            AddTaskAreaMapping(
                (rect, padding) => new Rect(new Point(Snapped.Right, moveBottom), rect.BottomRight).WithPadding(padding).ToPoints(),
                _hideTaskbarTask, "OverlayIconHideTaskbar", SelectedAreaOpacityDefault);

            // Top-right: Charms
            AddTaskAreaMapping(
                (rect, padding) => new[]
                {
                    new Point(rect.Right, Snapped.Top).WithOffset(-padding, padding),
                    Snapped.TopRight.WithOffset(padding, padding),
                    Center.TopRight.WithOffset(padding, padding),
                    Center.BottomRight.WithOffset(padding, -padding),
                    Snapped.BottomRight.WithOffset(padding, -padding),
                    new Point(rect.Right, Snapped.Bottom).WithOffset(-padding, -padding)
                },
                _charmsTask, "OverlayIconCharms", new Point(-1, ScreenCenter.Y), SelectedAreaOpacityDefault);

            // Left: Recent apps
            AddTaskAreaMapping(
                (rect, padding) => new[]
                {
                    new Point(rect.Left, Snapped.Top).WithOffset(padding, padding),
                    Snapped.TopLeft.WithOffset(-padding, padding),
                    Center.TopLeft.WithOffset(-padding, padding),
                    Center.BottomLeft.WithOffset(-padding, -padding),
                    Snapped.BottomLeft.WithOffset(-padding, -padding),
                    new Point(rect.Left, Snapped.Bottom).WithOffset(padding, -padding)
                },
                _recentAppsTask, "OverlayIconRecentApps", new Point(-1, ScreenCenter.Y), SelectedAreaOpacityDefault);

            // Center: Switch app
            AddTaskAreaMapping(
                (rect, padding) => Center.WithPadding(padding).ToPoints(),
                _switchAppTask, "OverlayIconSwitchApp", ScreenCenter, SelectedAreaOpacityDefault);

            // Bottom: App bar
            AddTaskAreaMapping(
                (rect, padding) => new[]
                {
                    Center.BottomLeft.WithOffset(padding, padding),
                    Center.BottomRight.WithOffset(-padding, padding),
                    Snapped.BottomRight.WithOffset(-padding, padding),
                    new Point (Snapped.Right, rect.Bottom).WithOffset(-padding, -padding),
                    new Point(Snapped.Left, rect.Bottom).WithOffset(padding, -padding),
                    Snapped.BottomLeft.WithOffset(padding, padding)
                },
                _appBarTask, "OverlayIconShowAppbar", new Point(ScreenCenter.X, -1),  SelectedAreaOpacityDefault);

            // Top: Snap or Close
            var snapOrCloseIconPosition = new Point(ScreenCenter.X, -1);
            // With snapping supported, the top area shows the snap-or-close icon; otherwise the
            // same geometry and task get the close-only icon. Both branches use
            // SelectedAreaOpacitySnapOrClose instead of the default opacity.
            if (DisplayAreaProvider.IsSnappingSupported)
            {
                AddTaskAreaMapping(
                    (rect, padding) => CreateSnapOrCloseArea(rect, padding).ToArray(),
                    _snapOrCloseMainAppTask, "OverlayIconSnapOrClose", snapOrCloseIconPosition, SelectedAreaOpacitySnapOrClose);
            }
            else
            {
                AddTaskAreaMapping(
                    CreateSnapOrCloseArea,
                    _snapOrCloseMainAppTask, "OverlayIconClose", snapOrCloseIconPosition, SelectedAreaOpacitySnapOrClose);
            }
        }

        /// <summary>
        /// Builds the ten-vertex top polygon. It runs from the outer top-left down to Snapped.Top,
        /// then along the tops of Snapped and Center, and back up at the outer right. It closes
        /// along the outer top edge. Its lower side follows the same y as the top edges of the
        /// charms and recent-apps areas, so those areas meet it without overlap.
        /// </summary>
        private Point[] CreateSnapOrCloseArea(Rect outer, double padding)
        {
             // The last two vertices are only moved down by padding, so their x stays on Snapped's
             // left and right edges.
             return new[] {
                outer.TopLeft.WithOffset(padding, padding),
                 new Point(outer.Left, Snapped.Top).WithOffset(padding,-padding),
                 Snapped.TopLeft.WithOffset(padding, -padding),
                    Center.TopLeft.WithOffset(padding, -padding),
                    Center.TopRight.WithOffset(-padding, -padding),
                 Snapped.TopRight.WithOffset(-padding, -padding),
                 new Point(outer.Right,Snapped.Top).WithOffset(-padding,-padding), 
                outer.TopRight.WithOffset(-padding, padding),
                new Point(Snapped.Right, outer.Top).WithOffset(0, padding),
                new Point(Snapped.Left, outer.Top).WithOffset(0, padding)
                };
        }
    }
}
