// Stands in for TouchType.TextPrediction.ModelSelectors of the SwiftKey SDK.
namespace TouchType.TextPrediction
{
    public static class ModelSelectors
    {
        public static readonly ModelSelector AllModels = tags => true;
    }
}
