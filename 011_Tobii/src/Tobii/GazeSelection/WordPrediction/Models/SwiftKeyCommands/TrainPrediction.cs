/*
 * Tokenizes the given text and adds the token sequence to the session trainer under the context's
 * model selector, then disposes the sequence.
 */
using TouchType.TextPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.SwiftKeyCommands
{
    internal class TrainPrediction : CommandBase
    {
        protected override void Execute(ISwiftKeyPredictionContext context, string arguments)
        {
            using (var sequence = context.Session.Tokenizer.Split(arguments))
            {
                context.Session.Trainer.AddSequence(sequence, context.Selector);
            }
        }
    }
}
