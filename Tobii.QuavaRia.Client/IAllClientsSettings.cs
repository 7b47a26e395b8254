using System;
using System.Collections.Generic;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The clients registered with the server.
    /// </summary>
    public interface IAllClientsSettings
    {
        event EventHandler RegisteredClientsChanged;
        event EventHandler<ClientSettingsChangedEventArgs> ClientSettingsChanged;

        IList<string> PubliclyVisibleClients { get; }
    }
}
