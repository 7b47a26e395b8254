/*
 * Holds three lookup sets used for key handling: keys that do not release sticky keys, keys that
 * clear the prediction context, and strings that are not predicted. The constructor also adds
 * three keyboard switch keys to the first set. The properties return the live sets, so changes
 * made by callers affect this instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Tobii.GazeSelection.Keyboard.Model
{
    public class KeyboardModelSpecialKeys
    {
        /// <summary>
        /// Covers modifiers on both sides, arrows, Apps, the numpad digits, NumLock, the paging and
        /// Home/End keys, and Back.
        /// </summary>
        private readonly HashSet<Key> _keysThatShouldNotReleaseStickyKeys = new HashSet<Key>
        {
            Key.LeftShift, Key.LeftCtrl, Key.LeftAlt, Key.LWin,
            Key.RightShift, Key.RightCtrl, Key.RightAlt, Key.RWin,
            Key.Left, Key.Right, Key.Up, Key.Down, Key.Apps,
            Key.NumPad0, Key.NumPad1, Key.NumPad2, Key.NumPad3, Key.NumPad4,
            Key.NumPad5, Key.NumPad6, Key.NumPad7, Key.NumPad8, Key.NumPad9,
            Key.NumLock, Key.Prior, Key.Next, Key.Home, Key.End, Key.Back
        };

        /// <summary>
        /// The arrows, Prior, Next, Home and End are in both sets. These keys keep sticky keys
        /// active but do clear the prediction context.
        /// </summary>
        private readonly HashSet<Key> _keysThatShouldClearPredictionContext = new HashSet<Key>
        {
            Key.Return, Key.Left, Key.Up, Key.Right, Key.Down,
            Key.Tab, Key.Prior, Key.Next, Key.Home, Key.End
        };

        /// <summary>
        /// Entries are compared as strings, not as Key values.
        /// </summary>
        private readonly HashSet<string> _keysThatShouldNotBePredicted = new HashSet<string>
        {
            "¿", "¡"
        };

        public KeyboardModelSpecialKeys(Key keyboardSwitchKey, Key keyboardSwitchKeyOne, Key keyboardSwitchKeyTwo)
        {
            SetupKeysThatShouldNotReleaseStickyKeys(keyboardSwitchKey, keyboardSwitchKeyOne, keyboardSwitchKeyTwo);
        }

        public HashSet<Key> ShouldNotReleaseStickyKeys
        {
            get { return _keysThatShouldNotReleaseStickyKeys; }
        }

        public HashSet<Key> ShouldClearPredictionContext
        {
            get { return _keysThatShouldClearPredictionContext; }
        }

        public HashSet<string> ShouldNotBePredicted
        {
            get { return _keysThatShouldNotBePredicted; }
        }

        private void SetupKeysThatShouldNotReleaseStickyKeys(Key keyboardSwitchKey, Key keyboardSwitchKeyOne, Key keyboardSwitchKeyTwo)
        {
            // A switch key that is already listed, such as Key.Apps, or one passed more than once,
            // ends up in the set only once.
            if (!_keysThatShouldNotReleaseStickyKeys.Contains(keyboardSwitchKey))
            {
                _keysThatShouldNotReleaseStickyKeys.Add(keyboardSwitchKey);
            }

            if (!_keysThatShouldNotReleaseStickyKeys.Contains(keyboardSwitchKeyOne))
            {
                _keysThatShouldNotReleaseStickyKeys.Add(keyboardSwitchKeyOne);
            }

            if (!_keysThatShouldNotReleaseStickyKeys.Contains(keyboardSwitchKeyTwo))
            {
                _keysThatShouldNotReleaseStickyKeys.Add(keyboardSwitchKeyTwo);
            }
        }
    }
}
