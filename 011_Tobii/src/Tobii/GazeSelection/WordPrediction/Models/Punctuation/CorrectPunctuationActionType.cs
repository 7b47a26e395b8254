/*
 * Lists the edit steps a punctuation pass can ask for, which the auto-correction handler replays.
 */
namespace Tobii.GazeSelection.WordPrediction.Models.Punctuation
{
    public enum CorrectPunctuationActionType
    {
        Backspace,
        InsFocus,
        InsFocusUppercase,
        InsSpace,
        InsLanguageSpecificSpace,
        InsPrediction,
        DumbMode
    }
}
