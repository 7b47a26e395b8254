namespace Tobii.QuavaRia.PlatformServices.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Tobii.QuavaRia.PlatformServices.Power;
    using Xunit;
    using ZalreRia.SharedComponents.Utilities;

    /// <summary>
    /// The power broadcasts of a message window, told to the parts that care about suspend and resume.
    /// </summary>
    public class SuspendResumeTests
    {
        private const int WmPowerBroadcast = 0x0218;
        private const int Suspend = 0x0004;
        private const int ResumeSuspend = 0x0007;
        private const int ResumeAutomatic = 0x0012;

        private readonly MessageSource _messages = new MessageSource();
        private readonly Client _client = new Client();

        public SuspendResumeTests()
        {
            new SystemSuspendStateEventNotifier(_messages).AddClient(_client);
        }

        [Fact]
        public void SuspendThenResumeIsToldOnceEach()
        {
            _messages.Send(WmPowerBroadcast, Suspend);
            _messages.Send(WmPowerBroadcast, ResumeAutomatic);
            _messages.Send(WmPowerBroadcast, ResumeSuspend);

            Assert.Equal(new[] { "suspend", "resume automatic" }, _client.Calls);
        }

        [Fact]
        public void ResumeWithoutSuspendAndOtherMessagesAreIgnored()
        {
            _messages.Send(WmPowerBroadcast, ResumeSuspend);
            _messages.Send(0x0010, Suspend);

            Assert.Empty(_client.Calls);
        }

        private sealed class Client : ISystemSuspendStateAware
        {
            public readonly List<string> Calls = new List<string>();

            public void SystemSuspend()
            {
                Calls.Add("suspend");
            }

            public void SystemResume(ResumeInfo info)
            {
                Calls.Add(info.ResumedByUser ? "resume by user" : "resume automatic");
            }
        }

        private sealed class MessageSource : INativeMessageProvider
        {
            public IntPtr NativeHandle
            {
                get { return IntPtr.Zero; }
            }

            public event EventHandler<NativeMessageEventArgs> MessageReceived;

            public void Send(int msg, int wParam)
            {
                MessageReceived(this, new NativeMessageEventArgs(Message.Create(IntPtr.Zero, msg, new IntPtr(wParam), IntPtr.Zero)));
            }
        }
    }
}
