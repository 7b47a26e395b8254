using ZalreRia.SharedComponents.WordPrediction.Utilities;

namespace LanriNia.Communicator.Utilities.Files
{
    /// <summary>
    /// A directory whose files can be listed.
    /// </summary>
    public interface IDirectory : IDirectoryWrapper
    {
    }
}
