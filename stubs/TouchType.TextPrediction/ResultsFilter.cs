// Stands in for TouchType.TextPrediction.ResultsFilter of the SwiftKey SDK.
using System;

namespace TouchType.TextPrediction
{
    /// <summary>
    /// How many predictions to give and how to shape them.
    /// </summary>
    public sealed class ResultsFilter : IDisposable
    {
        public ResultsFilter(int numberOfResults, CapitalizationHint capitalization, VerbatimMode verbatimMode)
            : this(numberOfResults, capitalization, verbatimMode, PredictionSearchType.Default)
        {
        }

        public ResultsFilter(int numberOfResults, CapitalizationHint capitalization, VerbatimMode verbatimMode, PredictionSearchType searchType)
        {
            NumberOfResults = numberOfResults;
            Capitalization = capitalization;
            VerbatimMode = verbatimMode;
            SearchType = searchType;
        }

        internal int NumberOfResults { get; private set; }

        internal CapitalizationHint Capitalization { get; private set; }

        internal VerbatimMode VerbatimMode { get; private set; }

        internal PredictionSearchType SearchType { get; private set; }

        /// <summary>
        /// A copy with another capitalisation.
        /// </summary>
        public ResultsFilter With(CapitalizationHint capitalization)
        {
            return new ResultsFilter(NumberOfResults, capitalization, VerbatimMode, SearchType);
        }

        public void Dispose()
        {
        }
    }
}
