/*
 * Maps each shared routed command from WindowsControlCommands to a button image for one-way data
 * binding. The nine bitmaps are built once, when the class is first used, from relative URIs, and
 * every converter instance shares them. Convert picks an image by comparing the bound value
 * against each command object in turn. Any other value, including null, gives null, and converting
 * back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Tobii.QuavaRia.WindowsControl.Commands
{
    public class CommandImageValueConverter : IValueConverter
    {
        /// <summary>
        /// These are static, so each bitmap is loaded once and reused by every binding rather than
        /// being created again on each Convert call.
        /// </summary>
        private static readonly ImageSource LeftMouseButtonImage = new BitmapImage(new Uri("../commands/images/leftMouseButton2.png", UriKind.Relative));
        private static readonly ImageSource RightMouseButtonImage = new BitmapImage(new Uri("../commands/images/rightMouseButton2.png", UriKind.Relative));
        private static readonly ImageSource TobiiModeImage = new BitmapImage(new Uri("../commands/images/close2.png", UriKind.Relative));
        private static readonly ImageSource MoveOnlyImage = new BitmapImage(new Uri("../commands/images/moveonly2.png", UriKind.Relative));
        private static readonly ImageSource SingleClickImage = new BitmapImage(new Uri("../commands/images/singleclick3.png", UriKind.Relative));
        private static readonly ImageSource DoubleClickImage = new BitmapImage(new Uri("../commands/images/doubleclick3.png", UriKind.Relative));
        private static readonly ImageSource DragClickImage = new BitmapImage(new Uri("../commands/images/dragclick3.png", UriKind.Relative));
        private static readonly ImageSource DisabledImage = new BitmapImage(new Uri("../commands/images/disabled2.png", UriKind.Relative));
        private static readonly ImageSource ZoomImage = new BitmapImage(new Uri("../commands/images/zoom2.png", UriKind.Relative));

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is typed as object, so == compares references. Only the exact static
            // command instances match: a separate new RoutedCommand("Zoom", ...) with the same
            // name would fall through to null.
            if (value == WindowsControlCommands.LeftMouseButton)
            {
                return LeftMouseButtonImage;
            }
            else if (value == WindowsControlCommands.RightMouseButton)
            {
                return RightMouseButtonImage;
            }
            else if (value == WindowsControlCommands.TobiiMode)
            {
                return TobiiModeImage;
            }
            else if (value == WindowsControlCommands.MoveOnly)
            {
                return MoveOnlyImage;
            }
            else if (value == WindowsControlCommands.SingleClick)
            {
                return SingleClickImage;
            }
            else if (value == WindowsControlCommands.DoubleClick)
            {
                return DoubleClickImage;
            }
            else if (value == WindowsControlCommands.DragClick)
            {
                return DragClickImage;
            }
            else if (value == WindowsControlCommands.Disabled)
            {
                return DisabledImage;
            }
            else if (value == WindowsControlCommands.Zoom)
            {
                return ZoomImage;
            }
            else
            {
                // Null and unrecognised values give null rather than an error, so a binding to an
                // unknown command simply yields no image source.
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only source-to-target bindings are supported. A TwoWay binding that pushes a value
            // back would throw here.
            throw new NotSupportedException();
        }
    }
}
