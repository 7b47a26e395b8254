/*
 * Abstraction over a Win32 SendInput call taking keyboard input structures.
 */
namespace Tobii.GazeSelection.Common
{
    internal interface INativeMethods
    {
        uint SendInput(uint numberOfInputs, NativeMethods.KEYBOARD_INPUT[] input, int structSize, out int errorCode);
    }
}
