namespace Tobii.QuavaRia.PlatformServices.Input.Tests
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Xunit;

    /// <summary>
    /// The mouse, as the input manager lists it, read through its low-level hook's events.
    /// </summary>
    public class MouseDeviceTests
    {
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int LLMHF_INJECTED = 0x01;

        /// <summary>
        /// Hands the device a left button down with the given flags, as the hook passes it.
        /// </summary>
        private static void ButtonDown(MouseDevice mouse, int flags)
        {
            IntPtr hookStruct = Marshal.AllocHGlobal(32);
            try
            {
                Marshal.Copy(new byte[32], 0, hookStruct, 32);
                Marshal.WriteInt32(hookStruct, 12, flags);
                typeof(MouseDevice).GetMethod("OnHookEvent", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(mouse, new object[] { WM_LBUTTONDOWN, hookStruct });
            }
            finally
            {
                Marshal.FreeHGlobal(hookStruct);
            }
        }

        [Fact]
        public void OnlyTheUsersButtonEvents_AreSignificantActivity()
        {
            var mouse = new MouseDevice(new InputDeviceInfo("Mouse", InputDeviceType.Mouse));

            ButtonDown(mouse, LLMHF_INJECTED);
            Assert.Equal(default(DateTime), mouse.LastSignificantActivityTime);

            ButtonDown(mouse, 0);
            Assert.NotEqual(default(DateTime), mouse.LastSignificantActivityTime);
        }
    }
}
