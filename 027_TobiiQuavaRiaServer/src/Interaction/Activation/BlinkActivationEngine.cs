/*
 * Turns blink events from the eye-tracking engine into activations. While enabled, each blink
 * raised by the engine makes the interaction manager activate with this engine as the source. The
 * Enabled setter owns the subscription: it attaches the handler when switched on and detaches it
 * when switched off, and Dispose detaches it again so a disposed engine stops reacting.
 */
using System;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.Settings;
using Tobii.QuavaRia.Server.Interaction.Engines;

namespace Tobii.QuavaRia.Server.Interaction.Activation
{
    public class BlinkActivationEngine : IActivationEngine
    {
        #region Construction

        public BlinkActivationEngine(ServerInteractionManager interactionManager,
            EyeTrackingInteractionEngine interactionEngine)
        {
            if (interactionManager == null)
            {
                throw new ArgumentNullException("interactionManager");
            }
            if (interactionEngine == null)
            {
                throw new ArgumentNullException("interactionEngine");
            }

            _interactionManager = interactionManager;
            _interactionEngine = interactionEngine;
        }

        #endregion

        #region Members

        private bool _enabled;
        private bool _disposed;
        private readonly ServerInteractionManager _interactionManager;
        private readonly EyeTrackingInteractionEngine _interactionEngine;

        #endregion

        #region Event handling

        /// <summary>
        /// Detaches the blink handler only on the first explicit dispose; later calls just keep
        /// _disposed set.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                _interactionEngine.Blink -= OnBlink;
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void OnBlink(object sender, BlinkEventArgs e)
        {
            if (Enabled)
            {
                _interactionManager.Activate(this);
            }
        }

        #endregion

        #region IActivationEngine members

        public ActivationMethod Method
        {
            get { return ActivationMethod.Blink; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                // Acting only on a real change keeps the handler attached at most once, so
                // repeated true assignments cannot make one blink activate twice.
                if (_enabled != value)
                {
                    _enabled = value;

                    if (_enabled)
                    {
                        _interactionEngine.Blink += OnBlink;
                    }
                    else
                    {
                        _interactionEngine.Blink -= OnBlink;
                    }
                }
            }
        }

        #endregion
    }
}
