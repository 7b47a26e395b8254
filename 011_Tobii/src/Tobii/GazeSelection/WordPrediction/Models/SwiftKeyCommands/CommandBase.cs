using System;
using Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    /// <summary>
    /// One-shot SwiftKey operation; Run never throws, so failures only show in the log.
    /// </summary>
    internal abstract class CommandBase: IDisposable
    {
        /// <summary>
        /// Abstract method to be implemented in child classes with swift key session instance passed as parameter.
        /// </summary>
        /// <param name="context">swift key session instance</param>
        /// <param name="arguments">Optional string arguments</param>
        protected abstract void Execute(ISwiftKeyPredictionContext context, string arguments);

        public string Name { get { return GetType().Name;} }

        /// <summary>
        /// Handles resource releasing
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Runs the command. If error is thrown during current command execution log it.
        /// </summary>
        /// <param name="context">swift key prediction context instance</param>
        /// <param name="arguments">Command parameters</param>
        public virtual void Run(ISwiftKeyPredictionContext context, string arguments)
        {
            // All exceptions are logged and swallowed so one failing step does not stop a load or
            // unload sequence.
            try
            {
                Execute(context, arguments);
            }
            catch (Exception e)
            {
                // Name is the concrete class name, so the log shows which command failed.
                Logger.Error(string.Format("Error when performing prediction command: {0} with arguments: {1}", Name,
                    arguments), e);
            }
        }
        /// <summary>
        /// Releases the resource. Child implementation can override this method.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing){}

    }
}
