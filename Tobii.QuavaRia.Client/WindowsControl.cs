using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// Windows control: the server driving the mouse by gaze.
    /// </summary>
    public static class WindowsControl
    {
        public static event EventHandler<IsEnabledChangedEventArgs> IsEnabledChanged;

        public static bool IsEnabled
        {
            get { return TecClient.Call(s => s.IsWindowsControlEnabled); }
            set { TecClient.Call(s => s.IsWindowsControlEnabled = value); }
        }

        internal static void OnIsEnabledChanged(bool isEnabled)
        {
            TecClient.Raise(IsEnabledChanged, new IsEnabledChangedEventArgs(isEnabled));
        }
    }
}
