/*
 * Raises Triggered once each time the gaze coordinate enters TriggerArea, which derived classes
 * set. Gaze samples are listened to only while Triggered has handlers. _isTriggerActive records
 * whether the previous sample was inside, so staying inside fires nothing. Example: samples
 * inside, inside, outside, inside fire on the first and fourth.
 */
using System;
using System.Windows;
using Tobii.GazeSelection.Common.Selection;
using Tobii.GazeSelection.StateMachine;
using ZalreRia.SharedComponents.Utilities;

namespace Tobii.GazeSelection.InputMethods.Triggers
{
    public class GazeAreaTriggerBase : DisposableBase, ITrigger
    {
        private readonly ICoordinateProvider _coordinateProvider;
        private EventHandler<TriggeredEventArgs> _triggered;
        private bool _isTriggerActive;

        public GazeAreaTriggerBase(ICoordinateProvider coordinateProvider)
        {
            _coordinateProvider = coordinateProvider;
        }

        public event EventHandler<TriggeredEventArgs> Triggered
        {
            add
            {
                if (_triggered == null)
                {
                    // Cleared on the first subscription, so a gaze already inside the area fires
                    // on the first sample.
                    _isTriggerActive = false;
                    _coordinateProvider.CoordinateChanged += OnCoordinateChanged;
                }

                _triggered += value;
            }

            remove
            {
                _triggered -= value;
                if (_triggered == null)
                {
                    _coordinateProvider.CoordinateChanged -= OnCoordinateChanged;
                }
            }
        }

        protected Rect TriggerArea { get; set; }

        private void OnCoordinateChanged(object sender, CoordinateChangedEventArgs e)
        {
            var currentlyTriggered = TriggerArea.Contains(e.Coordinate.AsPoint());
            if (!_isTriggerActive && currentlyTriggered)
            {
                // The event args carry no point.
                _triggered?.Invoke(this, new TriggeredEventArgs(null));
            }

            _isTriggerActive = currentlyTriggered;
        }
    }
}
