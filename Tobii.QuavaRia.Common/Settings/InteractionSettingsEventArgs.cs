using System;

namespace Tobii.QuavaRia.Common.Settings
{
    /// <summary>
    /// Carries the interaction settings now in effect.
    /// </summary>
    public class InteractionSettingsEventArgs : EventArgs
    {
        public InteractionSettingsEventArgs(InteractionSettings effectiveInteractionSettings)
        {
            EffectiveInteractionSettings = effectiveInteractionSettings;
        }

        public InteractionSettings EffectiveInteractionSettings { get; private set; }
    }
}
