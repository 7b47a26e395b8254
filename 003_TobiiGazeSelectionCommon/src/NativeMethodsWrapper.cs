using System.Runtime.InteropServices;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// INativeMethods over the real SendInput.
    /// </summary>
    internal class NativeMethodsWrapper : INativeMethods
    {
        public uint SendInput(uint numberOfInputs, NativeMethods.KEYBOARD_INPUT[] input, int structSize, out int errorCode)
        {
            var result = NativeMethods.SendInput(numberOfInputs, input, structSize);
            errorCode = Marshal.GetLastWin32Error();
            return result;
        }
    }
}
