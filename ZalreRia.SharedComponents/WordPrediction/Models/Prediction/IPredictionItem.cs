namespace ZalreRia.SharedComponents.WordPrediction.Models.Prediction
{
    /// <summary>
    /// One prediction offered to the user.
    /// </summary>
    public interface IPredictionItem
    {
        string FullPrediction { get; }

        double Probability { get; }

        uint Size { get; }

        string[] GetSeparators();

        string[] GetTags();

        uint[] GetTermBreaks();
    }
}
