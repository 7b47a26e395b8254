/*
 * A view model for one on-screen key selected by gaze. It holds which kind of key it wraps (a
 * plain key, a character, a shortcut command or an actions key, with each unused slot filled by a
 * shared placeholder) and flags for sticky, locking, shortcut, actions and prediction behaviour.
 * Entering the key registers KeyCommand with the activation controller, and leaving unregisters
 * it. When the activation fires, the key animates, may play a sound, builds a key press sequence,
 * raises KeyPressSent and then updates the shared current-word view model. The wrapped key's
 * pressed state reaches the view through a weak event listener, and KeyboardViewModel must be
 * assigned after construction for shift handling and the current-word display.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ZalreRia.SharedComponents.Logging;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard.Model;

namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public class KeyboardKeyViewModel : ViewModelBase, IWeakEventListener
    {
        /// <summary>
        /// Enum.GetName turns the chosen member into StyleName, so renaming a member changes the
        /// style string the view receives.
        /// </summary>
        internal enum KeyStyle
        {
            Regular,
            Dark
        }

        private readonly ISettingsStore _settingsStore;
        private readonly ISoundPlayerWrapper _soundPlayerWrapper;
        private readonly IActivationController _activator;
        private KeyBase _key;
        private bool _activateAnimation;
        private bool _showCurrentWord;
        private string _keyText;
        private double _height;
        
        /// <summary>
        /// These shared instances mark an unused key slot, and the rest of the class tests for them
        /// with ==, so callers must pass these exact objects, never new empty ones.
        /// </summary>
        internal static readonly CharacterKey NoCharacterKey = new CharacterKey('\0');
        internal static readonly ShortcutCommandKey NoShortcutCommandKey = new ShortcutCommandKey();
        internal static readonly ActionsKey NoActionsKey = new ActionsKey();

        public event EventHandler<KeyPressSentEventArgs> KeyPressSent;

        /// <summary>
        /// A plain key with no flags, so its press comes from KeyPressFactory for Key.
        /// </summary>
        internal KeyboardKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, string keyText, KeyBase key, KeyStyle keyStyle, ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : this(activator, currentWord, key, NoCharacterKey, NoShortcutCommandKey, NoActionsKey, keyText, false, false, false, false, false, keyStyle, soundPlayerWrapper, settingsStore)
        {
        }

        /// <summary>
        /// A character key: Key is KeyBase.NoKey and the press comes from the character's own
        /// sequence, with shift applied.
        /// </summary>
        internal KeyboardKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, string keyText, CharacterKey characterKey, KeyStyle keyStyle, ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : this(activator, currentWord, KeyBase.NoKey, characterKey, NoShortcutCommandKey, NoActionsKey, keyText, false, false, false, false, false, keyStyle, soundPlayerWrapper, settingsStore)
        {
        }

        /// <summary>
        /// A sticky key sends a single toggle of Key instead of a full press sequence.
        /// </summary>
        internal KeyboardKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, string keyText, KeyBase key, bool isSticky, KeyStyle keyStyle, ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : this(activator, currentWord, key, NoCharacterKey, NoShortcutCommandKey, NoActionsKey, keyText, isSticky, false, false, false, false, keyStyle, soundPlayerWrapper, settingsStore)
        {
        }

        internal KeyboardKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, string keyText, LockKey key, bool isLocking, KeyStyle keyStyle, ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : this(activator, currentWord, key, NoCharacterKey, NoShortcutCommandKey, NoActionsKey, keyText, false, isLocking, false, false, false, keyStyle, soundPlayerWrapper, settingsStore)
        {
        }

        /// <summary>
        /// Like the lock key overload, this one sets only the locking flag; IsPrediction can be set
        /// only through the full constructor.
        /// </summary>
        internal KeyboardKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, string keyText, WordPredictionKey key, bool isLocking, KeyStyle keyStyle, ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : this(activator, currentWord, key, NoCharacterKey, NoShortcutCommandKey, NoActionsKey, keyText, false, isLocking, false, false, false, keyStyle, soundPlayerWrapper, settingsStore)
        {
        }

        internal KeyboardKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, string keyText, ShortcutCommandKey shortcutCommandKey, bool isShortcut, KeyStyle keyStyle, ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : this(activator, currentWord, KeyBase.NoKey, NoCharacterKey, shortcutCommandKey, NoActionsKey, keyText, false, false, isShortcut, false, false, keyStyle, soundPlayerWrapper, settingsStore)
        {
        }

        internal KeyboardKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, string keyText, ActionsKey actionsKey, bool isActions, KeyStyle keyStyle, ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : this(activator, currentWord, KeyBase.NoKey, NoCharacterKey, NoShortcutCommandKey, actionsKey, keyText, false, false, false, isActions, false, keyStyle, soundPlayerWrapper, settingsStore)
        {
        }

        internal KeyboardKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, KeyBase key, CharacterKey characterKey, ShortcutCommandKey shortcutCommandKey, ActionsKey actionsKey, string keyText, bool isSticky,
                             bool isLocking, bool isShortcut, bool isActions, bool isPrediction, KeyStyle keyStyle, 
                             ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
        {
            Key = key;
            CharacterKey = characterKey;
            ShortcutCommandKey = shortcutCommandKey;
            ActionsKey = actionsKey;
            IsSticky = isSticky;
            IsLocking = isLocking;
            IsShortcut = isShortcut;
            IsActions = isActions;
            IsPrediction = isPrediction;
            // _activator must be assigned before KeyText, because the KeyText setter calls it when
            // the text is empty.
            _activator = activator;
            KeyText = keyText;
            CurrentWord = currentWord;
            _soundPlayerWrapper = soundPlayerWrapper;
            _settingsStore = settingsStore;
            KeyCommand = new DelegateCommand(OnKeyPressSent);
            // The enter command picks its activation mode here from the flags set above, so the
            // flags must be assigned before this line.
            EnterCommand = GetEnterCommand();
            LeaveCommand = GetLeaveCommand();

            StyleName = Enum.GetName(typeof(KeyStyle), keyStyle);
        }

        public CurrentWordViewModel CurrentWord { get; set; }
        public string StyleName { get; set; }

        public string KeyText
        {
            get { return _keyText; }
            set
            {
                // Null or empty text cancels any pending activation, so a blank key cannot fire.
                _keyText = value;

                if (string.IsNullOrEmpty(_keyText))
                {
                    _activator.UnregisterActivation();
                }

                NotifyPropertyChanged(() => KeyText);
                NotifyPropertyChanged(() => KeyTextToDisplay);
            }
        }

        public string KeyTextToDisplay
        {
            get { 
                // Keeps only the last 20 characters behind "...": for example, 25 characters show
                // "..." plus characters 6 to 25. The text must not be null, or reading Length
                // throws.
                if (_keyText.Length <= 20)
                    return _keyText;

                string substring = _keyText.Substring(_keyText.Length - 20);
                return "..." + substring; 
            }
        }

        public CharacterKey CharacterKey { get; internal set; }
        
        public ShortcutCommandKey ShortcutCommandKey { get; internal set; }

        public ActionsKey ActionsKey {get; internal set; }
        
        public KeyBase Key
        {
            get
            {
                return _key;
            }
            set
            {
                // Detaches from the previous key before attaching to the new one, so a replaced
                // key's pressed changes no longer reach this view model. The null check covers
                // only the first assignment.
                if (_key != null)
                {
                    IsPressedChangedWeakEventManager.RemoveListener(_key, this);
                }
                _key = value;
                IsPressedChangedWeakEventManager.AddListener(_key, this);

                // IsPressed now reads from the new key, so the view is told to refresh it.
                NotifyPropertyChanged(() => IsPressed);
            }
        }

        public ICommand KeyCommand { get; set; }
        
        public ICommand EnterCommand { get; set; }
        
        public ICommand LeaveCommand { get; set; }
        
        public string KeySymbol { get; set; }

        public bool ActivateAnimation
        {
            get { return _activateAnimation; }
            private set
            {
                _activateAnimation = value;
                NotifyPropertyChanged(() => ActivateAnimation);
            }
        }

        /// <summary>
        /// Reads straight from Key, which must have been set. Every constructor sets it, if only to
        /// a placeholder.
        /// </summary>
        public bool IsPressed { get { return Key.IsPressed; } }
        
        public bool IsSticky { get; private set; }

        public bool IsLocking { get; private set; }

        public bool IsShortcut { get; private set; }

        public bool IsPrediction { get; private set; }

        public bool IsActions { get; private set; }

        public IKeyboardViewModel KeyboardViewModel { get; set; }

        public bool ShowCurrentWord
        {
            // Becomes true only after the enter command sets the flag, a keyboard view model is
            // attached and that model has on-key output turned on. The setter also signals
            // CurrentWord so the view rebinds the shown word.
            get { return KeyboardViewModel != null && KeyboardViewModel.OnKeyOutputVisible && _showCurrentWord; }
            set
            {
                _showCurrentWord = value;
                NotifyPropertyChanged(() => ShowCurrentWord);
                NotifyPropertyChanged(() => CurrentWord);
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
                NotifyPropertyChanged(() => Height);
            }
        }

        /// <summary>
        /// Returns the first non-blank of the text, the symbol, the character and the key. For
        /// example, a key with blank text, no symbol and the character 'a' returns
        /// CharacterKey.ToString().
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrWhiteSpace(KeyText)) 
            {
                return KeyText;
            }

            if (!String.IsNullOrWhiteSpace(KeySymbol)) 
            {
                return KeySymbol;
            }

            if (CharacterKey != NoCharacterKey && !String.IsNullOrWhiteSpace(CharacterKey.ToString())) 
            {
                return CharacterKey.ToString();
            }

            if (Key != KeyBase.NoKey)
            { 
                return Key.ToString();
            }

            return this.GetType().Name;
        }
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only pressed-state changes from the wrapped key are handled. Any other manager gets
            // false.
            if (managerType == typeof(IsPressedChangedWeakEventManager))
            {
                KeyOnIsPressedChanged(sender, (IsPressedChangedEventArgs)e);
            }
            else
            {
                return false;
            }

            return true;
        }

        protected void TriggerAnimation()
        {
            // Setting the flag to true and then to false gives the view one pulse per press and
            // leaves the flag false between presses.
            ActivateAnimation = true;
            ActivateAnimation = false;
        }

        protected void OnKeyPressSent(KeyPressSentEventArgs keyPressSentEventArgs)
        {
            // Copying the handler first means a listener that unsubscribes between the null check
            // and the call cannot cause a null invocation.
            var handler = KeyPressSent;
            if (handler != null)
            {
                handler(this, keyPressSentEventArgs);
            }
        }

        /// <summary>
        /// The order matters. Building the arguments may already raise a separate shift release
        /// event, then the key's own press is raised, and only then is the current word updated.
        /// </summary>
        private void OnKeyPressSent()
        {
            TriggerAnimation();
            PlayKeySound();

            KeyPressSentEventArgs keyPressSentEventArgs = CreatKeyPressSentEventArgs();
            
            OnKeyPressSent(keyPressSentEventArgs);
            UpdateCurrentWord();
        }

        private void PlayKeySound()
        {
            // Sound plays only when the keyboard sound setting is on and a player was supplied.
            // The settings store itself must not be null.
            if (_settingsStore.GetValueOrDefault(GazeSelectionSettings.KeyboardSound) && _soundPlayerWrapper != null)
            {
                _soundPlayerWrapper.Play();
            }
        }

        private KeyPressSentEventArgs CreatKeyPressSentEventArgs()
        {
            // The placeholder check decides between a character press (with shift handling) and a
            // key, shortcut or actions press.
            KeyPressSentEventArgs keyPressSentEventArgs = CharacterKey == NoCharacterKey
                                                              ? GetKeyPressEventArgs()
                                                              : GetCharacterKeyPressEventArgs();

            // Prediction and numeric keys report their whole KeyText as the character, so a
            // predicted word is passed on as one string.
            if (IsPrediction || Key is NumericKey)
            {
                keyPressSentEventArgs.Character = KeyText;
            }

            return keyPressSentEventArgs;
        }

        private void UpdateCurrentWord()
        {

            // The cases are checked in order, and the first match wins. Character keys carry
            // KeyBase.NoKey here, so they pass through the scan code tests.
            if (Key.HasSameScanCode(EditingKey.Backspace))
            {
                CurrentWord.EraseOneCharacter();
                return;
            }

            // Shift changes nothing in the word; it only affects the next character's case.
            if (Key.HasSameScanCode(ModifierKey.Shift))
            {
                return;
            }

            if (Key is NumericKey)
            {
                CurrentWord.AddCharacter(KeyText);
                return;
            }

            // Choosing a prediction, or the actions key that deletes a word, starts a new current
            // word.
            if (IsPrediction)
            {
                CurrentWord.ClearWord();
                return;
            }

            if (IsActions && ActionsKey == ActionsKey.BackspaceWord)
            {
                CurrentWord.ClearWord();
                return;
            }

            // Other non-character keys append an empty string instead of leaving the word
            // untouched.
            if (CharacterKey == NoCharacterKey)
            {
                CurrentWord.AddCharacter(string.Empty);
                return;
            }

            // For example, 'a' typed while shift is pressed adds CharacterUppercase. Without an
            // attached keyboard view model, the lowercase form is always used.
            string character = KeyboardViewModel != null && KeyboardViewModel.IsShiftPressed ? CharacterKey.CharacterUppercase : CharacterKey.Character;
            CurrentWord.AddCharacter(character);
        }

        private KeyPressSentEventArgs GetCharacterKeyPressEventArgs()
        {
            // A missing keyboard view model is only logged, and shift is then treated as not
            // pressed.
            if (KeyboardViewModel == null)
                Log.Warn("KeyboardViewModel in KeyboardKeyViewModel is null");

            bool shiftPressed = KeyboardViewModel != null && KeyboardViewModel.IsShiftPressed;
            KeyPressSentEventArgs keyPressSentEventArgs = new KeyPressSentEventArgs((shiftPressed ? CharacterKey.GetUppercaseKeyPressSequence() : CharacterKey.GetKeyPressSequence()));
            if (CharacterKey != NoCharacterKey)
            {
                keyPressSentEventArgs.Character = shiftPressed ? CharacterKey.CharacterUppercase : CharacterKey.Character;
            }

            if (shiftPressed)
            {
                // The shift release is raised as its own event before the caller raises the
                // character's press, so listeners receive the release first.
                OnKeyPressSent(new KeyPressSentEventArgs(ModifierKey.Shift.Release()));
            }

            return keyPressSentEventArgs;
        }

        private KeyPressSentEventArgs GetKeyPressEventArgs()
        {
            KeyPress[] keyPressSequence;
            
            // Precedence is sticky or locking, then shortcut, then actions, then the plain key. A
            // sticky or locking key sends one toggle instead of a full press.
            if (IsSticky || IsLocking)
            {
                keyPressSequence = new [] { Key.Toggle() };
            }
            else if (IsShortcut)
            {
                keyPressSequence = KeyPressFactory.ToKeyPressSequence(ShortcutCommandKey);
            }
            else if (IsActions)
            {
                keyPressSequence = KeyPressFactory.ToKeyPressSequence(ActionsKey);
            }
            else
            {
                keyPressSequence = KeyPressFactory.ToKeyPressSequence(Key);
            }

            return new KeyPressSentEventArgs(keyPressSequence);
        }

        private void KeyOnIsPressedChanged(object sender, IsPressedChangedEventArgs e)
        {
            NotifyPropertyChanged(() => IsPressed);
        }

        /// <summary>
        /// The activation is registered with (false, false) for sticky and locking keys, (false,
        /// true) for prediction keys and (true, false) for all others. Each mode also shows the
        /// current word.
        /// </summary>
        private DelegateCommand GetEnterCommand()
        {
            if (IsSticky || IsLocking)
            {
                return new DelegateCommand(() =>
                {
                    _activator.RegisterForActivation(() => KeyCommand.Execute(null), false, false);
                    ShowCurrentWord = true;
                });
            }

            if (IsPrediction)
            {
                return new DelegateCommand(() =>
                {
                    _activator.RegisterForActivation(() => KeyCommand.Execute(null), false, true);
                    ShowCurrentWord = true;
                });
            }
            
            return new DelegateCommand(() =>
                {
                    _activator.RegisterForActivation(() => KeyCommand.Execute(null), true, false);
                    ShowCurrentWord = true;
                });
        }

        private DelegateCommand GetLeaveCommand()
        {
            // Leaving cancels any pending activation and hides the current word.
            return new DelegateCommand(() =>
                {
                    _activator.UnregisterActivation();
                    ShowCurrentWord = false;
                });
        }
    }
}
