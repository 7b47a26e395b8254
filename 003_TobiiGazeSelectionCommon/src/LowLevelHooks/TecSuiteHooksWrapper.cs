/*
 * Implements ILowLevelHooksWrapper by forwarding every call and event to the mouse hook, the
 * keyboard hook, and the mouse-movement and keyboard-typing controllers passed to the constructor.
 * The wrapper keeps no state of its own beyond those four references. Each event uses custom add
 * and remove accessors, so handlers are attached directly to the underlying source and the wrapper
 * holds no handler list. Pausing and resuming notifications always acts on both hooks together.
 */
using System;
using System.Windows.Input;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.Utilities.Keyboard;
using ZalreRia.SharedComponents.Utilities.Mouse;

namespace Tobii.GazeSelection.Common.LowLevelHooks
{
    public class TecSuiteHooksWrapper : ILowLevelHooksWrapper
    {
        #region Constructor
        /// <summary>
        /// All four dependencies are stored as given and used without null checks, so each must be
        /// supplied for its forwarded members to work.
        /// </summary>
        public TecSuiteHooksWrapper(ILowLevelMouseHook lowLevelMouseHook,
            ILowLevelKeyboardHook lowLevelKeyboardHook,
            MouseMovementController mouseMovementController,
            KeyboardTypingController keyboardTypingController)
        {
            _lowLevelMouseHook = lowLevelMouseHook;
            _lowLevelKeyboardHook = lowLevelKeyboardHook;
            _mouseMovementController = mouseMovementController;
            _keyboardTypingController = keyboardTypingController;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adding and removing go straight to the hook's event, so a handler must be removed
        /// through this same event to be detached.
        /// </summary>
        public event EventHandler<LowLevelMouseEventArgs> MouseMoved
        {
            add { _lowLevelMouseHook.MouseMoved += value; }
            remove { _lowLevelMouseHook.MouseMoved -= value; }
        }

        public event EventHandler<LowLevelMouseEventArgs> MouseDown
        {
            add { _lowLevelMouseHook.MouseDown += value; }
            remove { _lowLevelMouseHook.MouseDown -= value; }
        }
        

        public event EventHandler<LowLevelMouseEventArgs> MouseUp
        {
            add { _lowLevelMouseHook.MouseUp += value;}
            remove { _lowLevelMouseHook.MouseUp -= value; }
        }

        /// <summary>
        /// Exposed as the mouse override change, but it is backed by the movement controller's
        /// MouseMovementChanged event rather than by the mouse hook.
        /// </summary>
        public event EventHandler<MouseMovementEventArgs> MouseOverrideActiveChanged
        {
            add { _mouseMovementController.MouseMovementChanged += value; }
            remove { _mouseMovementController.MouseMovementChanged -= value; }
        }

        /// <summary>
        /// Backed by the typing controller's KeyboardTypingChanged event, not by the keyboard hook.
        /// </summary>
        public event EventHandler<KeyboardTypingEventArgs> KeyboardOverrideActiveChanged
        {
            add { _keyboardTypingController.KeyboardTypingChanged += value; }
            remove { _keyboardTypingController.KeyboardTypingChanged -= value; }
        }

        /// <summary>
        /// Backed by the keyboard hook's KeyChanged event, so it reports key changes under this
        /// wrapper's name.
        /// </summary>
        public event EventHandler<LowLevelKeyboardEventArgs> KeyboardKeyPressed
        {
            add { _lowLevelKeyboardHook.KeyChanged += value; }
            remove { _lowLevelKeyboardHook.KeyChanged -= value; }
        }

        /// <summary>
        /// True resumes and false pauses. Either way the mouse hook is handled before the keyboard
        /// hook, and the two stay in the same state.
        /// </summary>
        public void EnableHookNotifications(bool enable)
        {
            if (enable)
            {
                _lowLevelMouseHook.ResumeHook();
                _lowLevelKeyboardHook.ResumeHook();
            }
            else
            {
                _lowLevelMouseHook.PauseHook();
                _lowLevelKeyboardHook.PauseHook();
            }
        }

        /// <summary>
        /// This overload passes the caller's choice on whether the next hook is called. The
        /// overload below leaves that choice to the hook's own handling.
        /// </summary>
        public void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, bool shouldCallNextHook, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            _lowLevelKeyboardHook.RegisterKeyEventHandler(key, keyMessage, shouldCallNextHook, eventHandler);
        }

        public void RegisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            _lowLevelKeyboardHook.RegisterKeyEventHandler(key, keyMessage, eventHandler);
        }

        public void UnregisterKeyEventHandler(Key key, KeyMessage keyMessage, EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            _lowLevelKeyboardHook.UnregisterKeyEventHandler(key, keyMessage, eventHandler);
        }

        public void RegisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            _lowLevelKeyboardHook.RegisterKeyboardActivityEventHandler(eventHandler);
        }

        public void UnregisterKeyboardActivityEventHandler(EventHandler<LowLevelKeyboardEventArgs> eventHandler)
        {
            _lowLevelKeyboardHook.UnregisterKeyboardActivityEventHandler(eventHandler);
        }

        /// <summary>
        /// Goes through the extension method, which registers the curator's ShouldClickBeConsumed
        /// method as the predicate, with the curator itself as the key.
        /// </summary>
        public void RegisterClickConsumeCurator(IMouseHookClickConsumeCurator clickConsumer)
        {
            _lowLevelMouseHook.RegisterClickConsumeCurator(clickConsumer);
        }

        /// <summary>
        /// Removal uses the curator as the key, matching how RegisterClickConsumeCurator registered
        /// it.
        /// </summary>
        public void UnregisterClickConsumeCurator(IMouseHookClickConsumeCurator clickConsumer)
        {
            _lowLevelMouseHook.UnregisterClickConsumer(clickConsumer);
        }

        /// <summary>
        /// Removes whatever consumer was registered under the given object, which need not be a
        /// curator.
        /// </summary>
        public void UnregisterClickConsumer(object requestSource)
        {
            _lowLevelMouseHook.UnregisterClickConsumer(requestSource);
        }
        #endregion

        #region Private Data

        private readonly ILowLevelMouseHook _lowLevelMouseHook;
        private readonly ILowLevelKeyboardHook _lowLevelKeyboardHook;
        private readonly MouseMovementController _mouseMovementController;
        private readonly KeyboardTypingController _keyboardTypingController;

        #endregion
    }
}
