namespace ZalreRia.SharedComponents.WordPrediction
{
    /// <summary>
    /// The text field that word prediction writes into: the text before the caret (Context) and the
    /// letters typed since the last prediction was chosen (CurrentVerbatimInput).
    /// </summary>
    public interface ITargetWindow
    {
        string Context { get; }

        string CurrentVerbatimInput { get; }

        void Write(string text);

        void Backspace();

        void ClearCurrentVerbatimInput();

        bool ShouldMakeUppercaseOnEmptyContext();
    }
}
