/*
 * Contract for registering an action to run on activation, with repeat and interval options, and
 * for removing the registration.
 */
using System;

namespace Tobii.GazeSelection.Keyboard.Model
{
    public interface IActivationController
    {
        void RegisterForActivation(Action action, bool repeat, bool alwaysUseSecondaryActivationInterval);
        void UnregisterActivation();
    }
}
