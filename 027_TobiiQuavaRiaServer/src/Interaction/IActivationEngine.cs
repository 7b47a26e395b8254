namespace Tobii.QuavaRia.Server.Interaction
{
    using System;

    using Tobii.QuavaRia.Common.Settings;

    public interface IActivationEngine : IDisposable
    {
        /// <summary>
        /// The method this activation engine implements.
        /// </summary>
        ActivationMethod Method { get; }

        /// <summary>
        /// Switches this engine on or off.
        /// </summary>
        bool Enabled { get; set; }
    }
}
