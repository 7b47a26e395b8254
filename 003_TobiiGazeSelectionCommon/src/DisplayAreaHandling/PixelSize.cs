/*
 * Integer pixel width and height, optionally tied to a DPI provider, with conversion to DiuSize.
 * Without a provider, ToDiuSize uses ScreenDpiProvider.Instance and stores it, so later calls
 * reuse the same provider.
 */
using System.Windows;
using ZalreRia.SharedComponents.DisplayAreaHandling;

namespace Tobii.GazeSelection.Common.DisplayAreaHandling
{
    public class PixelSize
    {
        private IDpiProvider _dpiProvider;

        public PixelSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public PixelSize(int width, int height, IDpiProvider dpiProvider)
        {
            Width = width;
            Height = height;
            _dpiProvider = dpiProvider;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public DiuSize ToDiuSize()
        {
            if (_dpiProvider == null)
            {
                _dpiProvider = ScreenDpiProvider.Instance;
            }

            return ToDiuSize(_dpiProvider);
        }

        internal DiuSize ToDiuSize(IDpiProvider dpiProvider)
        {
            var diuconverter = new DiuConverter(dpiProvider);
            // Converted values are not rounded, so a DiuSize from pixels can hold fractions.
            return new DiuSize(diuconverter.ConvertPixelToDiu(Width), diuconverter.ConvertPixelToDiu(Height));
        }
    }
}
