namespace Tobii.GazeSelection.Tasks.Tests
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Tobii.GazeSelection.Tasks.MouseClicks.UserInteractionTypes;
    using ZalreRia.SharedComponents.IO.Keyboard;
    using Xunit;

    public class SendInputRecordTests
    {
        [Fact]
        public void TheRecordsThatClicksAndKeysSendHaveTheSizeOfTheProcesssInputRecord()
        {
            var inputSize = IntPtr.Size == 8 ? 40 : 28;
            var clicks = typeof(SendInputUserInteraction).Assembly.GetType("Tobii.GazeSelection.Tasks.PlatformServices.NativeMethods", true);
            var shortcuts = typeof(Keyboard);
            var typing = typeof(Tobii.GazeSelection.Common.Keyboard.KeyboardEmulator).Assembly.GetType("Tobii.GazeSelection.Common.NativeMethods", true);

            foreach (var sender in new[] { clicks, shortcuts, typing })
            {
                var sendInput = sender.GetMethod("SendInput", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
                var record = sendInput.GetParameters()[1].ParameterType.GetElementType();
                Assert.True(inputSize == Marshal.SizeOf(record), record + " is " + Marshal.SizeOf(record) + " bytes, INPUT " + inputSize);
            }
        }
    }
}
