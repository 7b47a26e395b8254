/*
 * Builds a table that maps key codes such as "Modifier.Shift", "A" or "Prediction3" to factories
 * that create on-screen keyboard key view models from a key text. The constructor fills the table
 * in three passes. The first pass reads keys from an optional user definition XML file next to the
 * executing assembly. The second adds a fixed set of defaults, and the third adds six word
 * prediction slots. Because AddKeyToLookup keeps the first factory for a code, user entries take
 * precedence over defaults with the same code. Every factory call builds a new view model with its
 * own activator, and all of them share the injected settings store, trigger, current word model,
 * coordinate provider and sound player.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard.ViewModels;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Extensions;
using ZalreRia.SharedComponents.Logging;
using Key = System.Windows.Input.Key;

#endregion

namespace Tobii.GazeSelection.Keyboard.Model
{
    /// <summary>
    /// After construction nothing in this class adds or removes table entries, but Lookup and
    /// CharacterKeyList hand out the live collections, so callers can still change them.
    /// </summary>
    public class KeyTableProvider
    {
        /// <summary>
        /// Relative to the directory of the executing assembly. For a directory D,
        /// GetUserKeyDefinitionsPath yields D\KeyboardLayouts\UserKeys.kd.
        /// </summary>
        private const string UserKeyDefinitionsSubPath = @"KeyboardLayouts\UserKeys.kd"; 
        /// <summary>
        /// Used only by the TimerDelayedActivator that CreateActivator builds for each key.
        /// </summary>
        private readonly ICoordinateProvider _coordinateProvider;
        /// <summary>
        /// Wrapped in a new TriggerActivator for every key view model that is created.
        /// </summary>
        private readonly ITrigger _switchTrigger;
        /// <summary>
        /// Shared by every ActivatorSelector, TimerDelayedActivator and key view model the
        /// factories create.
        /// </summary>
        private readonly ISettingsStore _settingsStore;
        /// <summary>
        /// The same instance is handed to every key view model that any factory builds.
        /// </summary>
        private readonly CurrentWordViewModel _currentWordViewModel;
        /// <summary>
        /// Maps a key code to a factory whose string argument is the key text. Factories for symbol
        /// keys ignore that argument and pass a single space plus a KeySymbol instead. Holds only
        /// the first factory registered for each code.
        /// </summary>
        private readonly IDictionary<string, Func<string, KeyboardKeyViewModel>> _keyLookupTable = new Dictionary<string, Func<string, KeyboardKeyViewModel>>();
        /// <summary>
        /// Filled as a side effect of the character helpers when each factory is made, not when it
        /// is invoked. String, numeric and non-character keys add nothing. A character can be
        /// listed more than once: a user key and a default key may both add it, and the helper runs
        /// before AddKeyToLookup rejects a repeated code.
        /// </summary>
        private readonly IList<char> _characterKeyList = new List<char>();
        private readonly ISoundPlayerWrapper _soundPlayerWrapper;

        /// <summary>
        /// The order of the three passes sets precedence. User keys go first so they win over
        /// defaults with the same code. Prediction slots go last, so an earlier entry named
        /// Prediction0 to Prediction5 would keep its place and the slot would be logged and
        /// dropped.
        /// </summary>
        public KeyTableProvider(ISettingsStore settingsStore, ITrigger switchTrigger, CurrentWordViewModel currentWordViewModel, ICoordinateProvider coordinateProvider, ISoundPlayerWrapper soundPlayerWrapper)
        {
            _settingsStore = settingsStore;
            _switchTrigger = switchTrigger;
            _currentWordViewModel = currentWordViewModel;
            _coordinateProvider = coordinateProvider;
            _soundPlayerWrapper = soundPlayerWrapper;

            // Nothing here catches errors from reading or deserializing the user file, so they
            // propagate out of the constructor.
            PopulateLookupTableWithUserValues();
            PopulateKeyLookupTableWithDefaultValues();
            PopulateLookupTableWithWordPredictionValues();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made by callers affect this
        /// provider.
        /// </summary>
        internal IList<char> CharacterKeyList
        {
            get { return _characterKeyList; }
        }

        /// <summary>
        /// Builds a fresh key on each read: a character key made from an empty string, given "???"
        /// as its text, with its own new activator. It is neither stored in Lookup nor added to
        /// CharacterKeyList.
        /// </summary>
        internal KeyboardKeyViewModel UnknownKey
        {
            get { return CreateCharacterKeyFromString(string.Empty).Invoke("???"); }
        }

        /// <summary>
        /// Exposes the internal dictionary itself, so adding or removing entries through it changes
        /// what this provider serves.
        /// </summary>
        internal IDictionary<string, Func<string, KeyboardKeyViewModel>> Lookup
        {
            get { return _keyLookupTable; }
        }

        /// <summary>
        /// Recomputed on every read into a new collection, so two reads never return the same
        /// instances.
        /// </summary>
        internal ObservableCollection<WordPredictionKeyViewModel> WordPredictionKeys
        {
            get
            {
                var predictionKeys = new ObservableCollection<WordPredictionKeyViewModel>();

                // Invokes every factory in the table just to test IsPrediction. Each read
                // therefore constructs a view model and an activator for every registered key,
                // user and default keys included, and keeps only the predictions.
                foreach (var lookup in Lookup)
                {
                    // Lookup[lookup.Key] is the same factory as lookup.Value. The code itself is
                    // passed as key text, for example "Prediction2", which the prediction factory
                    // ignores.
                    var key = Lookup[lookup.Key].Invoke(lookup.Key);

                    // The cast requires any key reporting IsPrediction to be a
                    // WordPredictionKeyViewModel. Among the factories here, only
                    // CreateWordPredictionKey creates that type.
                    if (key.IsPrediction)
                    {
                        predictionKeys.Add((WordPredictionKeyViewModel)key);
                    }
                }

                return predictionKeys;
            }
        }

        /// <summary>
        /// Opens the file read-only and deserializes it as a UserKeyboardKeysDefinition with
        /// XmlSerializer. The using block closes the stream even when deserialization throws. A
        /// missing file or XML that does not match the type raises an exception to the caller.
        /// </summary>
        internal static UserKeyboardKeysDefinition GetUserKeyboardKeysDefinition(string path)
        {
            var serializer = new XmlSerializer(typeof (UserKeyboardKeysDefinition));

            using (var reader = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                return (UserKeyboardKeysDefinition) serializer.Deserialize(reader);
            }
        }
        
        /// <summary>
        /// Only joins the two parts; it does not check that the directory or the file exists.
        /// </summary>
        internal static string GetUserKeyDefinitionsPath(string exectingAssemblyLocation)
        {
            return System.IO.Path.Combine(exectingAssemblyLocation, UserKeyDefinitionsSubPath);
        }

        /// <summary>
        /// Populates the dictionary with user different keys
        /// </summary>
        private void PopulateLookupTableWithUserValues()
        {
            // Looks for the file beside the running assembly rather than in the working directory.
            var executingAssemblyLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            var path = GetUserKeyDefinitionsPath(executingAssemblyLocation);

            // An absent file is not an error: nothing is added, and the defaults fill the table
            // alone.
            if (!System.IO.File.Exists(path))
            {
                return;
            }
            
            var definition = GetUserKeyboardKeysDefinition(path);

            // The three sections are read in this order. A code already used, whether earlier in
            // the file or in an earlier section, keeps its first factory, and the repeat is logged
            // and dropped. The characters of a dropped key still reach CharacterKeyList, because
            // the helper runs before the duplicate check.
            foreach (var characterKey in definition.CharacterKeys)
            {
                AddKeyToLookup(characterKey.KeyCode, CreateCharacterKey(characterKey.Character));
            }

            // Each entry pairs an unshifted and a shifted character, and both are added to
            // CharacterKeyList.
            foreach (var characterKeyWithShiftCharacter in definition.CharacterKeysWithShiftCharacter)
            {
                AddKeyToLookup(characterKeyWithShiftCharacter.KeyCode, CreateCharacterKeyWithShiftCharacter(characterKeyWithShiftCharacter.NoShiftCharacter, characterKeyWithShiftCharacter.ShiftCharacter));
            }

            // These keys type a whole string and add nothing to CharacterKeyList.
            foreach (var characterKeyFromStrings in definition.CharacterKeysFromStrings)
            {
                AddKeyToLookup(characterKeyFromStrings.KeyCode, CreateCharacterKeyFromString(characterKeyFromStrings.CharacterString));
            }
        }

        /// <summary>
        /// Registers the built-in codes, each only if the user file did not already supply it.
        /// Named keys use a dotted prefix such as Modifier., Editing., Function., System., Lock.,
        /// Navigation., Smiley., Internet. or String., while plain characters use the character
        /// itself as the code.
        /// </summary>
        private void PopulateKeyLookupTableWithDefaultValues()
        {
            // Picks the KeySymbol name for the Windows key: "Windows" when HasWindows8Capabilities
            // is true for the running OS version, otherwise "WindowsWin7". It is used only by the
            // System.Windows entry below.
            var windowsKeyViewModelPath = Environment.OSVersion.HasWindows8Capabilities() ? "Windows" : "WindowsWin7";

            // Shift uses the sticky overload that takes a symbol, so its text is a space. Control,
            // Alt and AltGraph use the overload without a symbol and keep the invocation text.
            // That overload returns Func<string, KeyboardStickyKeyViewModel>, which the parameter
            // accepts through delegate return-type covariance.
            AddKeyToLookup("Modifier.Shift", CreateStickyKeyBaseKey(ModifierKey.Shift, Key.LeftShift, "Shift2", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Modifier.Control", CreateStickyKeyBaseKey(ModifierKey.Ctrl, Key.LeftCtrl, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Modifier.Alt", CreateStickyKeyBaseKey(ModifierKey.Alt, Key.LeftAlt, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Modifier.AltGraph", CreateStickyKeyBaseKey(ModifierKey.AltGraph, Key.RightAlt, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Editing.Enter", CreateKeyBaseKey(EditingKey.Enter, "Enter", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Editing.Backspace", CreateKeyBaseKey(EditingKey.Backspace, "Backspace", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Editing.Insert", CreateKeyBaseKey(EditingKey.Insert, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Editing.Delete", CreateKeyBaseKey(EditingKey.Delete, KeyboardKeyViewModel.KeyStyle.Regular));
            // Built by CreateActionsCommandKey, which calls the constructor overload with an extra
            // true argument, unlike the Editing keys above.
            AddKeyToLookup("Actions.BackspaceWord", CreateActionsCommandKey(ActionsKey.BackspaceWord, "BackspaceWord", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Function.F1", CreateKeyBaseKey(FunctionKey.F1, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F2", CreateKeyBaseKey(FunctionKey.F2, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F3", CreateKeyBaseKey(FunctionKey.F3, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F4", CreateKeyBaseKey(FunctionKey.F4, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F5", CreateKeyBaseKey(FunctionKey.F5, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F6", CreateKeyBaseKey(FunctionKey.F6, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F7", CreateKeyBaseKey(FunctionKey.F7, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F8", CreateKeyBaseKey(FunctionKey.F8, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F9", CreateKeyBaseKey(FunctionKey.F9, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F10", CreateKeyBaseKey(FunctionKey.F10, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F11", CreateKeyBaseKey(FunctionKey.F11, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Function.F12", CreateKeyBaseKey(FunctionKey.F12, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("System.Web", CreateKeyBaseKey(SystemKey.Web, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("System.Search", CreateKeyBaseKey(SystemKey.Search, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("System.Mail", CreateKeyBaseKey(SystemKey.Mail, KeyboardKeyViewModel.KeyStyle.Regular));
            // Sticky like the modifiers, bound to Key.LWin, with the OS-dependent symbol chosen
            // above.
            AddKeyToLookup("System.Windows", CreateStickyKeyBaseKey(SystemKey.Windows, Key.LWin, windowsKeyViewModelPath, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("System.Escape", CreateKeyBaseKey(SystemKey.Esc, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("System.PrintScreen", CreateKeyBaseKey(SystemKey.PrintScreen, KeyboardKeyViewModel.KeyStyle.Regular));
            // A shortcut command key that keeps the invocation text and passes the extra true
            // argument.
            AddKeyToLookup("IME.ModeChange", CreateShortcutCommandKey(ShortcutCommandKey.ModeChange));
            AddKeyToLookup("Lock.CapsLock", CreateKeyBaseKey(LockKey.CapsLock, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Lock.NumberLock", CreateKeyBaseKey(LockKey.NumberLock, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Lock.ScrollLock", CreateKeyBaseKey(LockKey.ScrollLock, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Lock.NonConversion", CreateKeyBaseKey(LockKey.NonConversion, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Lock.Conversion", CreateKeyBaseKey(LockKey.Conversion, KeyboardKeyViewModel.KeyStyle.Regular));
            // Among the Lock codes, only LatinAlphabet uses CreateLockKeyBaseKey with its extra
            // true argument and the Dark style. The other Lock codes use plain CreateKeyBaseKey.
            AddKeyToLookup("Lock.LatinAlphabet", CreateLockKeyBaseKey(LockKey.LatinAlphabet, KeyboardKeyViewModel.KeyStyle.Dark));
            // Page keys for the prediction row show a symbol: their text is a space, and the
            // symbol name is set on KeySymbol.
            AddKeyToLookup("WordPrediction.NextPage", CreateWordPredicitionKeyBaseKey(WordPredictionKey.NextPage, "NextPredictions", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("WordPrediction.PreviousPage", CreateWordPredicitionKeyBaseKey(WordPredictionKey.PreviousPage, "PreviousPredictions", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Navigation.End", CreateKeyBaseKey(NavigationKey.End, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Navigation.Home", CreateKeyBaseKey(NavigationKey.Home, KeyboardKeyViewModel.KeyStyle.Regular));
            // The arrow keys and Tab show a symbol with a space as text. The other navigation keys
            // keep the invocation text.
            AddKeyToLookup("Navigation.Up", CreateKeyBaseKeyWithSymbol(NavigationKey.Up , "UpArrow", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Navigation.Down", CreateKeyBaseKeyWithSymbol(NavigationKey.Down , "DownArrow", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Navigation.Left", CreateKeyBaseKeyWithSymbol(NavigationKey.Left , "LeftArrow", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Navigation.Right", CreateKeyBaseKeyWithSymbol(NavigationKey.Right , "RightArrow", KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("Navigation.Tab", CreateKeyBaseKeyWithSymbol(NavigationKey.Tab, "Tab", KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Navigation.PageUp", CreateKeyBaseKey(NavigationKey.PageUp, KeyboardKeyViewModel.KeyStyle.Regular));
            AddKeyToLookup("Navigation.PageDown", CreateKeyBaseKey(NavigationKey.PageDown, KeyboardKeyViewModel.KeyStyle.Regular));
            // Smiley and Internet entries each type a whole string and are not added to
            // CharacterKeyList.
            AddKeyToLookup("Smiley.Smile", CreateCharacterKeyFromString(":-)"));
            AddKeyToLookup("Smiley.Frown", CreateCharacterKeyFromString(":-("));
            AddKeyToLookup("Smiley.Wink", CreateCharacterKeyFromString(";-)"));
            AddKeyToLookup("Smiley.Sad", CreateCharacterKeyFromString(":'("));
            AddKeyToLookup("Smiley.Laugh", CreateCharacterKeyFromString(":-D"));
            AddKeyToLookup("Smiley.Sceptical", CreateCharacterKeyFromString(":-/"));
            AddKeyToLookup("Smiley.Worried", CreateCharacterKeyFromString(":-S"));
            AddKeyToLookup("Smiley.Toungue", CreateCharacterKeyFromString(":-P"));
            AddKeyToLookup("Smiley.Heart", CreateCharacterKeyFromString("<3"));
            AddKeyToLookup("Smiley.Surprised", CreateCharacterKeyFromString(":o"));
            AddKeyToLookup("Internet.WwwDot", CreateCharacterKeyFromString("www."));
            AddKeyToLookup("Internet.DotCom", CreateCharacterKeyFromString(".com"));
            AddKeyToLookup("Internet.DotOrg", CreateCharacterKeyFromString(".org"));
            AddKeyToLookup("Internet.DotAm", CreateCharacterKeyFromString(".am"));
            AddKeyToLookup("Internet.DotBg", CreateCharacterKeyFromString(".bg"));
            AddKeyToLookup("Internet.DotBr", CreateCharacterKeyFromString(".br"));
            AddKeyToLookup("Internet.DotCa", CreateCharacterKeyFromString(".ca"));
            AddKeyToLookup("Internet.DotCn", CreateCharacterKeyFromString(".cn"));
            AddKeyToLookup("Internet.DotDe", CreateCharacterKeyFromString(".de"));
            AddKeyToLookup("Internet.DotDk", CreateCharacterKeyFromString(".dk"));
            AddKeyToLookup("Internet.DotEe", CreateCharacterKeyFromString(".ee"));
            AddKeyToLookup("Internet.DotEs", CreateCharacterKeyFromString(".es"));
            AddKeyToLookup("Internet.DotFi", CreateCharacterKeyFromString(".fi"));
            AddKeyToLookup("Internet.DotFr", CreateCharacterKeyFromString(".fr"));
            AddKeyToLookup("Internet.DotHr", CreateCharacterKeyFromString(".hr"));
            AddKeyToLookup("Internet.DotIr", CreateCharacterKeyFromString(".ir"));
            AddKeyToLookup("Internet.DotIs", CreateCharacterKeyFromString(".is"));
            AddKeyToLookup("Internet.DotIt", CreateCharacterKeyFromString(".it"));
            AddKeyToLookup("Internet.DotKr", CreateCharacterKeyFromString(".kr"));
            AddKeyToLookup("Internet.DotNl", CreateCharacterKeyFromString(".nl"));
            AddKeyToLookup("Internet.DotNo", CreateCharacterKeyFromString(".no"));
            AddKeyToLookup("Internet.DotPt", CreateCharacterKeyFromString(".pt"));
            AddKeyToLookup("Internet.DotRo", CreateCharacterKeyFromString(".ro"));
            AddKeyToLookup("Internet.DotRu", CreateCharacterKeyFromString(".ru"));
            AddKeyToLookup("Internet.DotSe", CreateCharacterKeyFromString(".se"));
            AddKeyToLookup("Internet.DotSi", CreateCharacterKeyFromString(".si"));
            AddKeyToLookup("Internet.DotTr", CreateCharacterKeyFromString(".tr"));
            AddKeyToLookup("Internet.DotTw", CreateCharacterKeyFromString(".tw"));
            AddKeyToLookup("Internet.DotJaCom", CreateCharacterKeyFromString(".co.jp"));
            // Takes "sch" as the unshifted string and "Sch" as the shifted one. As a string key it
            // adds nothing to CharacterKeyList.
            AddKeyToLookup("String.Sch", CreateCharacterKeyFromStringWithShiftCharacter("sch", "Sch"));
            AddKeyToLookup("String.PLN", CreateCharacterKeyFromString("zł"));
            // The space character is added to CharacterKeyList, although the key shows the "Space"
            // symbol and a space as its text.
            AddKeyToLookup("Character.Space", CreateCharacterKeyWithSymbol(' ', "Space", KeyboardKeyViewModel.KeyStyle.Dark));
            // Letter codes are capitals, and each adds both cases to CharacterKeyList, so A to Z
            // add 52 entries in lower-then-upper order.
            AddKeyToLookup("A", CreateCharacterKeyWithShiftCharacter('a', 'A'));
            AddKeyToLookup("B", CreateCharacterKeyWithShiftCharacter('b', 'B'));
            AddKeyToLookup("C", CreateCharacterKeyWithShiftCharacter('c', 'C'));
            AddKeyToLookup("D", CreateCharacterKeyWithShiftCharacter('d', 'D'));
            AddKeyToLookup("E", CreateCharacterKeyWithShiftCharacter('e', 'E'));
            AddKeyToLookup("F", CreateCharacterKeyWithShiftCharacter('f', 'F'));
            AddKeyToLookup("G", CreateCharacterKeyWithShiftCharacter('g', 'G'));
            AddKeyToLookup("H", CreateCharacterKeyWithShiftCharacter('h', 'H'));
            AddKeyToLookup("I", CreateCharacterKeyWithShiftCharacter('i', 'I'));
            AddKeyToLookup("J", CreateCharacterKeyWithShiftCharacter('j', 'J'));
            AddKeyToLookup("K", CreateCharacterKeyWithShiftCharacter('k', 'K'));
            AddKeyToLookup("L", CreateCharacterKeyWithShiftCharacter('l', 'L'));
            AddKeyToLookup("M", CreateCharacterKeyWithShiftCharacter('m', 'M'));
            AddKeyToLookup("N", CreateCharacterKeyWithShiftCharacter('n', 'N'));
            AddKeyToLookup("O", CreateCharacterKeyWithShiftCharacter('o', 'O'));
            AddKeyToLookup("P", CreateCharacterKeyWithShiftCharacter('p', 'P'));
            AddKeyToLookup("Q", CreateCharacterKeyWithShiftCharacter('q', 'Q'));
            AddKeyToLookup("R", CreateCharacterKeyWithShiftCharacter('r', 'R'));
            AddKeyToLookup("S", CreateCharacterKeyWithShiftCharacter('s', 'S'));
            AddKeyToLookup("T", CreateCharacterKeyWithShiftCharacter('t', 'T'));
            AddKeyToLookup("U", CreateCharacterKeyWithShiftCharacter('u', 'U'));
            AddKeyToLookup("V", CreateCharacterKeyWithShiftCharacter('v', 'V'));
            AddKeyToLookup("W", CreateCharacterKeyWithShiftCharacter('w', 'W'));
            AddKeyToLookup("X", CreateCharacterKeyWithShiftCharacter('x', 'X'));
            AddKeyToLookup("Y", CreateCharacterKeyWithShiftCharacter('y', 'Y'));
            AddKeyToLookup("Z", CreateCharacterKeyWithShiftCharacter('z', 'Z'));
            AddKeyToLookup(".", CreateCharacterKey('.'));
            // Digits are NumericKey keys rather than character keys, so this pass adds none of
            // them to CharacterKeyList.
            AddKeyToLookup("1", CreateKeyBaseKey(NumericKey.One, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("2", CreateKeyBaseKey(NumericKey.Two, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("3", CreateKeyBaseKey(NumericKey.Three, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("4", CreateKeyBaseKey(NumericKey.Four, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("5", CreateKeyBaseKey(NumericKey.Five, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("6", CreateKeyBaseKey(NumericKey.Six, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("7", CreateKeyBaseKey(NumericKey.Seven, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("8", CreateKeyBaseKey(NumericKey.Eight, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("9", CreateKeyBaseKey(NumericKey.Nine, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("0", CreateKeyBaseKey(NumericKey.Zero, KeyboardKeyViewModel.KeyStyle.Dark));
            AddKeyToLookup("-", CreateCharacterKey('-'));
            AddKeyToLookup("/", CreateCharacterKey('/'));
            AddKeyToLookup(":", CreateCharacterKey(':'));
            AddKeyToLookup(";", CreateCharacterKey(';'));
            AddKeyToLookup("(", CreateCharacterKey('('));
            AddKeyToLookup(")", CreateCharacterKey(')'));
            AddKeyToLookup("&", CreateCharacterKey('&'));
            AddKeyToLookup("@", CreateCharacterKey('@'));
            // The quote and backslash codes are escaped C# literals; each code is the single
            // character itself.
            AddKeyToLookup("\"", CreateCharacterKey('"'));
            AddKeyToLookup("+", CreateCharacterKey('+'));
            AddKeyToLookup("*", CreateCharacterKey('*'));
            AddKeyToLookup("%", CreateCharacterKey('%'));
            AddKeyToLookup("=", CreateCharacterKey('='));
            AddKeyToLookup("²", CreateCharacterKey('²'));
            AddKeyToLookup(",", CreateCharacterKey(','));
            AddKeyToLookup("?", CreateCharacterKey('?'));
            AddKeyToLookup("!", CreateCharacterKey('!'));
            AddKeyToLookup("#", CreateCharacterKey('#'));
            AddKeyToLookup("'", CreateCharacterKey('\''));
            AddKeyToLookup("<", CreateCharacterKey('<'));
            AddKeyToLookup(">", CreateCharacterKey('>'));
            AddKeyToLookup("€", CreateCharacterKey('€'));
            AddKeyToLookup("$", CreateCharacterKey('$'));
            AddKeyToLookup("£", CreateCharacterKey('£'));
            AddKeyToLookup("¥", CreateCharacterKey('¥'));
            AddKeyToLookup("¤", CreateCharacterKey('¤'));
            AddKeyToLookup("°", CreateCharacterKey('°'));
            AddKeyToLookup("`", CreateCharacterKey('`'));
            AddKeyToLookup("´", CreateCharacterKey('´'));
            AddKeyToLookup("½", CreateCharacterKey('½'));
            AddKeyToLookup("¡", CreateCharacterKey('¡'));
            AddKeyToLookup("¿", CreateCharacterKey('¿'));
            AddKeyToLookup("ª", CreateCharacterKey('ª'));
            AddKeyToLookup("º", CreateCharacterKey('º'));
            AddKeyToLookup("ß", CreateCharacterKey('ß'));
            // Accented letter codes are the capital form and add both cases to CharacterKeyList. ß
            // above has no shift pair and adds only itself.
            AddKeyToLookup("Ç", CreateCharacterKeyWithShiftCharacter('ç', 'Ç'));
            AddKeyToLookup("Ñ", CreateCharacterKeyWithShiftCharacter('ñ', 'Ñ'));
            AddKeyToLookup("É", CreateCharacterKeyWithShiftCharacter('é', 'É'));
            AddKeyToLookup("È", CreateCharacterKeyWithShiftCharacter('è', 'È'));
            AddKeyToLookup("Ê", CreateCharacterKeyWithShiftCharacter('ê', 'Ê'));
            AddKeyToLookup("Ü", CreateCharacterKeyWithShiftCharacter('ü', 'Ü'));
            AddKeyToLookup("Æ", CreateCharacterKeyWithShiftCharacter('æ', 'Æ'));
            AddKeyToLookup("Ø", CreateCharacterKeyWithShiftCharacter('ø', 'Ø'));
            AddKeyToLookup("Œ", CreateCharacterKeyWithShiftCharacter('œ', 'Œ'));
            AddKeyToLookup("Å", CreateCharacterKeyWithShiftCharacter('å', 'Å'));
            AddKeyToLookup("Ä", CreateCharacterKeyWithShiftCharacter('ä', 'Ä'));
            AddKeyToLookup("Ö", CreateCharacterKeyWithShiftCharacter('ö', 'Ö'));
            AddKeyToLookup("Á", CreateCharacterKeyWithShiftCharacter('á', 'Á'));
            AddKeyToLookup("Ý", CreateCharacterKeyWithShiftCharacter('ý', 'Ý'));
            AddKeyToLookup("Ú", CreateCharacterKeyWithShiftCharacter('ú', 'Ú'));
            AddKeyToLookup("Í", CreateCharacterKeyWithShiftCharacter('í', 'Í'));
            AddKeyToLookup("Ó", CreateCharacterKeyWithShiftCharacter('ó', 'Ó'));
            AddKeyToLookup("§", CreateCharacterKey('§'));
            AddKeyToLookup("«", CreateCharacterKey('«'));
            AddKeyToLookup("»", CreateCharacterKey('»'));
            AddKeyToLookup("[", CreateCharacterKey('['));
            AddKeyToLookup("]", CreateCharacterKey(']'));
            AddKeyToLookup("{", CreateCharacterKey('{'));
            AddKeyToLookup("}", CreateCharacterKey('}'));
            AddKeyToLookup("|", CreateCharacterKey('|'));
            AddKeyToLookup("_", CreateCharacterKey('_'));
            AddKeyToLookup("\\", CreateCharacterKey('\\'));
            AddKeyToLookup("^", CreateCharacterKey('^'));
            AddKeyToLookup("~", CreateCharacterKey('~'));
            AddKeyToLookup("¨", CreateCharacterKey('¨'));
            // Full-width punctuation gets codes of its own, separate from ASCII entries such as
            // "?" versus "？", and each is a single-character key.
            AddKeyToLookup("・", CreateCharacterKey('・'));
            AddKeyToLookup("。", CreateCharacterKey('。'));
            AddKeyToLookup("？", CreateCharacterKey('？'));
            AddKeyToLookup("！", CreateCharacterKey('！'));
            AddKeyToLookup("；", CreateCharacterKey('；'));
            AddKeyToLookup("：", CreateCharacterKey('：'));
            AddKeyToLookup("（", CreateCharacterKey('（'));
            AddKeyToLookup("）", CreateCharacterKey('）'));
            AddKeyToLookup("［", CreateCharacterKey('［'));
            AddKeyToLookup("］", CreateCharacterKey('］'));
            AddKeyToLookup("「", CreateCharacterKey('「'));
            AddKeyToLookup("」", CreateCharacterKey('」'));
            AddKeyToLookup("ー", CreateCharacterKey('ー'));
            AddKeyToLookup("～", CreateCharacterKey('～'));
            AddKeyToLookup("、", CreateCharacterKey('、'));
            AddKeyToLookup("，", CreateCharacterKey('，'));
            AddKeyToLookup("『", CreateCharacterKey('『'));
            AddKeyToLookup("』", CreateCharacterKey('』'));
        }

        /// <summary>
        /// Adds exactly six codes, Prediction0 through Prediction5; the loop bound alone sets the
        /// number of prediction slots.
        /// </summary>
        private void PopulateLookupTableWithWordPredictionValues()
        {
            for (int i = 0; i < 6; i++)
            {
                // Each slot gets its own factory, and every invocation returns a new
                // WordPredictionKeyViewModel.
                AddKeyToLookup("Prediction" + i, CreateWordPredictionKey());
            }
        }

        /// <summary>
        /// Keeps the first factory for each code. A null or empty code is dropped without a log
        /// entry, and a repeated code is logged at Info and dropped, so this method can never
        /// replace an entry. For example, if the user file maps "A", the later default for "A" is
        /// logged and ignored, and "A" keeps the user factory.
        /// </summary>
        private void AddKeyToLookup(string key, Func<string, KeyboardKeyViewModel> keyViewModel)
        {
            if (string.IsNullOrEmpty(key))
                return;
            
            if (_keyLookupTable.ContainsKey(key))
            {
                Log.Info(string.Format(CultureInfo.InvariantCulture, "Key {0} already added to KeyTableProvider", key));
                return;
            }

            _keyLookupTable.Add(key, keyViewModel);
        }

        /// <summary>
        /// Called inside each factory, so every key view model gets its own activator and no two
        /// keys share a timer. ActivatorSelector receives the settings store, a TriggerActivator
        /// over the switch trigger, and a TimerDelayedActivator given a new TimestampedTimer, the
        /// settings store and the coordinate provider.
        /// </summary>
        private IActivationController CreateActivator()
        {
            return new ActivatorSelector(_settingsStore, new TriggerActivator(_switchTrigger), new TimerDelayedActivator(new TimestampedTimer(), _settingsStore, _coordinateProvider));
        }

        /// <summary>
        /// Factory for a key that shows a symbol. It ignores the invocation text, passes a single
        /// space as text, and sets KeySymbol after construction.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateKeyBaseKey(KeyBase keyBase, string keySymbol, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, " ", keyBase, keyStyle, _soundPlayerWrapper, _settingsStore) { KeySymbol = keySymbol };
        }

        /// <summary>
        /// Sticky overload without a symbol. It passes the invocation text and the
        /// System.Windows.Input key for the modifier, and is typed to return the sticky view model
        /// itself.
        /// </summary>
        private Func<string, KeyboardStickyKeyViewModel> CreateStickyKeyBaseKey(KeyBase keyBase, Key dotNetKey, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            return keyText => new KeyboardStickyKeyViewModel(CreateActivator(), _currentWordViewModel, keyText, keyBase, dotNetKey, keyStyle, _soundPlayerWrapper, _settingsStore);
        }

        /// <summary>
        /// Same as the overload above, but it shows a symbol with a space as text, and its declared
        /// return type is the base view model.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateStickyKeyBaseKey(KeyBase keyBase, Key dotNetKey, string keySymbol, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            return keyText => new KeyboardStickyKeyViewModel(CreateActivator(), _currentWordViewModel, " ", keyBase, dotNetKey, keyStyle, _soundPlayerWrapper, _settingsStore) { KeySymbol = keySymbol };
        }

        /// <summary>
        /// Keeps the invocation text and calls the constructor overload that takes a LockKey
        /// followed by true.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateLockKeyBaseKey(LockKey lockKey, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, keyText, lockKey, true, keyStyle, _soundPlayerWrapper, _settingsStore);
        }

        /// <summary>
        /// Same body as CreateKeyBaseKeyWithSymbol: space as text and KeySymbol set. It is used
        /// only for the prediction page keys.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateWordPredicitionKeyBaseKey(KeyBase wordPredictionKey, string keySymbol, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, " ", wordPredictionKey, keyStyle, _soundPlayerWrapper, _settingsStore) { KeySymbol = keySymbol };
        }

        /// <summary>
        /// Hands the invocation text to the view model unchanged, so the text the caller passes
        /// decides the key text.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateKeyBaseKey(KeyBase keyBase, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, keyText, keyBase, keyStyle, _soundPlayerWrapper, _settingsStore);
        }

        /// <summary>
        /// Ignores the invocation text: it passes a space and sets the given symbol on KeySymbol.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateKeyBaseKeyWithSymbol(KeyBase keyBase, string keySymbol, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, " ", keyBase, keyStyle, _soundPlayerWrapper, _settingsStore) { KeySymbol = keySymbol };
        }

        /// <summary>
        /// Adds the character to CharacterKeyList once, when the factory is made. Each invocation
        /// then builds a key with a space as text and the given symbol.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateCharacterKeyWithSymbol(char character, string keySymbol, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            _characterKeyList.Add(character);

            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, " ", new CharacterKey(character), keyStyle, _soundPlayerWrapper, _settingsStore) { KeySymbol = keySymbol };
        }

        /// <summary>
        /// Adds the character once per call to this helper, not per invocation, and always uses the
        /// Regular style with the invocation text.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateCharacterKey(char character)
        {
            _characterKeyList.Add(character);

            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, keyText, new CharacterKey(character), KeyboardKeyViewModel.KeyStyle.Regular, _soundPlayerWrapper, _settingsStore);
        }

        /// <summary>
        /// Adds both characters, unshifted first and then shifted, and builds each key from a
        /// CharacterKey holding that pair.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateCharacterKeyWithShiftCharacter(char characterOne, char characterTwo)
        {
            _characterKeyList.Add(characterOne);
            _characterKeyList.Add(characterTwo);

            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, keyText, new CharacterKey(characterOne, characterTwo), KeyboardKeyViewModel.KeyStyle.Regular, _soundPlayerWrapper, _settingsStore);
        }

        /// <summary>
        /// String keys never touch CharacterKeyList. UnknownKey also calls this helper with an
        /// empty string.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateCharacterKeyFromString(string s)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, keyText, new CharacterKey(s), KeyboardKeyViewModel.KeyStyle.Regular, _soundPlayerWrapper, _settingsStore);
        }

        /// <summary>
        /// Like CreateCharacterKeyFromString, but with separate strings for unshifted and shifted
        /// input; nothing is added to CharacterKeyList.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateCharacterKeyFromStringWithShiftCharacter(string stringLowercase, string stringUppercase)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, keyText, new CharacterKey(stringLowercase, stringUppercase), KeyboardKeyViewModel.KeyStyle.Regular, _soundPlayerWrapper, _settingsStore);
        }

        /// <summary>
        /// Regular style with the extra true argument, keeping the invocation text.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateShortcutCommandKey(ShortcutCommandKey shortcutCommandKey)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, keyText, shortcutCommandKey, true, KeyboardKeyViewModel.KeyStyle.Regular, _soundPlayerWrapper, _settingsStore);
        }

        /// <summary>
        /// Ignores the invocation text: it passes a space and the extra true argument, and sets
        /// KeySymbol after construction.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateActionsCommandKey(ActionsKey actionsKey, string keySymbol, KeyboardKeyViewModel.KeyStyle keyStyle)
        {
            return keyText => new KeyboardKeyViewModel(CreateActivator(), _currentWordViewModel, " ", actionsKey, true, keyStyle, _soundPlayerWrapper, _settingsStore) { KeySymbol = keySymbol };
        }

        /// <summary>
        /// Ignores the invocation text and builds a WordPredictionKeyViewModel in Regular style
        /// with no text argument; the returned Func is typed to the base view model.
        /// </summary>
        private Func<string, KeyboardKeyViewModel> CreateWordPredictionKey()
        {
            return keyText => new WordPredictionKeyViewModel(CreateActivator(), _currentWordViewModel, KeyboardKeyViewModel.KeyStyle.Regular, _soundPlayerWrapper, _settingsStore);
        }
    }
}
