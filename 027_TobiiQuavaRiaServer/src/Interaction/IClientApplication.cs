/*
 * Describes one connected client application. It exposes transport data: process id, name,
 * callback channel, service, and remote and trusted flags. It also holds interaction state:
 * settable client settings and off-window processing, plus read-only client and effective
 * interaction settings. Only the effective settings declare a change event.
 */
namespace Tobii.QuavaRia.Server.Interaction
{
    using System;

    using Tobii.QuavaRia.Common.Data;
    using Tobii.QuavaRia.Common.ServiceContracts;
    using Tobii.QuavaRia.Common.Settings;

    public interface IClientApplication : IDisposable
    {
        // Transport / service layer meta data
        int ProcessId { get; }

        string ClientName { get; }

        IEyeControlServiceCallback Channel { get; }

        IEyeControlService Service { get; }

        bool IsRemote { get; }

        bool IsTrusted { get; }

        // Interaction
        bool OffWindowProcessing { get; set; }

        ClientSettings ClientSettings { get; set; }

        InteractionSettings ClientInteractionSettings { get; }
        
        InteractionSettings EffectiveInteractionSettings { get; }

        event EventHandler<InteractionSettingsEventArgs> EffectiveInteractionSettingsChanged;
    }
}
