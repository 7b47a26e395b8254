namespace ZalreRia.SharedComponents.Shortcuts.Executers.File
{
    public class FileShortcut : IShortcut
    {
        public FileShortcut(string path, string title)
        {
            Path = path;
            Title = title;
            IsEnabled = true;
        }

        public string Path { get; private set; }

        public string Title { get; private set; }

        public bool IsEnabled { get; set; }

        public bool IsStatic { get; set; }

        public bool IsSticky { get; set; }
    }
}
