using System.Windows.Input;

namespace ZalreRia.SharedComponents.IO.Keyboard
{
    /// <summary>
    /// Types on the system keyboard.
    /// </summary>
    public interface IKeyboard
    {
        /// <summary>
        /// Presses the keys in order and releases them in reverse order, e.g. Ctrl+C.
        /// </summary>
        void PressCombination(params Key[] keys);
    }
}
