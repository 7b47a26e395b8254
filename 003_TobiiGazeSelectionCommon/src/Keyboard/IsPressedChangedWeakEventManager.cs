using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.Keyboard
{
    /// <summary>
    /// Manager controlling weak event for notifying when IsPressedChanged event has occurred.
    /// </summary>
    public class IsPressedChangedWeakEventManager : WeakEventManager
    {
        /// <summary>
        /// Private so that instances are only created through CurrentManager, which keeps one
        /// manager per manager type.
        /// </summary>
        private IsPressedChangedWeakEventManager()
        {
        }

        private static IsPressedChangedWeakEventManager CurrentManager
        {
            get
            {
                // WeakEventManager stores one manager per type; the first caller creates and
                // registers it, later callers reuse it.
                var managerType = typeof(IsPressedChangedWeakEventManager);
                var manager = (IsPressedChangedWeakEventManager) GetCurrentManager(managerType);

                if (manager == null)
                {
                    manager = new IsPressedChangedWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        /// <summary>
        /// Adds listener to run when <see cref="KeyBase.IsPressedChanged"/> is triggered.
        /// </summary>
        /// <param name="source">Instance of type <see cref="KeyBase"/> to listen to.</param>
        /// <param name="listener">Listener to run.</param>
        public static void AddListener(KeyBase source, IWeakEventListener listener)
        {
            // Null arguments fail here rather than inside the base manager, so the parameter name
            // reaches the caller.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            CurrentManager.ProtectedAddListener(source, listener);
        }

        /// <summary>
        /// Removes listener provided by <paramref name="listener"/> from the <paramref name="source"/> instance.
        /// </summary>
        /// <param name="source">Instance of type <see cref="KeyBase"/>.</param>
        /// <param name="listener">Listener to remove.</param>
        public static void RemoveListener(KeyBase source, IWeakEventListener listener)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }

            CurrentManager.ProtectedRemoveListener(source, listener);
        }

        /// <summary>
        /// Called by the base class when the first listener attaches to a source; the cast assumes
        /// only KeyBase instances are registered, which AddListener enforces.
        /// </summary>
        protected override void StartListening(object source)
        {
            var keyBaseInstance = (KeyBase)source;
            keyBaseInstance.IsPressedChanged += OnIsPressedChanged;
        }

        /// <summary>
        /// Called by the base class when the last listener for a source goes away, unhooking the
        /// strong event reference.
        /// </summary>
        protected override void StopListening(object source)
        {
            var keyBaseInstance = (KeyBase)source;
            keyBaseInstance.IsPressedChanged -= OnIsPressedChanged;
        }

        /// <summary>
        /// Forwards to DeliverEvent so listeners are held weakly and a key does not keep its
        /// listeners alive.
        /// </summary>
        private void OnIsPressedChanged(object sender, IsPressedChangedEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
