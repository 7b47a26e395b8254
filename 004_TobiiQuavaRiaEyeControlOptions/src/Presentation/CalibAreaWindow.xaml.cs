/*
 * A movable, resizable window that hit-tests its own borders and keeps its position and size
 * within the primary screen. The WndProc hook, attached in OnSourceInitialized, answers
 * WM_NCHITTEST by placing the cursor in a 3x3 grid of border regions. WM_NCLBUTTONDOWN then marks
 * a border press as the start of sizing, and WM_EXITSIZEMOVE clears that mark.
 * WM_WINDOWPOSCHANGING clamps the proposed WINDOWPOS one way for moves and another for sizing. _cx
 * and _cy hold the last accepted size; they are seeded on Loaded and updated from WM_SIZING. The
 * window reactivates itself whenever it loses focus while visible.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Tobii.QuavaRia.EyeControlOptions.Utilities;
using Tobii.QuavaRia.EyeControlOptions.Win32;

namespace Tobii.QuavaRia.EyeControlOptions.Presentation
{
    public partial class CalibAreaWindow : Window
    {
        /// <summary>
        /// GWL_STYLE is the Get/SetWindowLong index for the window style, and WS_MAXIMIZEBOX is the
        /// style bit cleared in OnSourceInitialized.
        /// </summary>
        const int GWL_STYLE = -16;
        const int WS_MAXIMIZEBOX = 0x10000;

        /// <summary>
        /// Indexed as [column][row], both taken from the cursor position in WM_NCHITTEST. For
        /// example, column 2 and row 0 give HTTOPRIGHT, and the centre cell is HTCAPTION, so
        /// dragging the interior moves the window.
        /// </summary>
        static readonly int[][] _ncAreas = new[]
                                               {
                                                   new[]
                                                       {Native.HTTOPLEFT, Native.HTLEFT, Native.HTBOTTOMLEFT},
                                                   new[]
                                                       {Native.HTTOP, Native.HTCAPTION, Native.HTBOTTOM},
                                                   new[]
                                                       {Native.HTTOPRIGHT, Native.HTRIGHT, Native.HTBOTTOMRIGHT},
                                               };

        /// <summary>
        /// Last hit-test code returned. WM_NCLBUTTONDOWN and the sizing clamp read it to know which
        /// edge is being dragged.
        /// </summary>
        int _ncHitArea;

        /// <summary>
        /// Last accepted width and height, seeded from ActualWidth/ActualHeight on Loaded and then
        /// replaced from the WM_SIZING rectangle.
        /// </summary>
        int _cx;
        int _cy;

        public CalibAreaWindow()
        {
            InitializeComponent();

            Loaded += OnWindowLoaded;
            Deactivated += OnWindowDeactivated;

            // need this for making calculations later where we get wndproc info
            // in physical pixels, and we want to constrain window to stay within
            // it's constraints, must account for this.

            DpiScaleFactor = ScreenUtilities.GetScreenDpiScaleFactor(); 

            // Example: a 1920x1080 primary screen gives a minimum of 960x540.
            MinWidth = SystemParameters.PrimaryScreenWidth * 0.5;
            MinHeight = SystemParameters.PrimaryScreenHeight * 0.5;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The handle exists only once the source is initialized, so it is read here rather
            // than in the constructor.
            Handle = new WindowInteropHelper(this).Handle;

            var hwndSource = HwndSource.FromHwnd(Handle);
            if (hwndSource != null)
            {
                hwndSource.AddHook(WndProc);

                // Clearing WS_MAXIMIZEBOX from the style removes the maximize box from this
                // window.
                int style = Native.GetWindowLong(Handle, GWL_STYLE);
                style &= ~WS_MAXIMIZEBOX;
                Native.SetWindowLong(Handle, GWL_STYLE, style);
            }
        }

        double DpiScaleFactor { get; set; }

        void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            _cx = (int) ActualWidth;
            _cy = (int) ActualHeight;
        }

        protected IntPtr Handle { get; set; }

        bool IsSizing { get; set; }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Constrain size & position
                case Native.WM_WINDOWPOSCHANGING:

                    // Marshal gives a copy of the struct, so the changes below take effect only
                    // through the StructureToPtr write-back.
                    var wp = (Native.WINDOWPOS) Marshal.PtrToStructure(lParam, typeof (Native.WINDOWPOS));

                    // For moving constrain position within the bounds of the screen
                    if ((wp.flags & Native.SWP_NOMOVE) != Native.SWP_NOMOVE && !IsSizing)
                    {
                        // The screen size is divided by DpiScaleFactor so it can be compared with
                        // the WINDOWPOS values.
                        var physicalScreenWidth = (int)(SystemParameters.PrimaryScreenWidth / DpiScaleFactor);
                        var physicalScreenHeight = (int)(SystemParameters.PrimaryScreenHeight / DpiScaleFactor);

                        // Example: screen width 1920, wp.cx 1000, wp.x 1200 gives Min(1200, 920) =
                        // 920, which keeps the right edge on screen.
                        wp.x = Math.Min(Math.Max(0, wp.x), physicalScreenWidth - wp.cx);
                        wp.y = Math.Min(Math.Max(0, wp.y), physicalScreenHeight - wp.cy);
                    }

                    // Sizing changed constrain size within bounds of screen
                    if ((wp.flags & Native.SWP_NOSIZE) != Native.SWP_NOSIZE && IsSizing)
                    {
                        var physicalScreenWidth = (int)(SystemParameters.PrimaryScreenWidth / DpiScaleFactor);
                        var physicalScreenHeight = (int)(SystemParameters.PrimaryScreenHeight / DpiScaleFactor);

                        // True unless the drag is on the right, bottom-right or bottom border,
                        // that is, for drags that move the left or top side.
                        var adjustAspect = _ncHitArea != Native.HTRIGHT && _ncHitArea != Native.HTBOTTOMRIGHT && _ncHitArea != Native.HTBOTTOM;

                        wp.x = Math.Max(0, wp.x);
                        wp.y = Math.Max(0, wp.y);
                        wp.cx = Math.Min(wp.cx, physicalScreenWidth - wp.x);
                        // Once the left side is pinned at 0, further growth is held at the last
                        // recorded width. Example: _cx 800 and a proposal of x -50, cx 850 become
                        // x 0, cx 800.
                        if (adjustAspect && wp.x == 0 && wp.cx >= _cx)
                            wp.cx = _cx;
                        wp.cy = Math.Min(wp.cy, physicalScreenHeight - wp.y);
                        if (adjustAspect && wp.y == 0 && wp.cy >= _cy)
                            wp.cy = _cy;
                    }

                    // Writes the clamped values back so Windows uses them.
                    Marshal.StructureToPtr(wp, lParam, false);

                     break;

                // A press on a border starts a sizing operation, which is
                // constrained differently from a move.

                case Native.WM_NCLBUTTONDOWN:
                    // A press on the client area or caption is not a resize. A caption press moves
                    // the window, which the move clamp handles.
                    if (_ncHitArea != Native.HTCLIENT && _ncHitArea != Native.HTCAPTION)
                        IsSizing = true;
                    break;

                // Hit testing for the custom borders; the button panel counts
                // as client area.
                case Native.WM_NCHITTEST:
                {
                    // The screen x sits in the low 16 bits of lParam and the y in the high 16
                    // bits.
                    var nc = new Point(lParam.ToInt32() & 0xffff, (lParam.ToInt32() >> 16) & 0xffff);

                    // The width of the _left element is used as the border band thickness for both
                    // axes.
                    var cornerThickness = _left.ActualWidth;

                    var buttonSize = VisualTreeHelper.GetContentBounds(_buttonPanel);
                    var buttonExtent = new Rect(_buttonPanel.PointToScreen(buttonSize.TopLeft),
                                                _buttonPanel.PointToScreen(buttonSize.BottomRight));
                    // Returning HTCLIENT over the button panel lets its buttons receive clicks
                    // instead of starting a drag.
                    if (buttonExtent.Contains(nc))
                        _ncHitArea = Native.HTCLIENT;
                    else
                    {
                        var ptWindow = PointFromScreen(nc);

                        // Example: ActualWidth 800, thickness 10 and X 795 give 795 > 790, so
                        // column 2 (right).
                        var cx = ptWindow.X < cornerThickness ? 0 : ptWindow.X > ActualWidth - cornerThickness ? 2 : 1;
                        var cy = ptWindow.Y < cornerThickness ? 0 : ptWindow.Y > ActualHeight - cornerThickness ? 2 : 1;

                        _ncHitArea = _ncAreas[cx][cy];
                    }
                    // Marking the message handled makes this code replace the default hit testing.
                    handled = true;
                    return new IntPtr(_ncHitArea);
                }

                // Remember the size reached while sizing, used above to keep
                // the window from growing past the screen edges.

                case Native.WM_SIZING:
                    var rc = (Native.RECT)Marshal.PtrToStructure(lParam, typeof (Native.RECT));

                    var cxWindow = rc.right - rc.left;
                    // Records the width when the left side is right of the screen edge, when the
                    // window shrinks, or when it grows with its left exactly at 0. Example: _cx
                    // 800 and a rect from 0 to 900 set _cx to 900.
                    if (rc.left > 0 || (cxWindow < _cx || (rc.left == 0 && cxWindow > _cx)))
                        _cx = cxWindow;

                    var cyWindow = rc.bottom - rc.top;
                    if (rc.top > 0 || cyWindow < _cy || (rc.top == 0 && cyWindow > _cy))
                        _cy = cyWindow;

                    break;

                // Detecting the end of the sizing operation
                case Native.WM_EXITSIZEMOVE:
                    // Later position changes are clamped as moves again.
                    IsSizing = false;
                    break;
            }

            return IntPtr.Zero;
        }

        void OnWindowDeactivated(object sender, EventArgs e)
        {
            // The IsVisible check stops a hidden or closing window from being reactivated.
            if (IsVisible)
                Activate();
        }

        void OnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        void OnDefault_Click(object sender, RoutedEventArgs e)
        {
            // Places the window at the screen origin and sizes it to the whole primary screen.
            // These changes pass through the WM_WINDOWPOSCHANGING clamp.
            Left = SystemParameters.PrimaryScreenWidth * 0.0;
            Top = SystemParameters.PrimaryScreenHeight * 0.0;
            Width = SystemParameters.PrimaryScreenWidth * 1;
            Height = SystemParameters.PrimaryScreenHeight * 1;
        }
    }
}
