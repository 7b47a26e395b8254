namespace Tobii.EyeTracking.Extension.Dranemex2 {
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Threading;

    /// <summary>
    /// Represents an environment in which a COM object resides and can be referencesd.
    /// A COM object that resides in an apartment is run on the apartment's thread.
    /// </summary>
    /// <typeparam name="T">Type of the COM object to represent.</typeparam>
    internal sealed class Dranemex2Apartment<T> where T : class {
        public Dranemex2Apartment() {
            this.WaitHandle = new ManualResetEvent(false);
        }

        /// <summary>
        /// Event that is used to delegate instantiation of the COM object
        /// this apartment shall represent to an internal eventhandler by this class, on
        /// this apartment thread.
        /// </summary>
        public event EventHandler<Dranemex2ApartmentEventArgs<T>> CreateObject;

        /// <summary>
        /// Event that is used to notify when an exception has been thrown by
        /// apartment thread. Note that this event is provided for exception
        /// handling of this internal class only, and doesn't represent generic
        /// exception passthrough events.
        /// </summary>
        public event DispatcherUnhandledExceptionEventHandler UnhandledException;

        /// <summary>
        /// Gets the COM object associated with the apartment.
        /// </summary>
        public T InnerObject { get; private set; }

        /// <summary>
        /// Gets current dispatcher for the apartment.
        /// </summary>
        public Dispatcher CurrentDispatcher { get; private set; }

        /// <summary>
        /// Wait handle for signalling thread event synchronization.
        /// </summary>
        private ManualResetEvent WaitHandle { get; set; }


        /// <summary>
        /// Creates the apartment
        /// </summary>
        public void Create() {
            Exception exception = null;
            Thread thread;
            thread = new Thread(() => {
                // Capture the current dispatcher
                this.CurrentDispatcher = Dispatcher.CurrentDispatcher;

                // Setup dispatcher shutdown event
                // Note that this handler is executed on the apartment thread.
                this.CurrentDispatcher.ShutdownFinished += (sender, args) => {
                    this.WaitHandle.Set();
                };

                // Setup event for dispatcher exceptions
                this.CurrentDispatcher.UnhandledException += this.OnUnhandledException;

                try {
                    // Create object in apartment thread
                    this.OnCreateObject();
                }
                catch (Exception ex) {
                    exception = ex;
                }

                this.WaitHandle.Set();
                if (exception != null) {
                    return;
                }

                // Instruct dispatcher processor to start consuming messages
                Dispatcher.Run();
            }) {Name = "Dranemex2Apartment", IsBackground = true};
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Wait for apartment thread to start running
            this.WaitHandle.WaitOne();

            if (exception != null) {
                throw exception;
            }

            this.WaitHandle.Reset();
        }

        /// <summary>
        /// Invokes the object-creation callback.
        /// See CreateObject() event.
        /// </summary>
        private void OnCreateObject() {
            if (IsCreated) {
                return;
            }

            var args = new Dranemex2ApartmentEventArgs<T>(null);
            this.CreateObject(this, args);
            InnerObject = args.Ref;
            IsCreated = true;
        }

        /// <summary>
        /// Invoked if an exception has happened on the apartment thread.
        /// See UnhandledException.
        /// </summary>
        private void OnUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            var eh = UnhandledException;
            if (eh != null) {
                eh(this, e);
            }
        }

        public bool IsCreated { get; private set; }

        public bool IsDisposed { get; private set; }

        #region object cleanup code

        /// <summary>
        /// Cleans up the apartment.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleans up the apartment.
        /// </summary>
        /// <param name="disposing">Specifies if inner COM object can be released.</param>
        private void Dispose(bool disposing) {
            if (this.IsDisposed) {
                return;
            }

            try {
                // Release com object reference if managed
                if (disposing && InnerObject != null) {
                    CurrentDispatcher.Invoke((Action)(() => {
                    // Call Dispose() for IDisposable COM objects
                    var isDisposable = InnerObject is IDisposable;
                    if (isDisposable) {
                        ((IDisposable)InnerObject).Dispose();
                    }

                    // Note: needs to be run on the apartment owen thread
                    var type = InnerObject.GetType();
                    if (type.IsCOMObject) {
                        Marshal.FinalReleaseComObject(InnerObject);
                    }
                    }));
                }
            }
            catch {
                // Swallow exceptions
            }
            finally {
                // Ask dispatcher thread to finalize
                if (disposing && CurrentDispatcher != null) {
                    CurrentDispatcher.UnhandledException -= this.OnUnhandledException;
                    CurrentDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                    this.WaitHandle.WaitOne();
                }
                IsDisposed = true;
            }
        }

        /// <summary>
        /// Apartment destructor.
        /// </summary>
        ~Dranemex2Apartment() {
            Dispose(false);
        }

        #endregion
    }
}
