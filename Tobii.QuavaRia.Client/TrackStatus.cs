using System;

namespace Tobii.QuavaRia.Client
{
    /// <summary>
    /// The server's track status window, which shows the user's eyes before the tracker.
    /// </summary>
    public static class TrackStatus
    {
        public static event EventHandler<VisibilityChangedEventArgs> VisibilityChanged;

        public static bool IsVisible
        {
            get { return TecClient.Call(s => s.IsTrackStatusVisible); }
        }

        public static void Show()
        {
            TecClient.Call(s => s.ShowTrackStatus());
        }

        public static void Hide()
        {
            TecClient.Call(s => s.HideTrackStatus());
        }

        internal static void OnVisibilityChanged(bool isVisible)
        {
            TecClient.Raise(VisibilityChanged, new VisibilityChangedEventArgs(isVisible));
        }
    }
}
