using System;
using System.Collections.Generic;
using System.Threading;
using Tobii.QuavaRia.Common.SingleInstanceApplication;
using Xunit;

namespace Tobii.QuavaRia.Common.Tests
{
    public class SingleInstanceContextTests
    {
        /// <summary>
        /// A start of an application, as the server's context starts (it derives from the context).
        /// </summary>
        private sealed class Start : SingleInstanceContext
        {
            public bool Run(string[] args, string uniqueId)
            {
                if (!IsAlreadyRunning(uniqueId))
                    return true;
                ForwardArgs(args, uniqueId);
                return false;
            }
        }

        [Fact]
        public void SecondStartHandsItsArgumentsToTheFirst()
        {
            string id = Guid.NewGuid().ToString();
            var received = new List<string>();
            var receivedSignal = new ManualResetEvent(false);

            var first = new Start();
            Assert.True(first.Run(new string[0], id));
            using (var reader = new InputArgumentsReader(id))
            {
                reader.NewInputArgumentReceived += (s, e) => { received.AddRange(e.Args); receivedSignal.Set(); };
                reader.Open();

                Assert.False(new Start().Run(new[] { "-log", "two words" }, id));

                Assert.True(receivedSignal.WaitOne(5000));
                Assert.Equal(new[] { "-log", "two words" }, received);
            }
            GC.KeepAlive(first);
        }

        [Fact]
        public void ArgumentsAreDroppedWhenNoInstanceListens()
        {
            string id = Guid.NewGuid().ToString();
            var first = new Start();
            Assert.True(first.Run(new string[0], id));

            Assert.False(new Start().Run(new[] { "-log" }, id));
            GC.KeepAlive(first);
        }
    }
}
