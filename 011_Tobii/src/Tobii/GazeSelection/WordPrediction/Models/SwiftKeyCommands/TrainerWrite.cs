/*
 * Writes the session trainer's learned dynamic models and logs success. The two attributes let the
 * catch receive an AccessViolationException on .NET Framework, where such corrupted-state
 * exceptions otherwise bypass catch blocks. The failure is logged and not rethrown.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class TrainerWrite : CommandBase
    {
        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            try
            {
                context.Session.Trainer.Write();
                Logger.Log("Successfully saved dynamic models for prediction trainer.");
            }
            catch (AccessViolationException exception)
            {
                Logger.Error("Failed to write to SwiftKey trainer.", exception);
            }
        }
    }
}
