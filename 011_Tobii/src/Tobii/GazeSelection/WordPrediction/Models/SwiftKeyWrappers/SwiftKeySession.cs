/*
 * Wraps one SDK Session behind ISwiftKeySession, forwarding every member to it and owning its
 * disposal. Load is the only member that catches errors: it logs any exception instead of
 * rethrowing, so a failed model load leaves the caller running with whatever sets were already
 * loaded. After Dispose the inner session is null, so any later member call throws
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Security;
using ZalreRia.SharedComponents.WordPrediction.Utilities;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers
{
    /// <summary>
    /// Simple wrapper for TouchType.TextPrediction.Session class.
    /// This class allows use mocking during tests.
    /// Please see TouchType.TextPrediction.Session class for more details.
    /// </summary>
    public sealed class SwiftKeySession : ISwiftKeySession
    {
        private bool _disposed;

        private Session _session;
        public SwiftKeySession(Session session)
        {
            _session = session;
        }

        /// <summary>
        /// Each property reads through to the inner session on every access, so nothing is cached
        /// here.
        /// </summary>
        public ParameterSet Parameters { get { return _session.Parameters; } }
        public Predictor Predictor { get { return _session.Predictor; } }
        public Punctuator Punctuator { get { return _session.Punctuator; } }
        public SentenceSegmenter SentenceSegmenter { get { return _session.SentenceSegmenter; } }
        public Tokenizer Tokenizer { get { return _session.Tokenizer; } }
        public Trainer Trainer { get { return _session.Trainer; } }

        public void BatchLoad(IEnumerable<ModelSetDescription> descriptions)
        {
            _session.BatchLoad(descriptions);
        }

        public void BatchUnload(IEnumerable<ModelSetDescription> descriptions)
        {
            _session.BatchUnload(descriptions);
        }

        /// <summary>
        /// No finalizer is declared, so the inner session is released only when Dispose is called.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        public void EnableModels(ModelSelector selector)
        {
            _session.EnableModels(selector);
        }

        public ModelSetDescription[] GetLoadedSets()
        {
            return _session.LoadedSets;
        }

        public string[] GetTags()
        {
            return _session.GetTags();
        }

        public string[] GetTags(ModelSelector selector)
        {
            return _session.GetTags(selector);
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions together with SecurityCritical lets the catch
        /// below also receive corrupted-state exceptions, such as access violations raised in
        /// native code, which .NET Framework otherwise keeps from managed catch blocks.
        /// </summary>
        [SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        public void Load(ModelSetDescription description)
        {
            try
            {
                _session.Load(description);
            }
            catch (Exception e)
            {
                Logger.Error("Failed to load SwiftKey model set description.", e);
            }
        }

        public void ResetLearnedParameters()
        {
            _session.Trainer.ResetLearnedParameters();
        }

        public void SetParameterLearning(bool learnParameter)
        {
            _session.Trainer.SetParameterLearning(learnParameter);
        }

        public void TrimMemory()
        {
            _session.TrimMemory();
        }

        public void Unload(ModelSetDescription description)
        {
            _session.Unload(description);
        }

        public void Verify(ModelSetDescription description)
        {
            _session.Verify(description);
        }

        /// <summary>
        /// Runs once: the flag makes repeated Dispose calls do nothing, and clearing the field
        /// drops the reference to the disposed session.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && !_disposed)
            {
                if (null != _session) _session.Dispose();
                _session = null;
                _disposed = true;
            }
        }
    }
}
