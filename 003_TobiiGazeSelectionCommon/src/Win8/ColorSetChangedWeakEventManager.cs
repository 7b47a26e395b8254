/*
 * Lets listeners receive an ImmersiveColorMapper's ColorSetChanged event without the mapper
 * holding strong references to them. WPF's WeakEventManager calls StartListening when the first
 * listener for a source is added, and StopListening when it stops listening to that source. In
 * between, each ColorSetChanged is passed through DeliverEvent to the ReceiveWeakEvent of every
 * listener still alive.
 */
using System;
using System.Windows;

namespace Tobii.GazeSelection.Common.Win8
{
    public class ColorSetChangedWeakEventManager : WeakEventManager
    {
        private ColorSetChangedWeakEventManager()
        {
        }

        /// <summary>
        /// There is one manager instance for this type. It is looked up in the WPF manager table
        /// and is created and registered on first use, so every AddListener and RemoveListener call
        /// reaches the same instance.
        /// </summary>
        private static ColorSetChangedWeakEventManager CurrentManager
        {
            get
            {
                var managerType = typeof(ColorSetChangedWeakEventManager);
                var manager = (ColorSetChangedWeakEventManager)GetCurrentManager(managerType);
                if (manager == null)
                {
                    manager = new ColorSetChangedWeakEventManager();
                    SetCurrentManager(managerType, manager);
                }
                return manager;
            }
        }

        public static void AddListener(ImmersiveColorMapper source, IWeakEventListener listener)
        {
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

        public static void RemoveListener(ImmersiveColorMapper source, IWeakEventListener listener)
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

        protected override void StartListening(object source)
        {
            var mapper = (ImmersiveColorMapper)source;
            mapper.ColorSetChanged += OnIsPressedChanged;
        }

        protected override void StopListening(object source)
        {
            var mapper = (ImmersiveColorMapper)source;
            mapper.ColorSetChanged -= OnIsPressedChanged;
        }

        /// <summary>
        /// This is the handler attached to ColorSetChanged. DeliverEvent hands the sender and args
        /// to the listeners registered for that source.
        /// </summary>
        private void OnIsPressedChanged(object sender, EventArgs e)
        {
            DeliverEvent(sender, e);
        }

    }
}
