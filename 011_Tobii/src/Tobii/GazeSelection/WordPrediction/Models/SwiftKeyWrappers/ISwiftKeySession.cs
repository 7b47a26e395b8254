/*
 * Declares the disposable engine session that the commands run against. It exposes the parameter
 * set, predictor, sentence segmenter, trainer, tokenizer and punctuator. It also has calls to
 * load, unload, batch or verify model sets, enable models through a selector, list loaded sets and
 * tags, control parameter learning and trim memory.
 */
using System;
using System.Collections.Generic;
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyWrappers
{
    public interface ISwiftKeySession : IDisposable
    {
        ParameterSet Parameters { get; }
        
        Predictor Predictor { get; }
        
        SentenceSegmenter SentenceSegmenter { get; }
        
        Trainer Trainer { get; }

        Tokenizer Tokenizer { get; }
        
        Punctuator Punctuator { get; }

        void BatchLoad(IEnumerable<ModelSetDescription> descriptions);

        void BatchUnload(IEnumerable<ModelSetDescription> descriptions);

        void EnableModels(ModelSelector selector);

        ModelSetDescription[] GetLoadedSets();

        string[] GetTags();

        string[] GetTags(ModelSelector selector);

        void Load(ModelSetDescription description);

        void ResetLearnedParameters();

        void SetParameterLearning(bool learnParameter);

        void TrimMemory();

        void Unload(ModelSetDescription description);

        void Verify(ModelSetDescription description);
    }
}
