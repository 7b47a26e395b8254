using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Moq;
using Tobii.GazeSelection.InputMethods.Tests;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Client.Interaction;
using Tobii.QuavaRia.Client.Services;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Server.EyeTracking;
using Tobii.QuavaRia.Server.Interaction;
using Tobii.QuavaRia.Server.Keyboard;
using Tobii.QuavaRia.Server.Licensing;
using Tobii.QuavaRia.Server.Settings;
using Tobii.QuavaRia.Utilities.Settings;
using Xunit;
using ZalreRia.SharedComponents.Licensing;

namespace Tobii.QuavaRia.Server.Tests
{
    /// <summary>
    /// The server's own client as TecServer joins it: the client library registered through the
    /// eye control service bridge over the server's interaction manager. The settings stores lie in
    /// a folder that is never written, as nothing saves them.
    /// </summary>
    public class OwnClientTests
    {
        [WpfFact]
        public void ARegionPastTheScreenEdge_IsFoundForTheServersOwnClient()
        {
            WpfFactAttribute.RunOnUserInterfaceThread(() =>
            {
                string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                var log = new Mock<IErrorReportingService>().Object;
                var context = new Mock<ITecServerContext>();
                context.SetupGet(c => c.MainDispatcher).Returns(Dispatcher.CurrentDispatcher);
                var eyeTracker = new Mock<IEyeTrackerManager>().Object;
                var manager = new ServerInteractionManager(context.Object,
                    new SettingsManager(new SettingsRepository(Path.Combine(folder, "ServerSettings.xml"))),
                    new UserProfileManager(new SettingsRepository(Path.Combine(folder, "UserProfiles.xml")), log), log);
                var callback = new ClientInteractionManager(context.Object.MainDispatcher, log);
                var bridge = new EyeControlServiceBridge(context.Object, manager, callback, eyeTracker, new Mock<IKeyboardManager>().Object,
                    log, new GazeInteractionLicensingStrategy(new Mock<ILicensingManager>().Object, eyeTracker));
                TecClient.Init(TecServer.InternalClientName, string.Empty, bridge, false, callback, log);
                var region = new ScreenBoundInteractionRegion(new Rect(-100, 0, 100, 100));
                Regions.Add(region);
                try
                {
                    // Gaze rests past the left edge; the manager waits 20 ms for each query, so
                    // the first may come too late.
                    manager.RegionFromPoint(new Point(-50, 50));
                    Assert.NotNull(manager.RegionFromPoint(new Point(-50, 50)));
                }
                finally
                {
                    Regions.Remove(region.RegionIdentifier);
                    TecClient.Close();
                }
            });
        }
    }
}
