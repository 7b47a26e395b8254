using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Utility class that creates a set of <see cref="KeyPress"/> events for given characters or text.
    /// </summary>
    public static class KeyPressFactory
    {
        /// <summary>
        /// Each capital is replaced by a dead-key accent followed by the base letter, typed as two
        /// characters.
        /// </summary>
        private static readonly Dictionary<string, string> CzechTypingSequenceMapping = new Dictionary<string, string>
        {
            { "Á", "´A" },
            { "É", "´E" },
            { "Í", "´I" },
            { "Ú", "´U" },
            { "Ů", "°U" },
            { "Ý", "´Y" },
            { "Č", "ˇC" },
            { "Ě", "ˇE" },
            { "Ř", "ˇR" },
            { "Š", "ˇS" }
        };

        /// <summary>
        /// The keys are matched with Contains against the culture name of the active layout, so
        /// "cs" matches "cs-CZ".
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> LanguageToSymbolReplacementMapping =
            new Dictionary<string, Dictionary<string, string>>
            {
                { "cs", CzechTypingSequenceMapping }
            };

        /// <summary>
        /// Characters here skip the Alt+numpad path and fall through to Unicode input.
        /// </summary>
        private static readonly List<char> CharactersToIgnoreInAltPlusNumpad = new List<char>
        {
            '，', '！', '；', '：', '（', '）', '［', '］'
        };

        public static KeyPress[] CreateSequenceFrom(char symbol)
        {
            var returnSequence = new List<KeyPress>();
            // A replacement can expand one character into several, so the result is an array.
            char[] symbolReplacements = ReplaceInvalidChars(symbol);
            foreach (var replacement in symbolReplacements)
            {
                AddCharacter(replacement, returnSequence);
            }

            return returnSequence.ToArray();
        }

        public static KeyPress[] CreateSequenceFrom(string text)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            var returnSequence = new List<KeyPress>();
            // Replacements are applied to the whole string before it is split into characters.
            text = ReplaceInvalidChars(text);
            foreach (char character in text)
            {
                AddCharacter(character, returnSequence);
            }

            return returnSequence.ToArray();
        }
        
        public static KeyPress[] CreateSequenceFrom(KeyBase key)
        {
            // Numpad digits only type digits when Num Lock is on, so the lock is switched on
            // around the press when it is off.
            if (key is NumericKey)
            {
                var presses = new List<KeyPress>();

                // Both states are read when the sequence is built, not when it is sent.
                var numberLockState = KeysExtensions.IsToggled(System.Windows.Forms.Keys.NumLock);
                var altKeyState = KeysExtensions.IsDown(System.Windows.Forms.Keys.Menu);

                // If number lock is not toggled switch it to desired state.
                if (!numberLockState)
                {
                    // Number lock key has to be pressed otherwise it won't work.
                    presses.Add(LockKey.NumberLock.PressAndRelease());
                }

                // Add numeric key press.
                presses.Add(key.PressAndRelease());

                // If number lock was toggled revert it back to toggle whenever Alt is untouched.
                if (!numberLockState && !altKeyState)
                {
                    // Num Lock is left on while Alt is held, so a digit sequence entered under Alt
                    // is not interrupted.
                    presses.Add(LockKey.NumberLock.PressAndRelease());
                }

                return presses.ToArray();
            }

            return new[]
            {
                key.PressAndRelease()
            };
        }


        /// <summary>
        /// Method that allows creation of key presses event sequence for given shortcut key.
        /// </summary>
        /// <param name="key">Shortcut key.</param>
        /// <returns>Array of <see cref="KeyPress"/></returns>
        public static KeyPress[] CreateSequenceFrom(ShortcutCommandKey key)
        {
            var keysToPress = key.GetPressKeys();
            // Press() sets IsPressed on each key as the sequence is built, not when it is sent.
            var returnKeyPressSequence = keysToPress.Select(pressKeyBase => pressKeyBase.Press()).ToList();

            // Keys are released in reverse order, so with Ctrl+Shift+S the order is Ctrl down,
            // Shift down, S down, S up, Shift up, Ctrl up.
            for (int index = keysToPress.Count() - 1; index >= 0; index--)
            {
                returnKeyPressSequence.Add(keysToPress[index].Release());
            }

            return returnKeyPressSequence.ToArray();
        }

        public static KeyPress[] CreateSequenceFrom(ActionsKey key)
        {
            var shortcutKeys = CreateSequenceFrom(key.ShortcutCommandKeyKey);
            var additionKeys = CreateSequenceFrom(key.AdditionKey);
            
            var results = new KeyPress[shortcutKeys.Length + additionKeys.Length];
            shortcutKeys.CopyTo(results, 0);
            additionKeys.CopyTo(results, shortcutKeys.Length);
            
            // Shortcut presses come first, then the addition key.
            return results.ToArray();
        }

        /// <summary>
        /// Creates new <see cref="KeyPress"/> array from set of characters.
        /// </summary>
        /// <param name="symbol">A <see cref="char"/> instance that represents keys to be pressed on keyboard.</param>
        /// <returns>Array of <see cref="KeyPress"/>.</returns>
        public static KeyPress[] ToKeyPressSequence(this char symbol)
        {
            return CreateSequenceFrom(symbol);
        }

        /// <summary>
        /// Creates new <see cref="KeyPress"/> array from set of characters.
        /// </summary>
        /// <param name="text">A <see cref="string"/> that represents keys to be pressed on keyboard.</param>
        /// <returns>Array of <see cref="KeyPress"/>.</returns>
        public static KeyPress[] ToKeyPressSequence(this string text)
        {
            return CreateSequenceFrom(text);
        }

        /// <summary>
        /// Creates new <see cref="KeyPress"/> array from set of characters.
        /// </summary>
        /// <param name="key">A <see cref="KeyBase"/> that represents key to be pressed on keyboard.</param>
        /// <returns>Array of <see cref="KeyPress"/>.</returns>
        public static KeyPress[] ToKeyPressSequence(this KeyBase key)
        {
            return CreateSequenceFrom(key);
        }

        /// <summary>
        /// Creates new <see cref="KeyPress"/> array from a given shortcut key instance.
        /// </summary>
        /// <param name="key">A <see cref="ShortcutCommandKey"/> that represents shortcut keys to be pressed on keyboard.</param>
        /// <returns>Array of <see cref="KeyPress"/>.</returns>
        public static KeyPress[] ToKeyPressSequence(this ShortcutCommandKey key)
        {
            return CreateSequenceFrom(key);
        }

        public static KeyPress[] ToKeyPressSequence(this ActionsKey key)
        {
            return CreateSequenceFrom(key);
        }

        #region Private Members

        internal static bool IsDeadKey(char character, IntPtr keyboardLayout)
        {
            // VkKeyScanExW packs the virtual key in the low byte and the shift state in the high
            // byte; only the low byte is mapped here.
            short vkKeyScan = NativeMethods.VkKeyScanExW(character, keyboardLayout);
            uint mapVirtualKey = NativeMethods.MapVirtualKeyExW((uint)(vkKeyScan & 0xFF), NativeMethods.MAPVK_VK_TO_CHAR, keyboardLayout);
            // MAPVK_VK_TO_CHAR sets the top bit for dead keys.
            return (mapVirtualKey & 0x80000000) == 0x80000000;
        }

        internal static CultureInfo GetCurrentCulture()
        {
            // The low word of the layout handle is the language identifier; 0 falls back to the
            // invariant culture.
            int keyboardLayoutIdentifier = ((int)GetCurrentKeyboardLayout()) & 0xFFFF;
            return keyboardLayoutIdentifier == 0
                ? CultureInfo.InvariantCulture
                : CultureInfo.GetCultureInfo(keyboardLayoutIdentifier);
        }

        internal static int GetExtendedAsciiValueForChar(char character)
        {
            CultureInfo cultureInfo = GetCurrentCulture();
            Encoding anisEncoding = Encoding.GetEncoding(cultureInfo.TextInfo.ANSICodePage);
            string stringToEvaluate = character.ToString(cultureInfo);
            byte[] extendedAnsiBytes = anisEncoding.GetBytes(stringToEvaluate);
            // A character that needs more than one byte in the ANSI code page is reported as '?',
            // the same as one it cannot encode.
            if (extendedAnsiBytes.Length == 1)
                return extendedAnsiBytes[0];
            return '?';
        }

        private static char[] ReplaceInvalidChars(char symbol)
        {
            return ReplaceInvalidChars(symbol.ToString()).ToCharArray();
        }

        private static string ReplaceInvalidChars(string text)
        {
            TextInfo currentKeyboardInfo = GetCurrentCulture().TextInfo;
            foreach (var languageKey in LanguageToSymbolReplacementMapping.Keys)
            {
                // Only the first matching language is applied.
                if (currentKeyboardInfo.CultureName.Contains(languageKey))
                {
                    var currentLanguageReplacement = LanguageToSymbolReplacementMapping[languageKey];
                    StringBuilder returnStringBuilder = new StringBuilder(text);
                    foreach (var replacement in currentLanguageReplacement)
                    {
                        returnStringBuilder.Replace(replacement.Key, replacement.Value);
                    }
                    return returnStringBuilder.ToString();
                }
            }
            return text;
        }

        /// <summary>
        /// Tries regular key presses first, then Alt+numpad, then Unicode input, which always
        /// succeeds.
        /// </summary>
        private static void AddCharacter(char character, IList<KeyPress> list)
        {
            if (TryAddCharacterViaRegularKeyPresses(character, list))
            {
                return;
            }
            if (TryAddCharacterViaAltPlusNumPad(character, list))
            {
                return;
            }
            AddCharacterViaUnicode(character, list);
        }

        private static bool TryAddCharacterViaRegularKeyPresses(char character, IList<KeyPress> list)
        {
            return TryAddCharacterViaRegularKeyPresses(character, list, GetCurrentKeyboardLayout());
        }

        private static bool TryAddCharacterViaRegularKeyPresses(char character, IList<KeyPress> list, IntPtr keyboardLayout)
        {
            short vkKeyScan = NativeMethods.VkKeyScanExW(character, keyboardLayout);
            // Scan code 0 means the active layout has no key for this character.
            uint scanCode = NativeMethods.MapVirtualKeyExW((uint)(vkKeyScan & 0xFF), NativeMethods.MAPVK_VK_TO_VSC, keyboardLayout);

            var currentTextInfo = GetCurrentCulture().TextInfo;
            switch (character)
            {
                // Treat comma as decimal point in some locales (when typing numbers)
                // * Hebrew
                case '.':
                    if (currentTextInfo.CultureName.Contains("he"))
                    {
                        scanCode = 53;
                    }
                    break;

                // there is not enough logic to simulate the dead key implementation (somehow the VkKeyScanExW works but sending it via SendInput does not)
                // therefore, we map the keys that we need ourselves
                case ';':
                    if (currentTextInfo.CultureName.Contains("he"))
                    {
                        scanCode = 41;
                    }
                    break;

                // Under Polish layouts '~' falls back to the other input methods.
                case '~':
                    if (currentTextInfo.CultureName.Contains("pl"))
                    {
                        return false;
                    }
                    break;
            }

            // Returning false sends nothing to the list, so the next method can try.
            if (scanCode == 0)
            {
                return false;
            }

            return CreateKeyPressSequence(scanCode, vkKeyScan, list);
        }

        private static bool CreateKeyPressSequence(uint scanCode, int virtualCode, IList<KeyPress> list)
        {
            // Bits 8, 9 and 10 of the VkKeyScan result are Shift, Ctrl and Alt; Ctrl and Alt
            // together are sent as AltGr.
            bool shift = ((virtualCode >> 8) & 1) == 1;
            bool controlAlt = ((virtualCode >> 9) & 1) == 1;
            bool alt = ((virtualCode >> 10) & 1) == 1;
            bool altGraph = controlAlt && alt;
            controlAlt = controlAlt && !altGraph;
            alt = alt && !altGraph;

            if (shift)
                list.Add(ModifierKey.Shift.Press());
            if (altGraph)
                list.Add(ModifierKey.AltGraph.Press());
            if (controlAlt)
                list.Add(ModifierKey.Ctrl.Press());
            if (alt)
                list.Add(ModifierKey.Alt.Press());

            list.Add(new KeyPress(scanCode));

            // Modifiers are released after the key, with Shift last because it was pressed first.
            if (altGraph)
                list.Add(ModifierKey.AltGraph.Release());
            if (alt)
                list.Add(ModifierKey.Alt.Release());
            if (controlAlt)
                list.Add(ModifierKey.Ctrl.Release());
            if (shift)
                list.Add(ModifierKey.Shift.Release());
            return true;
        }

        private static IntPtr GetCurrentKeyboardLayout()
        {
            IntPtr foregroundWindow = ZalreRia.SharedComponents.PInvokes.NativeMethods.GetForegroundWindow();
            IntPtr placeHolder = IntPtr.Zero;
            // Despite the variable name, GetWindowThreadProcessId returns the thread id, which is
            // what GetKeyboardLayout expects.
            uint foregroundProcess = ZalreRia.SharedComponents.PInvokes.NativeMethods.GetWindowThreadProcessId(foregroundWindow, out placeHolder);
            return ZalreRia.SharedComponents.PInvokes.NativeMethods.GetKeyboardLayout(foregroundProcess);
        }

        private static bool TryAddCharacterViaAltPlusNumPad(char character, IList<KeyPress> list)
        {
            if (CharactersToIgnoreInAltPlusNumpad.Contains(character))
            {
                return false;
            }

            bool numberLockState = KeysExtensions.IsToggled(System.Windows.Forms.Keys.NumLock);
            bool shiftKeyState = KeysExtensions.IsDown(System.Windows.Forms.Keys.Shift);
            bool controlKeyState = KeysExtensions.IsDown(System.Windows.Forms.Keys.LControlKey);
            bool altKeyState = KeysExtensions.IsDown(System.Windows.Forms.Keys.LMenu);
            bool windowsKeyState = KeysExtensions.IsDown(System.Windows.Forms.Keys.LWin);

            // Number lock cannot be untouched as it is necessary for Alt + num approach so required to deactivate it.
            if (!numberLockState)
            {
                // Entries added before a false return stay in the list and are sent along with the
                // next method's output.
                list.Add(LockKey.NumberLock.PressAndRelease());
            }

            // Alt + num approach does not work whenever non-primary keys below are in pressed state.
            
            // Windows key is most often blocked by moving mouse to neglected real estate so trying to toggle it on & off is most probably not recoverable
            // so detect and avoid altogether.
            if (windowsKeyState)
            {
                // We are lucky when windows key is pressed so no need to bother with toggling on and off key states.
                list.Add(SystemKey.Windows.Release());
                return false;
            }

            // Shift is released but not pressed again afterwards.
            if (shiftKeyState)
            {
                // Release Shift key to revert it back after key press is done.
                list.Add(ModifierKey.Shift.Release());
            }

            if (controlKeyState)
            {
                // For Ctrl key we cannot release the key so need to abandon Alt + num approach since breaking Ctrl key again is hard to recover 
                // from in dominant period of time.
                list.Add(ModifierKey.Ctrl.Release());
                return false;
            }

            if (altKeyState)
            {
                // For Alt key we cannot release the key so need to abandon Alt + num approach since breaking Alt key again is hard to recover 
                // from in dominant period of time.
                list.Add(ModifierKey.Alt.Release());
                return false;
            }

            // Convention says that 0x3F ('?') is used as a wildcard for unsupported characters on ANSI keyboards.
            int extendedAsciiValue = GetExtendedAsciiValueForChar(character);
            bool searchForIbm437Ascii = false;
            // A second try through code page 437; numbers from it are typed with three digits
            // rather than the four used for ANSI.
            if (extendedAsciiValue == '?')
            {
                // Only the first byte is used.
                extendedAsciiValue = Encoding.GetEncoding(437).GetBytes(character.ToString(GetCurrentCulture()))[0];
                if (extendedAsciiValue == '?')
                {
                    return false;
                }
                searchForIbm437Ascii = true;
            }

            list.Add(ModifierKey.Alt.Press());
            AddNumber(extendedAsciiValue, searchForIbm437Ascii, list);
            list.Add(ModifierKey.Alt.Release());

            // Revert number lock back to its original state when it was changed at the beginning of this method.
            if (!numberLockState)
            {
                list.Add(LockKey.NumberLock.PressAndRelease());
            }

            return true;
        }

        private static void AddCharacterViaUnicode(char character, IList<KeyPress> list)
        {
            // Scan code 0 with a Unicode value makes the emulator use KEYEVENTF_UNICODE.
            list.Add(new KeyPress(0, character));
        }

        private static void AddNumber(int value, bool useUniversalCharacterViaAlt, IList<KeyPress> list)
        {
            // Number to scan code score (index represents number).
            List<int> numberScanCodeSequence = new List<int>(capacity: 10)
            {
                82, 79, 80, 81, 75, 76, 77, 71, 72, 73
            };

            // It seems code must have 3 digits. Left pad with zeroes for values lower then 100.
            Stack<int> scanCodes = new Stack<int>();
            int currentValue = value;
            // Digits come out lowest first and are pushed onto a stack, so enumeration gives them
            // highest first.
            while (currentValue > 0)
            {
                int lastDigit = currentValue % 10;
                currentValue = currentValue / 10;
                scanCodes.Push(numberScanCodeSequence[lastDigit]);
            }

            // Example: ANSI 233 gives numpad 0,2,3,3; code page 437 value 130 gives 1,3,0.
            var required = useUniversalCharacterViaAlt ? 3 : 4;// first one must be 0 when unicode via alt is not needed
            
            while (scanCodes.Count < required)
            {
                scanCodes.Push(numberScanCodeSequence[0]);
            }

            foreach (var scanCode in scanCodes)
            {
                uint scanCodeUnsigned = (uint)scanCode;
                list.Add(new KeyPress(scanCodeUnsigned));
            }
        }
        #endregion
    }
}
