using System;
using System.Collections.Generic;
using System.Windows;
using Tobii.QuavaRia.Common.Data;
using Tobii.QuavaRia.Common.ServiceBase;
using Tobii.QuavaRia.Common.ServiceContracts;
using Xunit;

namespace Tobii.QuavaRia.Common.Tests
{
    public class SubscriptionServiceTests
    {
        private sealed class Client : IEyeControlServiceCallback
        {
            public readonly List<string> Events = new List<string>();
            public bool Broken;

            public void OnEvent(EyeControlServiceEventId eventId, object[] args)
            {
                if (Broken)
                    throw new TimeoutException("The channel is gone.");
                Events.Add(eventId + ":" + string.Join(",", args));
            }

            public ClientObjectData QueryPoint(Point point) { return null; }
            public bool SetFocusedObject(Guid objectId) { return true; }
            public void ActivateObject(Guid objectId, ActivationAction action) { }
        }

        /// <summary>
        /// A service whose calls all come from one client, as the server's in-process bridge.
        /// </summary>
        private sealed class Service : SubscriptionService<IEyeControlServiceCallback, EyeControlServiceEventId>
        {
            public IEyeControlServiceCallback Caller;

            public Service() : base(new ErrorReportingService())
            {
            }

            protected override IEyeControlServiceCallback GetCallbackChannel()
            {
                return Caller;
            }
        }

        [Fact]
        public void SubscribersGetTheirEventsAndABrokenChannelIsDropped()
        {
            var first = new Client();
            var second = new Client();
            var service = new Service();
            var counts = new List<int>();
            service.SubscribersChanged += (s, e) => counts.Add(e.SubscriberCount);

            service.Caller = first;
            service.Subscribe(EyeControlServiceEventId.UserProfileSwitched);
            service.Subscribe(EyeControlServiceEventId.UserProfileSwitched);
            service.Caller = second;
            service.Subscribe(EyeControlServiceEventId.UserProfileSwitched);
            service.Subscribe(EyeControlServiceEventId.ClientsChanged);

            service.FireEvent(EyeControlServiceEventId.UserProfileSwitched, "Anna");
            second.Broken = true;
            service.FireEvent(EyeControlServiceEventId.UserProfileSwitched, "Bo");
            service.Caller = first;
            service.Unsubscribe(EyeControlServiceEventId.UserProfileSwitched);
            service.FireEvent(EyeControlServiceEventId.UserProfileSwitched, "Cy");

            Assert.Equal(new[] { "UserProfileSwitched:Anna", "UserProfileSwitched:Bo" }, first.Events);
            Assert.Equal(new[] { "UserProfileSwitched:Anna" }, second.Events);
            Assert.Equal(new[] { 1, 2, 1, 1, 0 }, counts);
        }
    }
}
