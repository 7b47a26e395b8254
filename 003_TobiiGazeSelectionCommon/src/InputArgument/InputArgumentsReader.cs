/*
 * Receives argument lines from other processes over a named pipe on a background thread. The
 * worker repeatedly creates a single-instance pipe server, waits for a client and reads lines
 * until the client closes its end. It then raises NewInputArgumentReceived with those lines on the
 * worker thread. Start must be called once before anything is read; Dispose stops the loop and
 * frees the wait signal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Threading;
using ZalreRia.SharedComponents.Utilities;
using ZalreRia.SharedComponents.Logging;
using System.Security.AccessControl;

namespace Tobii.GazeSelection.Common.InputArgument
{
	public class InputArgumentsReader : DisposableBase, IInputArgumentsReader
	{
		public event EventHandler<InputArgumentsReceivedEventArgs> NewInputArgumentReceived;

		public InputArgumentsReader(string pipeName)
		{
			_pipeName = pipeName;

			_waitForConnectionSignal = new ManualResetEvent(false);

			_workThread = new Thread(Worker);
		}

		public void Start()
		{
			_workThread.Start();
		}

		protected override void Dispose(bool disposeManaged)
		{
			if (disposeManaged)
			{
				Stop();
				_waitForConnectionSignal.Dispose();
			}
		}

		/// <summary>
		/// The flag is set before signaling, so the woken worker skips reading and leaves its loop;
		/// a worker still running after two seconds is aborted.
		/// </summary>
		private void Stop()
		{
			_shuttingDown = true;

			// Signal the worker thread to stop waiting and exit
			_waitForConnectionSignal.Set();

			if (_workThread.IsAlive)
			{
				_workThread.Join(2000);
			}
			if (_workThread.IsAlive)
			{
				_workThread.Abort();
			}
		}

		private void Worker()
		{
			while (true)
			{
				try
				{
					if (_shuttingDown)
					{
						break;
					}
					// Any error is logged and the loop immediately opens a new pipe, so one failed
					// connection does not stop the reader.
					WaitForConnectionAndReadInput();
				}
				catch (Exception ex)
				{
					Log.Error("InputArgumentsReader Worker thread error", ex);
				}
			}
		}

		private void WaitForConnectionAndReadInput()
		{
			// Grants read and write on the pipe to the well-known World SID, so processes under
			// other accounts can connect.
			var pipeAccessRule = new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), PipeAccessRights.ReadWrite,
				AccessControlType.Allow);
			PipeSecurity pipeSecurity = new PipeSecurity();
			pipeSecurity.AddAccessRule(pipeAccessRule);
			
			// One instance at a time with asynchronous I/O, which BeginWaitForConnection needs so
			// the wait can end through the signal instead of blocking.
			using (var inputArgumentsPipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte,
					PipeOptions.Asynchronous, 128, 128, pipeSecurity, HandleInheritability.None))
			{
				// Wait for the client to connect
				IAsyncResult asyncResult = inputArgumentsPipe.BeginWaitForConnection(ar =>
				{
					// Do nothing if the callback is called before us quitting.
					if (_shuttingDown)
					{
						return;
					}

					inputArgumentsPipe.EndWaitForConnection(ar);
					_waitForConnectionSignal.Set();
				}, null);

				// Potential infinite wait, but that's fine since we will
				// always close the pipe and the stream, which will end this wait.
				_waitForConnectionSignal.WaitOne();

				// Prepare for next use.
				_waitForConnectionSignal.Reset();

				// Connection normally completed.
				if (asyncResult.IsCompleted)
				{
					ReadInput(inputArgumentsPipe);
				}
			}
		}

		private void ReadInput(Stream inputStream)
		{
			// Disposing the reader also closes the pipe stream; the end of the stream comes when
			// the client closes its side.
			var lines = new List<string>();
			// Read input even if we are closing down.
			using (var reader = new StreamReader(inputStream))
			{
				while (true)
				{
					var line = reader.ReadLine();
					if (line == null)
					{
						break;
					}
					lines.Add(line);
				}
			}

			OnNewInputArgumentReceived(lines.ToArray());
		}

		private void OnNewInputArgumentReceived(string[] arguments)
		{
			if (NewInputArgumentReceived != null)
			{
				// Raised even when the client sent no lines, in which case the array is empty.
				NewInputArgumentReceived(this, new InputArgumentsReceivedEventArgs(arguments));
			}
		}

		private readonly Thread _workThread;

		private readonly string _pipeName;
		private readonly ManualResetEvent _waitForConnectionSignal;
		private bool _shuttingDown;
	}
}
