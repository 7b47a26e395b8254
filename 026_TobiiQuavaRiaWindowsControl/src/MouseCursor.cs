/*
 * The emulated mouse over the Windows input functions: moves the cursor, sends button input and
 * sets the system cursors to the image of the current click type. Cursor images are read from the
 * Cursors folder beside the assembly (<name>.cur); "Default" restores the system's own cursors and
 * "Hidden" replaces them with an empty one.
 */
namespace Tobii.QuavaRia.WindowsControl
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Input;
    using Tobii.QuavaRia.Common;
    using Tobii.QuavaRia.PlatformServices.Win32;

    public sealed class MouseCursor : IMouseCursor
    {
        private const uint InputMouse = 0;
        private const uint MouseEventLeftDown = 0x0002;
        private const uint MouseEventLeftUp = 0x0004;
        private const uint MouseEventRightDown = 0x0008;
        private const uint MouseEventRightUp = 0x0010;
        private const uint MouseEventMiddleDown = 0x0020;
        private const uint MouseEventMiddleUp = 0x0040;
        private const uint SpiSetCursors = 0x0057;

        /// <summary>
        /// The system cursors (OCR_*) that SetSystemCursor replaces.
        /// </summary>
        private static readonly uint[] SystemCursorIds = { 32512, 32513, 32514, 32515, 32516, 32642, 32643, 32644, 32645, 32646, 32648, 32649, 32650 };

        private readonly IErrorReportingService _errorReportingService;
        private readonly IServerFacade _server;
        private string _cursor = "Default";

        public MouseCursor(IErrorReportingService errorReportingService, IServerFacade server)
        {
            if (errorReportingService == null)
            {
                throw new ArgumentNullException("errorReportingService");
            }

            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            _errorReportingService = errorReportingService;
            _server = server;
        }

        public string Cursor
        {
            set
            {
                if (value == _cursor)
                {
                    return;
                }

                _cursor = value;
                RestoreSystemCursors();
                if (value == "Hidden")
                {
                    SetAllCursors(CreateEmptyCursor);
                }
                else if (value != "Default")
                {
                    var file = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Cursors", value + ".cur");
                    if (File.Exists(file))
                    {
                        SetAllCursors(() => LoadCursorFromFile(file));
                    }
                    else
                    {
                        _errorReportingService.LogWarn("No cursor image " + file + "; the system cursor stays.");
                    }
                }
            }
        }

        /// <summary>
        /// A drag keeps the button down until a later activation drops it; while interaction is
        /// blocked no such activation comes, so no drag starts.
        /// </summary>
        public bool IsDraggingAllowed
        {
            get { return !_server.IsWindowsControlInteractionBlocked; }
        }

        public Point GetPosition()
        {
            return CursorUtilities.GetCursorPosition();
        }

        public void SetPosition(Point position)
        {
            if (!SetCursorPos((int)Math.Round(position.X), (int)Math.Round(position.Y)))
            {
                _errorReportingService.LogWarn("Failed to set the cursor position to " + position + ".");
            }
        }

        public void ButtonDown(MouseButton button)
        {
            Send(DownFlag(button));
        }

        public void ButtonUp(MouseButton button)
        {
            Send(UpFlag(button));
        }

        public void Click(MouseButton button)
        {
            Send(DownFlag(button), UpFlag(button));
        }

        public void DoubleClick(MouseButton button)
        {
            Send(DownFlag(button), UpFlag(button), DownFlag(button), UpFlag(button));
        }

        public void Dispose()
        {
            if (_cursor != "Default")
            {
                _cursor = "Default";
                RestoreSystemCursors();
            }
        }

        private static uint DownFlag(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Right:
                    return MouseEventRightDown;
                case MouseButton.Middle:
                    return MouseEventMiddleDown;
                default:
                    return MouseEventLeftDown;
            }
        }

        private static uint UpFlag(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Right:
                    return MouseEventRightUp;
                case MouseButton.Middle:
                    return MouseEventMiddleUp;
                default:
                    return MouseEventLeftUp;
            }
        }

        private void Send(params uint[] flags)
        {
            var inputs = new Input[flags.Length];
            for (int i = 0; i < flags.Length; i++)
            {
                inputs[i] = new Input { type = InputMouse, mi = new MouseInput { dwFlags = flags[i] } };
            }

            if (SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(Input))) != inputs.Length)
            {
                _errorReportingService.LogWarn("Mouse input was blocked (error " + Marshal.GetLastWin32Error() + ").");
            }
        }

        private void SetAllCursors(Func<IntPtr> createCursor)
        {
            foreach (var id in SystemCursorIds)
            {
                var cursor = createCursor();
                if (cursor == IntPtr.Zero || !SetSystemCursor(cursor, id))
                {
                    _errorReportingService.LogWarn("Failed to set system cursor " + id + ".");
                }
            }
        }

        private void RestoreSystemCursors()
        {
            if (!SystemParametersInfo(SpiSetCursors, 0, IntPtr.Zero, 0))
            {
                _errorReportingService.LogWarn("Failed to restore the system cursors.");
            }
        }

        private static IntPtr CreateEmptyCursor()
        {
            const int Size = 32;
            var andMask = new byte[Size * Size / 8];
            var xorMask = new byte[Size * Size / 8];
            for (int i = 0; i < andMask.Length; i++)
            {
                andMask[i] = 0xFF;
            }

            return CreateCursor(IntPtr.Zero, 0, 0, Size, Size, andMask, xorMask);
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MouseInput
        {
            public int dx;
            public int dy;
            public int mouseData;
            public uint dwFlags;
            public uint time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct Input
        {
            public uint type;
            public MouseInput mi;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint numberOfInputs, Input[] inputs, int sizeOfInputStructure);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SetSystemCursor(IntPtr cursor, uint id);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr LoadCursorFromFile(string fileName);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr CreateCursor(IntPtr instance, int hotSpotX, int hotSpotY, int width, int height, byte[] andPlane, byte[] xorPlane);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool SystemParametersInfo(uint action, uint param, IntPtr value, uint winIni);
    }
}
