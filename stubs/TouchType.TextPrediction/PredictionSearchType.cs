// Stands in for TouchType.TextPrediction.PredictionSearchType of the SwiftKey SDK (both spellings the callers use).
namespace TouchType.TextPrediction
{
    public enum PredictionSearchType
    {
        English,
        Japanese,
        ChineseSimplified,
        ChineseTraditionalTaiwan,
        KOREAN,
        ChineseTraditionalHongKong = ChineseTraditionalTaiwan,
        Default = English,
        JAPANESE = Japanese,
        CJEngineWithFilter = Japanese,
        Continuous = Japanese,
        SIMPLIFIED_CHINESE = ChineseSimplified,
        TRADITIONAL_CHINESE = ChineseTraditionalTaiwan
    }
}
