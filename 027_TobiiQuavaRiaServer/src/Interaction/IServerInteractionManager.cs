/*
 * Contract for the server-side interaction coordinator. It exposes the current activation and
 * interaction methods, the focused object, and the effective interaction settings, with change
 * events for the first three. Only the interaction method is settable here. Engines are looked up
 * by InteractionMethod, and regions by point. Focus is set either directly or from a point, and
 * both setters take the calling engine.
 */
namespace Tobii.QuavaRia.Server.Interaction
{
    using System;
    using System.Windows;

    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.Settings;

    public interface IServerInteractionManager
    {
        ActivationMethod CurrentActivationMethod { get; }

        event EventHandler CurrentActivationMethodChanged;

        InteractionMethod CurrentInteractionMethod { get; set; }

        event EventHandler CurrentInteractionMethodChanged;

        ClientInteractionObject FocusedObject { get; }
        
        event EventHandler FocusedObjectChanged;

        /// <summary>
        /// Gets the effective settings made up from the settings set in IProvideSettings overridden by those set in ClientApplication. 
        /// </summary>
        InteractionSettings EffectiveInteractionSettings { get; }

        IInteractionEngine GetInteractionEngine(InteractionMethod interactionMethod);

        InteractionRegion RegionFromPoint(Point point);

        void SetFocusedObject(ClientInteractionObject focusedObject, IInteractionEngine caller);

        void SetFocusedObjectFromPoint(Point point, IInteractionEngine caller);
    }
}
