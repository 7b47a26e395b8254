/*
 * Maps a ToolBarAction value to one of three toolbar icons for WPF data binding, in one direction
 * only. The bitmaps are loaded once from pack URIs into static fields, and every call returns
 * those same instances.
 */
namespace Tobii.QuavaRia.WindowsControl.Scroll
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    //instead of having icon propertie in the button, i create it here
    internal class ActionImageValueConverter : IValueConverter
    {
        /// <summary>
        /// These are shared by all converter instances, so each image is created only once per
        /// application domain.
        /// </summary>
        private static readonly ImageSource _hideImage = new BitmapImage(new Uri("pack://application:,,,/Tobii.QuavaRia.WindowsControl;component/scroll/images/hide2.png", UriKind.RelativeOrAbsolute));
        private static readonly ImageSource _scrollImage = new BitmapImage(new Uri("pack://application:,,,/Tobii.QuavaRia.WindowsControl;component/scroll/images/scroll2.png", UriKind.RelativeOrAbsolute));
        private static readonly ImageSource _horizontalScrollImage = new BitmapImage(new Uri("pack://application:,,,/Tobii.QuavaRia.WindowsControl;component/scroll/images/horscroll.png", UriKind.RelativeOrAbsolute));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a ToolBarAction, including null, yields null and so shows no
            // image.
            if (value is ToolBarAction)
            {
                //type of icon
                switch ((ToolBarAction)value)
                {
                    case ToolBarAction.VerticalScroll:
                        return _scrollImage;
                    case ToolBarAction.HorizontalScroll:
                        return _horizontalScrollImage;
                    case ToolBarAction.Hide:
                        return _hideImage;
                    // An enum value with no icon throws, so a new ToolBarAction member needs a
                    // case here.
                    default:
                        throw new NotImplementedException();
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
