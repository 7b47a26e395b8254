// Test helper: connects TecClient as the named client to a TestEyeControlService in process, the
// way the server connects its own client (duplex WCF channels do not run their callbacks under
// Mono, so no channel is used).
using System;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Client.Services;

namespace Tobii.QuavaRia.Tests
{
    public sealed class TestServer : IDisposable
    {
        public TestServer(string clientName)
        {
            var callback = new ClientInteractionManager(null, null);
            Service = new TestEyeControlService(callback);
            TecClient.Init(clientName, string.Empty, Service, false, callback, null);
        }

        public TestEyeControlService Service { get; private set; }

        public void Dispose()
        {
            TecClient.Close();
        }
    }
}
