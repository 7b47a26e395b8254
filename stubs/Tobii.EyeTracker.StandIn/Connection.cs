// Stands in for the native tetio library: a message passer, the open connection to a tracker.
// Requests are answered, data is delivered and a lost connection is reported on the main loop
// the connection was opened with.
using System;
using System.Collections.Generic;

namespace Tobii.EyeTracker.StandIn
{
    internal sealed class Connection
    {
        private readonly List<Registration> _registrations = new List<Registration>();
        private volatile bool _isClosed;

        public Connection(StandInTracker tracker, MainLoop loop)
        {
            Tracker = tracker;
            Loop = loop;
        }

        public StandInTracker Tracker { get; private set; }

        public MainLoop Loop { get; private set; }

        public byte[] Challenge { get; set; }

        public Registration Add(Registration registration)
        {
            registration.Owner = this;
            lock (_registrations)
            {
                _registrations.Add(registration);
            }
            return registration;
        }

        public void Remove(Registration registration)
        {
            lock (_registrations)
            {
                _registrations.Remove(registration);
            }
        }

        public void Request(int opcode, ParamStack request, Tetio.CallbackHandler handler, IntPtr userData)
        {
            Loop.Post(() =>
            {
                ParamStack response;
                uint code = 0;
                try
                {
                    if (_isClosed)
                    {
                        throw new TetioException(TetioException.TransportError, "The connection to the eye tracker is lost");
                    }
                    response = Tracker.Handle(this, opcode, request);
                }
                catch (TetioException e)
                {
                    code = e.Code;
                    response = new ParamStack();
                }
                Deliver(handler, opcode, code, response, userData);
            });
        }

        public void Send(int opcode, ParamStack data)
        {
            Loop.Post(() =>
            {
                foreach (var registration in Snapshot())
                {
                    if (registration.DataHandler != null && registration.Opcode == opcode)
                    {
                        Deliver(registration.DataHandler, opcode, 0, data, registration.UserData);
                    }
                }
            });
        }

        /// <summary>
        /// The tracker is gone: every error handler hears it once, later requests fail.
        /// </summary>
        public void Lose(uint code)
        {
            if (_isClosed)
            {
                return;
            }
            _isClosed = true;
            Loop.Post(() =>
            {
                foreach (var registration in Snapshot())
                {
                    if (registration.ErrorHandler != null)
                    {
                        registration.ErrorHandler(code, registration.UserData);
                    }
                }
            });
        }

        public void Close()
        {
            _isClosed = true;
            Tracker.Disconnect(this);
        }

        private List<Registration> Snapshot()
        {
            lock (_registrations)
            {
                return new List<Registration>(_registrations);
            }
        }

        private static void Deliver(Tetio.CallbackHandler handler, int opcode, uint code, ParamStack stack, IntPtr userData)
        {
            var handle = Handles.New(stack);
            try
            {
                handler(opcode, code, handle, userData);
            }
            finally
            {
                stack.Release();
                Handles.Free(handle);
            }
        }
    }
}
