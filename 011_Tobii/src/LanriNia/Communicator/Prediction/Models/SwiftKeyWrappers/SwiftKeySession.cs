/*
 * Wraps a TouchType.TextPrediction Session behind ISwiftKeySession, forwarding its properties and
 * methods to the wrapped session or its Trainer. Load also catches an access violation raised
 * while loading and rethrows a new one carrying only the message. Dispose releases the wrapped
 * session once and sets the field to null. Every other member dereferences that field, so none may
 * be called after Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using TouchType.TextPrediction;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyWrappers
{
    public sealed class SwiftKeySession : ISwiftKeySession
    {
        /// <summary>
        /// Set by Dispose so that repeated calls do nothing.
        /// </summary>
        private bool _disposed;
        private Session _session;
        /// <summary>
        /// The wrapper takes ownership of the session, since Dispose disposes it.
        /// </summary>
        public SwiftKeySession(Session session)
        {
            _session = session;
        }

        public ParameterSet Parameters
        {
            get { return _session.Parameters; }
        }

        public Predictor Predictor
        {
            get { return _session.Predictor; }
        }

        public Punctuator Punctuator
        {
            get { return _session.Punctuator; }
        }

        public SentenceSegmenter SentenceSegmenter
        {
            get { return _session.SentenceSegmenter; }
        }

        public Tokenizer Tokenizer
        {
            get { return _session.Tokenizer; }
        }

        public Trainer Trainer
        {
            get
            {
                return _session.Trainer;
            }
        }

        public void BatchLoad(IEnumerable<ModelSetDescription> descriptions)
        {
            _session.BatchLoad(descriptions);
        }

        public void BatchUnload(IEnumerable<ModelSetDescription> descriptions)
        {
            _session.BatchUnload(descriptions);
        }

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
        /// This attribute lets the catch below observe an AccessViolationException. The .NET
        /// Framework otherwise treats it as corrupted process state and does not deliver it to
        /// managed catch blocks.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void Load(ModelSetDescription description)
        {
            try
            {
                _session.Load(description);
            }
            catch (AccessViolationException e)
            {
                // The new exception keeps the original message but not its stack trace or inner
                // exception.
                throw new AccessViolationException(e.Message);
            }
        }

        public void ResetLearnedParameters()
        {
            // Reaches the Trainer through the wrapped session, as SetParameterLearning does.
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

        /// <summary>
        /// Verifies the model set description, if valid then it's safe to call Load without
        /// corrupting the natives state space.
        /// </summary>
        /// <param name="description">The model description to verify</param>
        public void Verify(ModelSetDescription description)
        {
            _session.Verify(description);
        }

		/// <summary>
		/// Work happens only when disposing is true and the wrapper is not yet disposed. The null
		/// check covers a session that was passed in as null.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (disposing && !this._disposed)
			{
				if (this._session != null) this._session.Dispose();
				this._session = null;
				this._disposed = true;
			}
		}
    }
}
