// Stands in for TouchType.TextPrediction.Session of the SwiftKey SDK.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// The loaded models and the parts that work on them. Only SwiftKeySDK.CreateSession hands one
    /// out to the program.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly List<LanguageModel> _models = new List<LanguageModel>();
        private ModelSelector _enabled = ModelSelectors.AllModels;

        internal Session()
        {
            Parameters = new ParameterSet();
            Predictor = new Predictor(this);
            Punctuator = new Punctuator();
            SentenceSegmenter = new SentenceSegmenter();
            Tokenizer = new Tokenizer();
            Trainer = new Trainer(this);
        }

        public ParameterSet Parameters { get; private set; }

        public Predictor Predictor { get; private set; }

        public Punctuator Punctuator { get; private set; }

        public SentenceSegmenter SentenceSegmenter { get; private set; }

        public Tokenizer Tokenizer { get; private set; }

        public Trainer Trainer { get; private set; }

        public ModelSetDescription[] LoadedSets
        {
            get { return _models.Select(m => m.Description).Distinct().ToArray(); }
        }

        internal IEnumerable<LanguageModel> Models
        {
            get { return _models; }
        }

        internal IEnumerable<LanguageModel> EnabledModels
        {
            get { return _models.Where(m => _enabled(m.Tags)); }
        }

        /// <summary>
        /// Loading a set again replaces it.
        /// </summary>
        public void Load(ModelSetDescription description)
        {
            var models = description.Files().Select(f => LanguageModel.Read(description, f)).ToList();
            Unload(description);
            _models.AddRange(models);
        }

        public void BatchLoad(IEnumerable<ModelSetDescription> descriptions)
        {
            foreach (var description in descriptions)
            {
                Load(description);
            }
        }

        public void Unload(ModelSetDescription description)
        {
            _models.RemoveAll(m => m.Description.SameAs(description));
        }

        public void BatchUnload(IEnumerable<ModelSetDescription> descriptions)
        {
            foreach (var description in descriptions)
            {
                Unload(description);
            }
        }

        /// <summary>
        /// Throws when the set's files cannot be found.
        /// </summary>
        public void Verify(ModelSetDescription description)
        {
            description.Files().ToList();
        }

        /// <summary>
        /// Only models whose tags the selector accepts take part in prediction and learning, also
        /// those loaded later.
        /// </summary>
        public void EnableModels(ModelSelector selector)
        {
            _enabled = selector;
        }

        public string[] GetTags()
        {
            return GetTags(ModelSelectors.AllModels);
        }

        public string[] GetTags(ModelSelector selector)
        {
            return _models.Where(m => selector(m.Tags)).SelectMany(m => m.Tags).Distinct().ToArray();
        }

        public void TrimMemory()
        {
            _models.TrimExcess();
        }

        /// <summary>
        /// Learned models are written to their files before the session closes.
        /// </summary>
        public void Dispose()
        {
            try
            {
                Trainer.Write();
            }
            catch (Exception e)
            {
                SwiftKeySDK.Write(LogLevel.ERROR, "Could not write the learned models: " + e.Message);
            }

            _models.Clear();
        }
    }
}
