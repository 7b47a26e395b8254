/*
 * Declares how a keyboard manager is built from a license, a language-pack installation folder,
 * prediction options and a directory wrapper.
 */
using ZalreRia.SharedComponents.WordPrediction;
using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace Tobii.GazeSelection.WordPrediction
{
    internal interface IPredictionFactory
    {
        IKeyboardManager CreateKeyboardManager(string license, string languagePackInstallationFolder, IPredictionOptions options, IDirectoryWrapper directoryWrapper);
    }
}
