/*
 * Reference-counts disposables across all containers in the process, so an object shared by
 * several containers is disposed only when the last of them is disposed. Subclasses register
 * objects with AddDisposables, and each registration increments a static count. Dispose(true)
 * decrements the counts for this instance's objects and disposes those that reach zero. Both paths
 * lock the static dictionary, so containers on different threads update the counts consistently.
 */
namespace Tobii.GazeSelection.StateMachine
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class SharedDisposablesContainerBase : IDisposable
    {
        /// <summary>
        /// Static and keyed by the disposable's equality; each value is the number of registrations
        /// across all undisposed containers.
        /// </summary>
        private static readonly Dictionary<IDisposable, int> SharedDisposablesCounter =
            new Dictionary<IDisposable, int>();

        private readonly List<IDisposable> _disposablesContainedInThisInstance = new List<IDisposable>();

        /// <summary>
        ///   Finalizes an instance of the <see cref = "SharedDisposablesContainerBase" /> class.
        /// </summary>
        ~SharedDisposablesContainerBase()
        {
            // Passes false, and Dispose(false) does nothing in this class, so only an explicit
            // Dispose releases anything.
            this.Dispose(false);
        }

        /// <summary>
        /// Releases the shared disposables held by this
        ///   <see cref="SharedDisposablesContainerBase"/> once no other container uses them.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void AddDisposables(IEnumerable<IDisposable> disposables)
        {
            // Materialises the sequence once before taking the lock, so a lazy enumerable is not
            // re-run and its code does not execute under the lock.
            var disposedArray = disposables.ToArray();
            this.AddDisposables(disposedArray);
        }

        protected void AddDisposables(params IDisposable[] disposables)
        {
            lock (SharedDisposablesCounter)
            {
                foreach (var disposable in disposables)
                {
                    // Example: containers A and B each register X, so its count is 2. Disposing A
                    // drops it to 1 and leaves X alive; disposing B drops it to 0 and disposes X.
                    // Registering X twice in one container counts 2 and is decremented twice on
                    // Dispose.
                    this._disposablesContainedInThisInstance.Add(disposable);

                    if (SharedDisposablesCounter.ContainsKey(disposable))
                    {
                        SharedDisposablesCounter[disposable]++;
                    }
                    else
                    {
                        SharedDisposablesCounter.Add(disposable, 1);
                    }
                }
            }
        }

        protected virtual void Dispose(bool disposeManaged)
        {
            if (disposeManaged)
            {
                lock (SharedDisposablesCounter)
                {
                    foreach (var disposable in this._disposablesContainedInThisInstance)
                    {
                        SharedDisposablesCounter[disposable]--;

                        if (SharedDisposablesCounter[disposable] == 0)
                        {
                            disposable.Dispose();
                        }
                    }

                    // Clearing the list makes a second Dispose call a no-op, so no count is
                    // decremented twice.
                    this._disposablesContainedInThisInstance.Clear();
                }
            }
        }
    }
}
