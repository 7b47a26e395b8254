/*
 * Wraps one prediction action as a disposable command. Run passes the shared context and an
 * argument string to the subclass's Execute. Any exception is logged with the command's runtime
 * type name and its arguments and is not rethrown, so a failure reaches the caller only through
 * the log.
 */
namespace LanriNia.Communicator.Prediction.Models.SwiftKeyCommands
{
    using System;
    using System.Globalization;

    using Tobii.GazeSelection.WordPrediction.Models;
    using ZalreRia.SharedComponents.WordPrediction.Utilities;

    internal abstract class CommandBase : IDisposable
    {
        /// <summary>
        /// Runtime type name of the concrete subclass, so error logs identify which command failed.
        /// </summary>
        public string Name
        {
            get
            {
                return GetType().Name;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public virtual void Run(ISwiftKeyPredictionContext context, string arguments)
        {
            try
            {
                Execute(context, arguments);
            }
            catch (Exception e)
            {
                Logger.Error(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "Error when performing prediction command: {0} with arguments: {1}",
                        Name,
                        arguments),
                    e);
            }
        } // Run

        protected abstract void Execute(ISwiftKeyPredictionContext context, string arguments);

        /// <summary>
        /// Empty hook that subclasses holding resources override; the public Dispose calls it with
        /// true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
