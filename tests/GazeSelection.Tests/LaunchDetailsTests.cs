namespace GazeSelection.Tests
{
    using System.IO;
    using System.IO.Pipes;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using Tobii.GazeSelection.Common;
    using Tobii.GazeSelection.InputMethods.Tests;
    using Tobii.GazeSelection.Startup;
    using Xunit;

    public class LaunchDetailsTests
    {
        [Fact]
        public void EachKeyboardAndTaskbarOptionIsRead()
        {
            var details = LaunchDetails.Parse(new[] { "-an", "-KEYBOARD", "-kd", "Bottom", "-closekeyboardonenter", "-nt" });

            Assert.True(details.ShowKeyboard);
            Assert.False(details.HideKeyboard);
            Assert.Equal(KeyboardDockSide.Bottom, details.KeyboardDockSide);
            Assert.True(details.CloseKeyboardOnEnterClick);
            Assert.True(details.DoNotShowTaskbar);
            Assert.True(LaunchDetails.Parse(new[] { "-hk" }).HideKeyboard);
        }

        [Fact]
        public void MissingOrUnknownDockSideLeavesTheKeyboardUndocked()
        {
            var none = LaunchDetails.Parse(new string[0]);
            Assert.False(none.ShowKeyboard || none.HideKeyboard || none.CloseKeyboardOnEnterClick || none.DoNotShowTaskbar);
            Assert.Equal(KeyboardDockSide.None, none.KeyboardDockSide);
            Assert.Equal(KeyboardDockSide.None, LaunchDetails.Parse(new[] { "-k", "-kd", "sideways" }).KeyboardDockSide);
            Assert.Equal(KeyboardDockSide.None, LaunchDetails.Parse(new[] { "-k", "-kd" }).KeyboardDockSide);
        }

        // The context holds the WPF application, so it loads only where WPF is.
        [WpfFact]
        public void ASecondStartForwardsItsArgumentsToTheRunningInstanceLineByLine()
        {
            var pipeName = "GazeSelectionTests" + Path.GetRandomFileName();
            using (var server = new NamedPipeServerStream(pipeName))
            {
                var received = Task.Run(() =>
                {
                    server.WaitForConnection();
                    return new StreamReader(server).ReadToEnd();
                });

                Forward(new[] { "-k", "-kd", "top" }, pipeName);

                Assert.True(received.Wait(5000));
                Assert.Equal("-k\n-kd\ntop\n", received.Result.Replace("\r\n", "\n"));
            }
        }

        [WpfFact]
        public void ForwardingGivesUpWhenNoInstanceListens()
        {
            Forward(new[] { "-s" }, "GazeSelectionTests" + Path.GetRandomFileName());
        }

        private static void Forward(string[] args, string pipeName)
        {
            var forward = typeof(SingleInstanceApplicationContext).GetMethod("ForwardArgs", BindingFlags.NonPublic | BindingFlags.Static);
            forward.Invoke(null, new object[] { args, pipeName });
        }
    }
}
