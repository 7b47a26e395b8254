namespace ZalreRia.SharedComponents.WordPrediction.Utilities
{
    /// <summary>
    /// Lists files, so that callers can be given another file system.
    /// </summary>
    public interface IDirectoryWrapper
    {
        string[] GetFiles(string path);
    }
}
