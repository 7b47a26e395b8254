using System;
using Tobii.QuavaRia.Common.Settings;

namespace Tobii.QuavaRia.Common
{
    /// <summary>
    /// Interaction properties of a region, a client or a profile; null means "inherit".
    /// </summary>
    public interface IInteractionProperties
    {
        bool? Enabled { get; set; }
        TimeSpan? DwellTime { get; set; }
        bool? HideFeedbackIndicator { get; set; }
        bool? CanActivate { get; set; }
        bool? ModallyExclusive { get; set; }
        bool? AlwaysInteractive { get; set; }
        ActivationMethod? ActivationMethod { get; set; }
    }
}
