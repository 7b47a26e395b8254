/*
 * Defines a disposable session contract around TouchType text prediction: it exposes the
 * predictor, punctuator, sentence segmenter, tokenizer and trainer with their parameter set, plus
 * operations that load, unload, verify, enable, list and tag model sets.
 */
using System;

namespace LanriNia.Communicator.Prediction.Models.SwiftKeyWrappers
{
    using System.Collections.Generic;
    using TouchType.TextPrediction;

    public interface ISwiftKeySession: IDisposable
    {
        ParameterSet Parameters { get; }

        Predictor Predictor { get; }

        Punctuator Punctuator { get; }

        SentenceSegmenter SentenceSegmenter { get; }

        Tokenizer Tokenizer { get; }

        Trainer Trainer { get; }

        /// <summary>
        /// Sequence form of Load, taking several model set descriptions in one call.
        /// </summary>
        void BatchLoad(IEnumerable<ModelSetDescription> descriptions);

        void BatchUnload(IEnumerable<ModelSetDescription> descriptions);

        void EnableModels(ModelSelector selector);

        ModelSetDescription[] GetLoadedSets();

        string[] GetTags();

        /// <summary>
        /// Overload of GetTags that takes a model selector.
        /// </summary>
        string[] GetTags(ModelSelector selector);

        void Load(ModelSetDescription description);

        void ResetLearnedParameters();

        void SetParameterLearning(bool learnParameter);

        void TrimMemory();

        void Unload(ModelSetDescription description);

        void Verify(ModelSetDescription description);
    }
}
