using System;

namespace Tobii.QuavaRia.Server.PresentationLogic
{
    /// <summary>
    /// View model of the server information window: quitting shuts the server down.
    /// </summary>
    public sealed class ServerInfoViewModel
    {
        private readonly ITecServerContext _tecServerContext;

        public ServerInfoViewModel(ITecServerContext tecServerContext)
        {
            if (tecServerContext == null)
            {
                throw new ArgumentNullException("tecServerContext");
            }

            _tecServerContext = tecServerContext;
        }

        public void Quit()
        {
            _tecServerContext.ShutDown();
        }
    }
}
