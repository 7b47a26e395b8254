/*
 * Declares the one call that applies punctuation auto-correction to a target window and reports
 * whether it applied steps.
 */
using ZalreRia.SharedComponents.WordPrediction;

namespace Tobii.GazeSelection.WordPrediction.Models.Punctuation
{
    internal interface IAutoCorrectionHandler
    {
        bool DoCorrection(string input, string added, ITargetWindow targetWindow, bool isPrediction);
    }
}
