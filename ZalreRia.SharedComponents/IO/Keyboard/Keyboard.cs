using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace ZalreRia.SharedComponents.IO.Keyboard
{
    /// <summary>
    /// Types through synthesized keyboard input (SendInput).
    /// </summary>
    public class Keyboard : IKeyboard
    {
        private const uint InputKeyboard = 1;
        private const uint KeyEventKeyUp = 0x0002;

        public void PressCombination(params Key[] keys)
        {
            var inputs = keys.Select(key => Input(key, 0))
                .Concat(keys.Reverse().Select(key => Input(key, KeyEventKeyUp)))
                .ToArray();
            SendInput((uint)inputs.Length, inputs, Marshal.SizeOf(typeof(KeyboardInput)));
        }

        private static KeyboardInput Input(Key key, uint flags)
        {
            return new KeyboardInput
            {
                Type = InputKeyboard,
                Key = new KeybdInput { VirtualKey = (ushort)KeyInterop.VirtualKeyFromKey(key), Flags = flags }
            };
        }

        /// <summary>
        /// An INPUT of type keyboard; the union after the type is pointer-aligned.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct KeyboardInput
        {
            public uint Type;
            public KeybdInput Key;
        }

        /// <summary>
        /// KEYBDINPUT, padded to the size of the INPUT union (MOUSEINPUT is larger).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct KeybdInput
        {
            public ushort VirtualKey;
            public ushort ScanCode;
            public uint Flags;
            public uint Time;
            public IntPtr ExtraInfo;
            public uint Padding1;
            public uint Padding2;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern uint SendInput(uint numberOfInputs, KeyboardInput[] inputs, int structSize);
    }
}
