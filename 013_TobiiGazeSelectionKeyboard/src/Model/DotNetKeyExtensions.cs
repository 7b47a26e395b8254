/*
 * Maps the right-hand Shift, Ctrl and Windows keys to their left-hand equivalents and returns
 * every other key unchanged.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Tobii.GazeSelection.Keyboard.Model
{
    internal static class DotNetKeyExtensions
    {
        /// <summary>
        /// RightAlt is not in this table, so ToLeftKey(Key.RightAlt) returns RightAlt.
        /// </summary>
        private static readonly IDictionary<Key, Key> LeftKeyFromRightKey =
            new Dictionary<Key, Key>
            {
                {Key.RightShift, Key.LeftShift},
                {Key.RightCtrl, Key.LeftCtrl},
                {Key.RWin, Key.LWin}
            };

        public static Key ToLeftKey(this Key rightKey)
        {
            Key leftKey;
            if (!LeftKeyFromRightKey.TryGetValue(rightKey, out leftKey))
                return rightKey;
            return leftKey;
        }
    }
}
