using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Tobii.QuavaRia.Common.SingleInstanceApplication
{
    /// <summary>
    /// Receives the arguments that later starts of the application forward through the named
    /// pipe of the instance identifier (see SingleInstanceContext). NewInputArgumentReceived is
    /// raised on a worker thread, once per forwarding start.
    /// </summary>
    public sealed class InputArgumentsReader : IDisposable
    {
        private readonly string _pipeName;
        private Thread _workThread;
        private NamedPipeServerStream _pipe;
        private volatile bool _closing;

        public InputArgumentsReader(string pipeName)
        {
            _pipeName = pipeName;
        }

        public event EventHandler<InputArgumentsReceivedEventArgs> NewInputArgumentReceived;

        public void Open()
        {
            if (_workThread != null)
                return;

            _closing = false;
            _workThread = new Thread(Worker) { IsBackground = true, Name = "InputArgumentsReader" };
            _workThread.Start();
        }

        public void Close()
        {
            if (_workThread == null)
                return;

            _closing = true;
            var pipe = _pipe;
            if (pipe != null)
                pipe.Dispose();
            _workThread.Join(2000);
            _workThread = null;
        }

        public void Dispose()
        {
            Close();
        }

        private void Worker()
        {
            while (!_closing)
            {
                try
                {
                    using (_pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        var connected = _pipe.BeginWaitForConnection(null, null);
                        connected.AsyncWaitHandle.WaitOne();
                        if (_closing)
                            return;
                        _pipe.EndWaitForConnection(connected);

                        var lines = new List<string>();
                        using (var reader = new StreamReader(_pipe))
                        {
                            string line;
                            while ((line = reader.ReadLine()) != null)
                                lines.Add(line);
                        }
                        OnNewInputArgumentReceived(lines);
                    }
                }
                catch (ObjectDisposedException)
                {
                }
                catch (IOException)
                {
                }
            }
        }

        private void OnNewInputArgumentReceived(ICollection<string> args)
        {
            var handler = NewInputArgumentReceived;
            if (handler != null)
                handler(this, new InputArgumentsReceivedEventArgs(args));
        }
    }
}
