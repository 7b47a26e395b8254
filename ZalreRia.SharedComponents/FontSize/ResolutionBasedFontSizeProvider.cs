using System;
using System.Linq;
using System.Windows.Forms;

namespace ZalreRia.SharedComponents.FontSize
{
    /// <summary>
    /// A font size scaled to the resolution of the named screen: DefaultFontSize at 1080 pixels
    /// high, in proportion elsewhere.
    /// </summary>
    public class ResolutionBasedFontSizeProvider
    {
        private const double ReferenceHeight = 1080.0;
        private const double DefaultFontSize = 16.0;

        private static readonly Lazy<ResolutionBasedFontSizeProvider> LazyInstance =
            new Lazy<ResolutionBasedFontSizeProvider>(() => new ResolutionBasedFontSizeProvider());

        private string _screenName;

        public static ResolutionBasedFontSizeProvider Instance
        {
            get { return LazyInstance.Value; }
        }

        public double FontSize { get; private set; }

        public string ScreenName
        {
            get { return _screenName; }
            set
            {
                _screenName = value;
                var screen = Screen.AllScreens.FirstOrDefault(s => s.DeviceName == value) ?? Screen.PrimaryScreen;
                FontSize = screen == null ? DefaultFontSize : DefaultFontSize * screen.Bounds.Height / ReferenceHeight;
            }
        }
    }
}
