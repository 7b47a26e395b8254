/*
 * Lays out the Windows 10 overlay. Each task area is a polygon built from the overlay rectangle,
 * the base class's Snapped and Center rectangles and a padding value, and comes with an icon name
 * and an opacity. The constructor creates the tasks, sharing one KeyboardEmulator among the
 * key-driven ones, and gives the snap-or-close task its own Windows 10 target area facade.
 * CalculateOverlayBounds trims the display rectangle and removes the taskbar from the side set in
 * settings. When the assistant task completes, OnCortanaTaskCompleted picks a keyboard dock side
 * and starts typing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.LowLevelHooks;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Selection;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard;
using Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp;
using Tobii.GazeSelection.Tasks.PlatformServices;

namespace Tobii.GazeSelection.Tasks.OverlayTasks
{
    public class Windows10GeometryMapping : GeometryMappingBase
    {
       
        /// <summary>
        /// Divides padding at the diagonal corners of the left and right polygons; for example,
        /// padding 10 gives offsets of 5 there.
        /// </summary>
        private const int PaddingDividingCutForDiagonals = 2;

        /// <summary>
        /// Class name and title that FindWindow uses together to locate the assistant window.
        /// </summary>
        private const string CortanaWindowClassName = "Windows.UI.Core.CoreWindow";
        private const string CortanaWindowTitle = "Cortana";
        
        private readonly SwitchAppTask _switchAppTask;
        private readonly GotoLauncherTask _gotoLauncherTask;
        private readonly CortanaTask _cortanaTask;
        private readonly NotificationsTask _notificationsTask;
        /// <summary>
        /// Disposed in Dispose; its own Dispose also disposes the TabletModeListener handed to it
        /// in the constructor.
        /// </summary>
        private readonly SnapOrCloseAppTask _snapOrCloseMainAppTask;
        private readonly MoveBarTask _moveTaskbarTask;
        private readonly HideTaskbarTask _hideTaskbarTask;

        private readonly IGazeType _gazeType;

        public Windows10GeometryMapping(
            IGazeType gazeType,
            IDisplayAreaProvider displayAreaProvider,
            ICoordinateProvider coordinateProvider,
            ITriggerLocator triggerLocator,
            ISettingsStore settingsStore,
            ILowLevelHooksWrapper mouseHook)
            : base(displayAreaProvider, settingsStore)
        {
            _gazeType = gazeType;

            var keyboardSimulator = new KeyboardEmulator();
            _switchAppTask = new SwitchAppTask(keyboardSimulator);
            _gotoLauncherTask = new GotoLauncherTask(keyboardSimulator);
            _cortanaTask = new CortanaTask(keyboardSimulator);
            // Runs keyboard docking and typing after the assistant task; Dispose removes this
            // subscription.
            _cortanaTask.OverlayTaskCompleted += OnCortanaTaskCompleted;
            _notificationsTask = new NotificationsTask(keyboardSimulator);
            _moveTaskbarTask = new MoveBarTask();
            _hideTaskbarTask = new HideTaskbarTask();

            var targetAreaFacadeWin10 = new TargetAreaFacadeWin10(new TargetAreasProvider(displayAreaProvider), displayAreaProvider);
            // createWindow is true, so the task's VisualFeedback is built with a window of its
            // own.
            _snapOrCloseMainAppTask = new SnapOrCloseAppTask(displayAreaProvider, coordinateProvider, triggerLocator, createWindow: true, targetAreaFacade:targetAreaFacadeWin10, tabletModeListener: TabletModeListener, mouseHook: mouseHook);
        }

        /// <summary>
        /// For example, a 1920 pixel width gives 1920 / 4.2 = 457.14, truncated by the cast to 457.
        /// </summary>
        protected override int SnappedViewWidth => (int)(DisplayAreaProvider.PixelWidth / 4.2);

        /// <summary>
        /// For example, a Bounds height of 1050 gives 300.
        /// </summary>
        protected override double SnappedHeightPadding => Bounds.Height / 3.5;
        protected override double LineAngleCoefficient => 0.1;

        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                if (_cortanaTask != null)
                {
                    _cortanaTask.OverlayTaskCompleted -= OnCortanaTaskCompleted;
                }

                if (_snapOrCloseMainAppTask != null)
                {
                    _snapOrCloseMainAppTask.Dispose();
                }
            }

            base.Dispose(disposeManaged);
        }

        /// <summary>
        /// Adds the mappings in a fixed order; each polygon lambda receives the outer rectangle and
        /// a padding value and returns the corner points. The taskbar area lies between the bottom
        /// of Center and the bottom edge, bounded by Snapped horizontally, and the side areas run
        /// from the outer edge in to Center.
        /// </summary>
        protected override void CalculateTaskAreasInternal()
        {
            // TaskGotoLauncher -> Bottom left
            AddTaskAreaMapping(
                (rect, padding) => new Rect(rect.BottomLeft, Snapped.BottomLeft).WithPadding(padding).ToPoints(),
                _gotoLauncherTask,
                "OverlayIconGotoLauncher", SelectedAreaOpacityDefault);


            // TaskHideTaskBar -> bottom right
            AddTaskAreaMapping(
                (rect, padding) => new Rect(Snapped.BottomRight, rect.BottomRight).WithPadding(padding).ToPoints(), 
                _hideTaskbarTask,
                "OverlayIconHideTaskbar", SelectedAreaOpacityDefault);


            // TaskMoveTaskBar -> bottom middle
            AddTaskAreaMapping(
                (rect, padding) =>
                    new[]
                    {
                        Center.BottomLeft.WithOffset(xOffset: padding / 2, yOffset: padding),
                        Center.BottomRight.WithOffset(xOffset: -padding / 2, yOffset: padding),
                        Snapped.BottomRight.WithOffset(xOffset: -padding, yOffset: padding / 2),
                        new Point(Snapped.Right, rect.Bottom).WithOffset(xOffset: -padding, yOffset: -padding),
                        new Point(Snapped.Left, rect.Bottom).WithOffset(xOffset: padding, yOffset: -padding),
                        Snapped.BottomLeft.WithOffset(xOffset: padding, yOffset: padding / 2)
                    },
                _moveTaskbarTask,
                "OverlayIconMoveTaskbar", new Point(ScreenCenter.X, -1), SelectedAreaOpacityDefault);


            // TaskNotifications -> right
            AddTaskAreaMapping(
                (rect, padding) =>
                    new[]
                    {
                        new Point(rect.Right, Snapped.Top).WithOffset(xOffset: -padding, yOffset: padding),
                        Snapped.TopRight.WithOffset(xOffset: padding / PaddingDividingCutForDiagonals,
                            yOffset: padding),
                        Center.TopRight.WithOffset(xOffset: padding, yOffset: padding / PaddingDividingCutForDiagonals),
                        Center.BottomRight.WithOffset(xOffset: padding,
                            yOffset: -padding / PaddingDividingCutForDiagonals),
                        Snapped.BottomRight.WithOffset(xOffset: padding / PaddingDividingCutForDiagonals,
                            yOffset: -padding),
                        new Point(rect.Right, Snapped.Bottom).WithOffset(xOffset: -padding, yOffset: -padding)
                    },
                _notificationsTask,
                "OverlayNotificationsW10", new Point(-1, ScreenCenter.Y), SelectedAreaOpacityDefault);


            // TaskTaskView -> left
            AddTaskAreaMapping(
                (rect, padding) =>
                    new[]
                    {
                        new Point(rect.Left, Snapped.Top).WithOffset(xOffset: padding, yOffset: padding),
                        Snapped.TopLeft.WithOffset(xOffset: -padding / PaddingDividingCutForDiagonals, yOffset: padding),
                        Center.TopLeft.WithOffset(xOffset: -padding, yOffset: padding / PaddingDividingCutForDiagonals),
                        Center.BottomLeft.WithOffset(xOffset: -padding, yOffset: -padding / PaddingDividingCutForDiagonals),
                        Snapped.BottomLeft.WithOffset(xOffset: -padding / PaddingDividingCutForDiagonals,
                            yOffset: -padding),
                        new Point(rect.Left, Snapped.Bottom).WithOffset(xOffset: padding, yOffset: -padding)
                    },
                _switchAppTask,
                "OverlayTaskViewW10", new Point(-1, ScreenCenter.Y), SelectedAreaOpacityDefault);

            // TaskCortana -> center
            AddTaskAreaMapping(
                (rect, padding) => Center.WithPadding(padding).ToPoints(),
                _cortanaTask,
                "OverlayCortanaW10", ScreenCenter, SelectedAreaOpacityDefault);


            // The horizontal screen center with -1 as Y, the same form the move-taskbar mapping
            // passes; both snap-or-close variants use it.
            Point initialDockArea = new Point(ScreenCenter.X, -1);
            
            // Only the icon name differs between the two branches; both use the same ten-point
            // polygon from CreateSnapOrCloseArea.
            if (DisplayAreaProvider.IsSnappingSupported)
            {
                AddTaskAreaMapping(
                    (rect, padding) => CreateSnapOrCloseArea(rect, padding).ToArray(),
                    _snapOrCloseMainAppTask,
                    "OverlayIconSnapOrClose", 
                    initialDockArea, SelectedAreaOpacitySnapOrClose);
            }
            else
            {
                AddTaskAreaMapping(
                    CreateSnapOrCloseArea, 
                    _snapOrCloseMainAppTask, 
                    "OverlayIconClose",
                    initialDockArea, SelectedAreaOpacitySnapOrClose);
            }
        }
        
        /// <summary>
        /// Pads the display rect by 6, then cuts the taskbar out on one side using TaskbarWidth + 6
        /// from SettingsStore.Instance. For a left dock the left edge moves to that width; for any
        /// other side the right edge becomes DiuWidth minus it, e.g. TaskbarWidth 40 and DiuWidth
        /// 1280 give 1234.
        /// </summary>
        protected override Rect CalculateOverlayBounds(Rect displayAreaRect)
        {
            var baseRect = displayAreaRect.WithPadding(6);
            var taskbarDockSide = SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.TaskbarDockSide);
            var taskbarHeight = SettingsStore.Instance.GetValueOrDefault(GazeSelectionSettings.TaskbarWidth) + 6;

            if (taskbarDockSide == TaskbarDockSide.Left)
            {
                var topLeft = new Point(taskbarHeight, baseRect.TopLeft.Y);
                return new Rect(topLeft, baseRect.BottomRight);
            }

            var bottomRight = new Point(DisplayAreaProvider.DiuWidth - taskbarHeight, baseRect.BottomRight.Y);
            return new Rect(baseRect.TopLeft, bottomRight);
        }

        /// <summary>
        /// Traces a band along the top of the overlay: it runs down the left edge to Snapped.Top,
        /// along the tops of Snapped and Center, and up the right edge, then closes along the outer
        /// top edge at Snapped's left and right X.
        /// </summary>
        private Point[] CreateSnapOrCloseArea(Rect outer, double padding)
        {
            return new[]
            {
                outer.TopLeft.WithOffset(xOffset: padding, yOffset: padding),
                new Point(outer.Left, Snapped.Top).WithOffset(xOffset: padding, yOffset: -padding),
                Snapped.TopLeft.WithOffset(xOffset: padding / 2, yOffset: -padding),
                Center.TopLeft.WithOffset(xOffset: padding / 2, yOffset: -padding), 
                Center.TopRight.WithOffset(xOffset: -padding / 2, yOffset: -padding), 
                Snapped.TopRight.WithOffset(xOffset: -padding / 2, yOffset: -padding),
                new Point(outer.Right, Snapped.Top).WithOffset(xOffset: -padding, yOffset: -padding),
                outer.TopRight.WithOffset(xOffset: -padding, yOffset: padding), 
                new Point(Snapped.Right, outer.Top).WithOffset(0, padding),
                new Point(Snapped.Left, outer.Top).WithOffset(0, padding)
            };
        }

        /// <summary>
        /// The dock side starts as Top and changes only outside tablet mode.
        /// </summary>
        private void OnCortanaTaskCompleted(object sender, OverlayTaskCompletedEventArgs e)
        {
            var dockSide = KeyboardDockSide.Top;

            // In tablet mode the keyboard always docks at the top. Otherwise it docks at the bottom
            // only when the space below the assistant window is taller than the keyboard.
            if (!TabletModeListener.IsTabletMode)
            {
                var desktopWindowManager = new Scroll.DesktopWindowManager();
                var cortanaHandle = NativeMethods.FindWindow(CortanaWindowClassName, CortanaWindowTitle);
                // If no matching window is found, the dock side stays Top.
                if (cortanaHandle != IntPtr.Zero)
                {
                    var bounds = desktopWindowManager.GetWindowBounds(cortanaHandle);

                    // The height left below the window's bottom edge: e.g. DiuHeight 1080 with
                    // window Top 100 and Height 600 leaves 380, and the keyboard docks at the
                    // bottom only if 380 exceeds KeyboardHeight.
                    var keyboardSpace = DisplayAreaProvider.DiuHeight - (bounds.Top + bounds.Height);
                    if (keyboardSpace > KeyboardSizeCalculator.KeyboardHeight)
                    {
                        dockSide = KeyboardDockSide.Bottom;
                    }
                }
            }

            // DockSide is assigned before StartTyping is called.
            _gazeType.DockSide = dockSide;
            _gazeType.StartTyping(false);
        }
    }
}
