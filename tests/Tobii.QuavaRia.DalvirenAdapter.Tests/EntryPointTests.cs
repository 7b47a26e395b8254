using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using Tobii.QuavaRia.Client;
using Tobii.QuavaRia.Common;
using Tobii.QuavaRia.Common.ServiceContracts;
using Tobii.QuavaRia.DalvirenAdapter;
using Tobii.QuavaRia.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tobii.QuavaRia.DalvirenAdapter.Tests
{
    public class EntryPointTests
    {
        /// <summary>
        /// The layout of the adapter's ControlData as the native host passes it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct NativeControlData
        {
            public int X;
            public int Y;
            public int Width;
            public int Height;
            public IntPtr WindowHandle;
        }

        private readonly List<Tuple<Message, int>> _messages = new List<Tuple<Message, int>>();
        private readonly MessageCallbackDelegate _callback;

        public EntryPointTests()
        {
            _callback = (message, param1, param2) =>
            {
                lock (_messages)
                {
                    _messages.Add(Tuple.Create(message, param1));
                }
            };
        }

        [Fact]
        public void ControlsSetByTheHostAreFocusedAndClickedUnderTheirIndexAndReplacedBySetControls()
        {
            using (var server = new TestServer("host.exe (DALVIREN)"))
            {
                Assert.Equal(ReturnCode.Success, EntryPoint.SetMessageCallback(Marshal.GetFunctionPointerForDelegate(_callback)));
                var controls = new[]
                {
                    new NativeControlData { X = 0, Y = 0, Width = 100, Height = 100 },
                    new NativeControlData { X = 200, Y = 0, Width = 100, Height = 100 }
                };
                Assert.Equal(ReturnCode.Success, EntryPoint.SetControls(ControlDataType.ControlData, HostArray(controls), 2));

                var callback = server.Service.Callback;
                var second = callback.QueryPoint(new Point(250, 50));
                Assert.Equal(new Rect(200, 0, 100, 100), second.BoundingRect);
                Assert.True(callback.SetFocusedObject(second.ObjectId));
                callback.ActivateObject(second.ObjectId, ActivationAction.Press);
                WaitFor(() => _messages.Any(m => m.Item1 == Message.Click));
                Assert.Equal(new[] { Tuple.Create(Message.GazeEnter, 1), Tuple.Create(Message.Click, 1) }, _messages);

                Assert.Equal(ReturnCode.Success, EntryPoint.SetControls(ControlDataType.ControlData, HostArray(controls.Take(1).ToArray()), 1));
                Assert.Null(callback.QueryPoint(new Point(250, 50)));
                Assert.False(callback.SetFocusedObject(second.ObjectId));
                Assert.NotNull(callback.QueryPoint(new Point(50, 50)));
            }
        }

        [Fact]
        public void ServerEventsReachTheHostCallbackOnceSubscribed()
        {
            using (var server = new TestServer("host.exe (DALVIREN)"))
            {
                // The host initialized the client itself: only the event subscription runs.
                var initialize = typeof(EntryPoint).GetMethod("Initialize", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                Assert.Equal(ReturnCode.Success, initialize.Invoke(null, new object[] { false, string.Empty }));
                Assert.Equal(ReturnCode.Success, EntryPoint.SetMessageCallback(Marshal.GetFunctionPointerForDelegate(_callback)));

                Assert.Equal(ReturnCode.Success, EntryPoint.SetTrackStatusVisible(true));
                Assert.Equal(ReturnCode.Success, EntryPoint.SetPaused(true));
                WaitFor(() => _messages.Count >= 2);
                Assert.Contains(Tuple.Create(Message.TrackStatusVisibilityChanged, 1), _messages);
                Assert.Contains(Tuple.Create(Message.PauseChanged, 1), _messages);
                Assert.Equal(Common.Data.InteractionMode.Paused, server.Service.InteractionMode);
                // Without a key no raw gaze is asked for.
                Assert.DoesNotContain(EyeControlServiceEventId.RawGaze, server.Service.Subscriptions);
                Assert.Equal(ReturnCode.Success, EntryPoint.Terminate());
            }
        }

        [Fact]
        public void WithoutAServerInitializeFailsAndTheApiStaysUninitialized()
        {
            Assert.Equal(ReturnCode.Fail, EntryPoint.Initialize());
            Assert.False(TecClient.IsInitialized);
            Assert.Equal(ReturnCode.NotInitialized, EntryPoint.SetPaused(true));
            Assert.Equal(ReturnCode.Fail, EntryPoint.InitializeEx(IntPtr.Zero));
        }

        private static void WaitFor(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
            {
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// The controls in memory below 2 GB, where a 32-bit native host keeps them (the adapter
        /// reads element addresses as 32-bit values).
        /// </summary>
        private static IntPtr HostArray(NativeControlData[] controls)
        {
            int size = Marshal.SizeOf(typeof(NativeControlData));
            IntPtr memory = Environment.Is64BitProcess
                ? mmap(IntPtr.Zero, new UIntPtr((uint)(size * controls.Length)), 3, 0x62, -1, IntPtr.Zero)
                : Marshal.AllocHGlobal(size * controls.Length);
            for (int i = 0; i < controls.Length; i++)
            {
                Marshal.StructureToPtr(controls[i], new IntPtr(memory.ToInt64() + size * i), false);
            }
            return memory;
        }

        [DllImport("libc")]
        private static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);
    }
}
