using System.IO;

namespace ZalreRia.SharedComponents.WordPrediction.Utilities
{
    public class DirectoryWrapper : IDirectoryWrapper
    {
        public string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }
    }
}
