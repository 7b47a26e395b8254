using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Tobii.GazeSelection.Tasks.PlatformServices;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes {
    /// <summary>
    /// Moves, clicks and scrolls through synthesized mouse input (SendInput), as a physical mouse
    /// would.
    /// </summary>
    public class SendInputUserInteraction : IUserInteraction {
        /// <summary>
        /// Absolute mouse coordinates span 0..65535 over the virtual desktop.
        /// </summary>
        private const double AbsoluteRange = 65535.0;

        public bool IsScrollMode { get; set; }

        public void SetPosition(DiuPoint targetPoint) {
            PixelPoint pixel = targetPoint.ToPixelPoint();
            var desktop = System.Windows.Forms.SystemInformation.VirtualScreen;
            int left = desktop.Left;
            int top = desktop.Top;
            int width = Math.Max(1, desktop.Width - 1);
            int height = Math.Max(1, desktop.Height - 1);

            Send(new NativeMethods.MOUSE_INPUT {
                Type = NativeMethods.INPUT_MOUSE,
                Mouse = new NativeMethods.MOUSEINPUT {
                    Dx = (int)Math.Round((pixel.X - left) * AbsoluteRange / width),
                    Dy = (int)Math.Round((pixel.Y - top) * AbsoluteRange / height),
                    Flags = NativeMethods.MOUSEEVENTF_MOVE | NativeMethods.MOUSEEVENTF_ABSOLUTE | NativeMethods.MOUSEEVENTF_VIRTUALDESK
                }
            });
        }

        public void Click(MouseButton button) {
            Send(ButtonInput(DownFlag(button)), ButtonInput(UpFlag(button)));
        }

        public void Press(MouseButton button) {
            Send(ButtonInput(DownFlag(button)));
        }

        public void Release(MouseButton button) {
            Send(ButtonInput(UpFlag(button)));
        }

        /// <summary>
        /// The wheel turns at the current cursor position; a positive delta scrolls up (or right
        /// when horizontal).
        /// </summary>
        public void Scroll(DiuPoint startScrollPoint, int delta, bool horizontal) {
            Send(new NativeMethods.MOUSE_INPUT {
                Type = NativeMethods.INPUT_MOUSE,
                Mouse = new NativeMethods.MOUSEINPUT {
                    MouseData = delta,
                    Flags = horizontal ? NativeMethods.MOUSEEVENTF_HWHEEL : NativeMethods.MOUSEEVENTF_WHEEL
                }
            });
        }

        public Type GetUserInteractionTypeFromPoint(DiuPoint point) {
            return GetType();
        }

        private static NativeMethods.MOUSE_INPUT ButtonInput(uint flag) {
            return new NativeMethods.MOUSE_INPUT { Type = NativeMethods.INPUT_MOUSE, Mouse = new NativeMethods.MOUSEINPUT { Flags = flag } };
        }

        private static uint DownFlag(MouseButton button) {
            switch (button) {
                case MouseButton.Right: return NativeMethods.MOUSEEVENTF_RIGHTDOWN;
                case MouseButton.Middle: return NativeMethods.MOUSEEVENTF_MIDDLEDOWN;
                default: return NativeMethods.MOUSEEVENTF_LEFTDOWN;
            }
        }

        private static uint UpFlag(MouseButton button) {
            switch (button) {
                case MouseButton.Right: return NativeMethods.MOUSEEVENTF_RIGHTUP;
                case MouseButton.Middle: return NativeMethods.MOUSEEVENTF_MIDDLEUP;
                default: return NativeMethods.MOUSEEVENTF_LEFTUP;
            }
        }

        private static void Send(params NativeMethods.MOUSE_INPUT[] inputs) {
            NativeMethods.SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(NativeMethods.MOUSE_INPUT)));
        }
    }
}
