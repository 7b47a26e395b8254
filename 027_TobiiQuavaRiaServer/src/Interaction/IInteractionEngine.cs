namespace Tobii.QuavaRia.Server.Interaction
{
    using System;

    using Tobii.QuavaRia.Common.Data;

    public interface IInteractionEngine : IDisposable
    {
        /// <summary>
        /// The interaction method this engine implements.
        /// </summary>
        InteractionMethod Method { get; }

        /// <summary>
        /// Switches this engine on or off.
        /// </summary>
        bool Enabled { get; set; }
    }
}
