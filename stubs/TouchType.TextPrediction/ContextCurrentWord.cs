// Stands in for the context and current word pair that TouchType.TextPrediction.Tokenizer returns.
namespace TouchType.TextPrediction
{
    public sealed class ContextCurrentWord
    {
        internal ContextCurrentWord(Sequence context, string currentWord)
        {
            Context = context;
            CurrentWord = currentWord;
        }

        public Sequence Context { get; private set; }

        public string CurrentWord { get; private set; }
    }
}
