/*
 * A sticky key, such as a modifier, whose pressed state follows key events relayed by a keyboard
 * view model, and which sends its own release when those events call for it. The base class
 * toggles the key on gaze activation. This class handles KeyCodeFromKeyboardModel once
 * RegisterKeyboardViewModel has subscribed it, and it matches events to its key by DotNetKey.
 */
using System.Windows.Input;
using ZalreRia.SharedComponents.Utilities;
using Tobii.GazeSelection.Common;
using Tobii.GazeSelection.Common.Keyboard;
using Tobii.GazeSelection.Common.Settings;
using Tobii.GazeSelection.Keyboard.Model;

namespace Tobii.GazeSelection.Keyboard.ViewModels
{
    public class KeyboardStickyKeyViewModel : KeyboardKeyViewModel
    {
        private bool _releaseOnNextKeyDown;
        private bool _keyboardViewModelIsRegistered;

        internal KeyboardStickyKeyViewModel(IActivationController activator, CurrentWordViewModel currentWord, string keyText,
                                     KeyBase key, Key dotNetKey, KeyStyle keyStyle,
                                     ISoundPlayerWrapper soundPlayerWrapper, ISettingsStore settingsStore)
            : base(activator, currentWord, keyText, key, true, keyStyle, soundPlayerWrapper, settingsStore)
        {
            DotNetKey = dotNetKey;
        }

        public Key DotNetKey { get; private set; }

        public void RegisterKeyboardViewModel(IKeyboardViewModel keyboardViewModel)
        {
            // This guard stops a double subscription that would handle each key event twice; it
            // is reset on unregistering, so registering again subscribes again.
            if (!_keyboardViewModelIsRegistered)
            {
                _keyboardViewModelIsRegistered = true;
                keyboardViewModel.KeyCodeFromKeyboardModel += KeyboardViewModelOnKeyCodeFromKeyboardModel;
            }
        }

        public void UnregisterKeyboardViewModel(IKeyboardViewModel keyboardViewModel)
        {
            keyboardViewModel.KeyCodeFromKeyboardModel -= KeyboardViewModelOnKeyCodeFromKeyboardModel;
            _keyboardViewModelIsRegistered = false;
        }

        private void KeyboardViewModelOnKeyCodeFromKeyboardModel(object sender, KeyCodeSentEventArgs e)
        {
            // The base constructor is always called with isSticky true here, so this check passes
            // for instances of this class.
            if (!IsSticky)
            {
                return;
            }

            if (e.Key == DotNetKey)
            {
                // Only events for this key change its pressed state, and other keys' events leave
                // it as it is.
                Key.IsPressed = e.KeyEvent == KeyMessage.KeyDown;
            }

            if (!Key.IsPressed)
            {
                return;
            }

            // When sticky keys should be released, a key down only arms the release and the next
            // event sends it. For example, another key's key down arms it, and that key's key up
            // releases this key. Otherwise, only this key's own key up releases it.
            if (e.ShouldReleaseStickyKeys)
            {
                if (e.KeyEvent == KeyMessage.KeyUp || _releaseOnNextKeyDown)
                {
                    OnKeyPressSent(new KeyPressSentEventArgs(Key.Release()));
                    _releaseOnNextKeyDown = false;
                }
                else if (e.KeyEvent == KeyMessage.KeyDown)
                {
                    _releaseOnNextKeyDown = true;
                }
            }
            else
            {
                if (e.Key == DotNetKey && e.KeyEvent == KeyMessage.KeyUp)
                {
                    OnKeyPressSent(new KeyPressSentEventArgs(Key.Release()));
                }
            }
        }
    }
}
