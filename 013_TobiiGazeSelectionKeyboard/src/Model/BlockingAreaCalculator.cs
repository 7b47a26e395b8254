/*
 * Computes the screen rectangles taken by the docked keyboard and by the taskbar, working in DIU
 * and converting with ToRect. The keyboard area depends on the dock side and on sizes from
 * KeyboardSizeCalculator. The taskbar area depends on dock side, width, margin and inflation
 * values read from settings on every call.
 */
using System.Windows;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using Tobii.GazeSelection.Common.Settings;

namespace Tobii.GazeSelection.Keyboard.Model
{
    public static class BlockingAreaCalculator
    {
        /// <summary>
        /// The settings come from the shared SettingsStore.Instance rather than an injected store.
        /// </summary>
        private static readonly ISettingsStore SettingsStore = Common.Settings.SettingsStore.Instance;

        public static Rect CalculateKeyboardBlockingArea(KeyboardDockSide keyboardDockSide, IDisplayAreaProvider displayAreaProvider)
        {
            DiuRect blockingAreaInDiu;

            switch (keyboardDockSide)
            {
                case KeyboardDockSide.Top:
                    // The rectangle starts at the display's top-left corner. Its height adds
                    // CalculatedTopMargin to the keyboard height, so the margin above the keyboard
                    // is blocked as well.
                    blockingAreaInDiu = new DiuRect(
                        displayAreaProvider.DiuLeft,
                        displayAreaProvider.DiuTop,
                        KeyboardSizeCalculator.KeyboardWidth,
                        KeyboardSizeCalculator.KeyboardHeight + KeyboardSizeCalculator.CalculatedTopMargin);
                    break;
                case KeyboardDockSide.Bottom:
                    // The bottom edge lines up with the display's bottom edge. For example, DiuTop
                    // 0, DiuHeight 1080 and KeyboardHeight 400 give a top of 680. No margin is
                    // added on this side.
                    blockingAreaInDiu = new DiuRect(
                        displayAreaProvider.DiuLeft,
                        displayAreaProvider.DiuTop + displayAreaProvider.DiuHeight - KeyboardSizeCalculator.KeyboardHeight,
                        KeyboardSizeCalculator.KeyboardWidth,
                        KeyboardSizeCalculator.KeyboardHeight);
                    break;
                default:
                    // Any other dock side gives an empty rectangle at the origin, so nothing is
                    // blocked.
                    blockingAreaInDiu = new DiuRect(0, 0, 0, 0);
                    break;
            }

            return blockingAreaInDiu.ToRect();
        }

        public static Rect CalculateTaskbarBlockingArea(IDisplayAreaProvider displayAreaProvider)
        {
            var taskbarDockSide = SettingsStore.GetValueOrDefault<TaskbarDockSide>(GazeSelectionSettings.TaskbarDockSide);
            var taskbarWidth = SettingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarWidth);
            var taskbarButtonDesktopAreaMargin = SettingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarButtonDesktopAreaMargin);
            var taskbarButtonOffscreenInflation = SettingsStore.GetValueOrDefault<int>(GazeSelectionSettings.TaskbarButtonOffScreenInflation);

            DiuRect blockingAreaInDiu;

            // Any dock side other than Left is handled as right-docked.
            if (taskbarDockSide == TaskbarDockSide.Left)
            {
                // The area reaches past the left display edge by the inflation and stops short of
                // the taskbar's inner edge by the margin. It is also inset by the margin at top
                // and bottom. Example: DiuLeft 0, inflation 20, width 100 and margin 10 give x
                // -20, width 110 and right edge 90.
                blockingAreaInDiu = new DiuRect(
                    displayAreaProvider.DiuLeft - taskbarButtonOffscreenInflation,
                    displayAreaProvider.DiuTop + taskbarButtonDesktopAreaMargin,
                    taskbarButtonOffscreenInflation + taskbarWidth - taskbarButtonDesktopAreaMargin,
                    displayAreaProvider.DiuHeight - taskbarButtonDesktopAreaMargin * 2);
            }
            else
            {
                // This mirrors the left case. Example: DiuLeft 0, DiuWidth 1920, width 100, margin
                // 10 and inflation 20 give x 1830, width 110 and right edge 1940, which is 20 past
                // the display.
                blockingAreaInDiu = new DiuRect(
                    displayAreaProvider.DiuLeft + displayAreaProvider.DiuWidth - taskbarWidth + taskbarButtonDesktopAreaMargin,
                    displayAreaProvider.DiuTop + taskbarButtonDesktopAreaMargin,
                    taskbarWidth - taskbarButtonDesktopAreaMargin + taskbarButtonOffscreenInflation,
                    displayAreaProvider.DiuHeight - taskbarButtonDesktopAreaMargin * 2);
            }

            return blockingAreaInDiu.ToRect();
        }
    }
}
