/*
 * Chooses how a snap-or-close drag is simulated: touch input when exactly one screen is reported,
 * mouse input otherwise. Both input objects are built once in the constructor over the same
 * display-area provider. The choice is made again on every read of SnapOrCloseAppInputMethod, so
 * the screen count at that moment decides.
 */
using System.ComponentModel.Composition;
using Tobii.GazeSelection.Common.DisplayAreaHandling;
using System;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.Tasks.OverlayTasks.SnapOrCloseApp
{
    public class SnapOrCloseAppInputProvider : DisposableBase, ISnapOrCloseAppInputProvider
    {
        private readonly IScreen _screen;
        
        private readonly ISnapOrCloseAppInput _mouseInput;
        private readonly SnapOrCloseAppTouchInput _touchInput;

        /// <summary>
        /// The public constructor uses ScreenWrapper, and the internal one accepts any IScreen.
        /// </summary>
        public SnapOrCloseAppInputProvider(IDisplayAreaProvider displayAreaProvider) : this(new ScreenWrapper(), displayAreaProvider) { }

        internal SnapOrCloseAppInputProvider(IScreen screen, IDisplayAreaProvider displayAreaProvider)

        {
            _screen = screen;
            _mouseInput = new SnapOrCloseAppMouseInput(displayAreaProvider);
            _touchInput = new SnapOrCloseAppTouchInput(displayAreaProvider);
        }

        public ISnapOrCloseAppInput SnapOrCloseAppInputMethod
        {
            get
            {
                // Example: one screen gives touch input, two or more give mouse input, and zero
                // screens also give mouse input.
                ISnapOrCloseAppInput input = _screen.AllScreens.Length == 1 ? _touchInput : _mouseInput;
                
                return input;
            }
        }

        /// <summary>
        /// Disposes the mouse input when it implements IDisposable; the cast guards against an
        /// ISnapOrCloseAppInput that does not.
        /// </summary>
        protected override void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                var disposableMouseInput = _mouseInput as IDisposable;
                if (disposableMouseInput != null) disposableMouseInput.Dispose();
            }
        }
    }
}
